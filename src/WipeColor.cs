/*
 * Fades an Image's alpha linearly over WIPE_TIME (0.5 s) in LateUpdate: 0 to 1 for WipeIn and 1 to
 * 0 for WipeOut, hiding the image object at alpha 0. The wipe ends one frame after reaching its
 * target, when SetAlpha sees no change. param is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class WipeColor : WipeBehaviour
{
    private enum Mode
    {
        Invalid,
        In,
        Out,
    }
    [SerializeField]
    private Image m_Img;

    private Mode m_Mode;
    private float m_Timer;

    private const float WIPE_TIME = 0.5f;

    public override void WipeIn(string param, bool immediate)
    {
        m_Mode = Mode.In;
        m_Timer = 0f;
        if(immediate)
        {
            // Immediate jumps to full alpha now; the next LateUpdate sets 1 again, sees no change
            // and ends the wipe.
            m_Timer = WIPE_TIME;
            SetAlpha(1f);
        }
    }

    public override void WipeOut()
    {
        m_Mode = Mode.Out;
        m_Timer = 0f;
    }

    public override bool IsEnd()
    {
        return m_Mode == Mode.Invalid;
    }

    private void LateUpdate()
    {
        if(IsEnd())
        {
            return;
        }

        m_Timer += Time.deltaTime;
        m_Timer = Mathf.Min(m_Timer, WIPE_TIME);

        float t = m_Timer / WIPE_TIME;
        float a;
        if(m_Mode == Mode.In)
        {
            a = t;
        }
        else if(m_Mode == Mode.Out)
        {
            a = 1f - t;
        }
        else
        {
            a = 0f;
        }

        if(SetAlpha(a))
        {
            m_Mode = Mode.Invalid;
        }
    }

    private bool SetAlpha(float a)
    {
        var col = m_Img.color;
        float last = col.a;
        col.a = a;
        m_Img.color = col;
        if (a == 0f)
        {
            if (m_Img.gameObject.activeSelf)
            {
                m_Img.gameObject.SetActive(false);
            }
        }
        else
        {
            if (!m_Img.gameObject.activeSelf)
            {
                m_Img.gameObject.SetActive(true);
            }
        }

        // This also ends the wipe early if the first frame's alpha equals the current one, for
        // example when deltaTime is 0 and the image already has that alpha.
        return last == a;
    }
}
