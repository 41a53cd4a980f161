/*
 * Samples its own transform each frame and exposes position, rotation and a velocity estimated
 * from the position change since the previous Update.
 */
using UnityEngine;

/// <summary>
/// Order -200 runs Update before scripts at the default order, so they read this frame's sample.
/// </summary>
[DefaultExecutionOrder(-200)]
public class ChaseCharaBodyCc : MonoBehaviour, IChaseCharaBody
{
    CharacterController m_Cc;

    public Vector3 position
    {
        get;
        private set;
    }

    public Vector3 velocity
    {
        get;
        private set;
    }

    public Quaternion rotation
    {
        get;
        private set;
    }

    GameObject IChaseCharaBody.gameObject => m_Cc.gameObject;

    void Start()
    {
        m_Cc = GetComponent<CharacterController>();
        this.position = this.transform.position;
        this.velocity = Vector3.zero;
        this.rotation = this.transform.rotation;
    }

    void Update()
    {
        // Must run before position is overwritten; moving 0.1 in 0.02 seconds gives 5 units per
        // second.
        this.velocity = (this.transform.position - position) / Time.deltaTime;
        this.position = this.transform.position;
        this.rotation = this.transform.rotation;
    }
}
