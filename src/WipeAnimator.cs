/*
 * Plays wipes by firing Animator triggers named as the param plus "in" or "out"; for example,
 * param "fade" fires "fadein". Each call stops any previous completion check before starting a new
 * one. IsEnd turns true once layer 0 has no pending transition and the current state has played
 * past its full length, plus one more frame. Disabling the object stops the check and reports
 * ended.
 */
using System.Collections;
using UnityEngine;

public class WipeAnimator : WipeBehaviour
{
    [SerializeField]
    private Animator m_Animator;

    private string m_Param;
    private Coroutine m_CoCheckEnd;

    private void OnDisable()
    {
        if (m_CoCheckEnd != null)
        {
            StopCoroutine(m_CoCheckEnd);
            m_CoCheckEnd = null;
        }
        m_IsEnd = true;
    }

    public override bool IsEnd()
    {
        return m_IsEnd;
    }

    public override void WipeIn(string param, bool immediate)
    {
        if (immediate)
        {
            Debug.LogWarning("not support immediate=true");
        }

        // WipeOut reuses this value; before any WipeIn it is null, so the trigger becomes just
        // "out".
        m_Param = param;

        m_IsEnd = false;

        if (m_CoCheckEnd != null)
        {
            StopCoroutine(m_CoCheckEnd);
            m_CoCheckEnd = null;
        }
        m_CoCheckEnd = StartCoroutine(CoIn());
    }

    public override void WipeOut()
    {
        m_IsEnd = false;

        if (m_CoCheckEnd != null)
        {
            StopCoroutine(m_CoCheckEnd);
            m_CoCheckEnd = null;
        }
        m_CoCheckEnd = StartCoroutine(CoOut());
    }

    private IEnumerator CoIn()
    {
        m_Animator.SetTrigger(m_Param + "in");

        yield return CoCheckEnd();
    }

    private IEnumerator CoOut()
    {
        m_Animator.SetTrigger(m_Param + "out");

        yield return CoCheckEnd();
    }

    private IEnumerator CoCheckEnd()
    {
        while (true)
        {
            yield return null;

            if (m_Animator.GetNextAnimatorClipInfo(0).Length == 0)
            {
                if (m_Animator.GetCurrentAnimatorStateInfo(0).normalizedTime > 1f)
                {
                    break;
                }
            }
        }

        yield return null;

        m_IsEnd = true;
    }

    private bool m_IsEnd = true;
}
