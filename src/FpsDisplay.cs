/*
 * Counts frames over windows of at least half a second of real time and writes the resulting rate
 * to a Text on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class FpsDisplay : MonoBehaviour
{
    Text m_text;

    // FPS算出用
    private int m_frameCount;
    private float m_prevTime;
    private float m_fps;

    private void Start()
    {
        m_text = transform.GetComponent<Text>();

        m_frameCount = 0;
        m_prevTime = 0.0f;
    }

    private void Update()
    {
        m_frameCount++;
        float time = Time.realtimeSinceStartup - m_prevTime;

        if (time >= 0.5f)
        {
            // For example, 31 frames over 0.5 s shows "62.0"; the first window runs from startup
            // because m_prevTime starts at zero.
            m_fps = m_frameCount / time;

            m_frameCount = 0;
            m_prevTime = Time.realtimeSinceStartup;

            m_text.text = string.Format("{0:F1}", m_fps);
        }
    }
}
