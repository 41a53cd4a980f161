/*
 * Makes the scene's AudioListener follow a target transform while enabled, then puts the listener
 * back. OnEnable finds the listener and stores its pose, LateUpdate copies the target's pose onto
 * it each frame, and OnDisable restores the stored pose.
 */
using UnityEngine;
using ChaseGame;

public class BattleAudioListener : MonoBehaviour
{
    /// <summary>
    /// Unityのエラー回避のため、Destroyでnull設定を行います
    /// </summary>
    private void OnDestroy()
    {
        m_Listener = null;
        m_Target = null;
    }

    [SerializeField]
    public Transform  m_Target;

    void OnEnable()
    {
        var objs = FindObjectsOfType<AudioListener>();
        // With several listeners, only an error is logged and the first one found still follows;
        // with none, nothing moves.
        if (objs.Length != 1)
        {
            Debug.LogError("AudioListenerの数が1ではない");
        }
        if (objs.Length == 0)
        {
            return;
        }
        m_Listener = objs[0];
        m_Position = m_Listener.transform.position;
        m_Rotation = m_Listener.transform.rotation;
    }

    void OnDisable()
    {
        if (m_Listener != null)
        {
            m_Listener.transform.SetPositionAndRotation(m_Position, m_Rotation);
            m_Listener = null;
        }
    }

    void LateUpdate()
    {
        if (m_Listener == null || m_Target == null)
        {
            return;
        }
        m_Listener.transform.SetPositionAndRotation(m_Target.position, m_Target.rotation);
    }

    AudioListener m_Listener;
    Vector3 m_Position;
    Quaternion m_Rotation;
}
