/*
 * Shows a scene-change wipe whose text image and optional system voice come from the Data entry
 * named like the param, and drives the Animator through a "show" bool. WipeIn waits until the
 * "Base Layer.scene_change_in" state is current and its normalizedTime reaches 1. WipeOut waits
 * only until the idle state is entered. One frame later IsEnd turns true, and disabling the object
 * stops the check and reports ended.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WipeAnimatorTexRep : WipeBehaviour
{
    /// <summary>
    /// Entry set in the inspector: a name matched against the wipe param, a sprite for the text
    /// image, and a voice label, where an empty label means no voice.
    /// </summary>
    [System.Serializable]
    private class Data
    {
        public string name;
        public Sprite spr;
        public string voxLabel;
    }

    [SerializeField]
    private Animator m_Animator;
    [SerializeField]
    private Data[] m_Datas;
    [SerializeField]
    private Image m_ImgText;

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

        m_Param = param;

        m_IsEnd = false;

        if (m_CoCheckEnd != null)
        {
            StopCoroutine(m_CoCheckEnd);
            m_CoCheckEnd = null;
        }

        // param must match an entry name exactly; with no match, Find returns null and the next
        // line throws.
        Data data = System.Array.Find(m_Datas, _item => _item.name.CompareTo(param) == 0);
        m_ImgText.sprite = data.spr;
        if (!string.IsNullOrEmpty(data.voxLabel))
        {
            UJKAudio.PlaySysVox(data.voxLabel);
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
        m_Animator.SetBool("show", true);

        yield return CoCheckEnd(Animator.StringToHash("Base Layer.scene_change_in"), true);
    }

    private IEnumerator CoOut()
    {
        m_Animator.SetBool("show", false);

        yield return CoCheckEnd(Animator.StringToHash("Base Layer.scene_change_idle"), false);
    }

    /// <summary>
    /// Frames where another state is still current are skipped until the state with the target hash
    /// is reached.
    /// </summary>
    private IEnumerator CoCheckEnd(int hash, bool checkTime)
    {
        AnimatorStateInfo state;
        while (true)
        {
            yield return null;

            state = m_Animator.GetCurrentAnimatorStateInfo(0);
            if(state.fullPathHash != hash)
            {
                continue;
            }

            // 状態開始直後はnormalizedTimeが0になっている模様、
            // checkTimeがtrueのときは、100%になるまで待機する.
            if(checkTime && state.normalizedTime < 1f)
            {
                continue;
            }

            break;
        }

        yield return null;

        m_IsEnd = true;
    }

    private bool m_IsEnd = true;
}
