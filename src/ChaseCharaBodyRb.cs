/*
 * Exposes a Rigidbody's live position, velocity, rotation and GameObject, reading the wrapped body
 * on every access.
 */
using UnityEngine;

public class ChaseCharaBodyRb : IChaseCharaBody
{
    Rigidbody m_Rb;

    public ChaseCharaBodyRb(Rigidbody rb)
    {
        m_Rb = rb;
    }

    public Vector3 position => m_Rb.position;

    public Vector3 velocity => m_Rb.velocity;

    public Quaternion rotation => m_Rb.rotation;

    public GameObject gameObject => m_Rb.gameObject;
}
