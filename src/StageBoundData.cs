/*
 * Exposes a box-shaped stage area centred on this transform's world position, with sizes per axis
 * set in the inspector; X and Z mirror boundX and boundZ.
 */
using UnityEngine;


public class StageBoundData : MonoBehaviour, IStageBoundData
{
    [SerializeField]
    private float m_BoundX = 10;

    [SerializeField]
    private float m_BoundY = 10;

    [SerializeField]
    private float m_BoundZ = 10;

    public Vector3 center { get { return transform.position; } }

    public float boundX => m_BoundX;

    public float X => boundX;

    public float boundY => m_BoundY;

    public float boundZ => m_BoundZ;

    public float Z => boundZ;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = new Color(0, 1, 0, 0.3f);

        Vector3 p = transform.position;
        // The gizmo treats the bounds as full box sizes, so the default 10 draws a cube 10 units
        // wide, not 20.
        Vector3 v = new Vector3(m_BoundX, m_BoundY, m_BoundZ);

        Gizmos.DrawCube(p, v);
    }
}
