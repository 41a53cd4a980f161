/*
 * Animator-driven wipe: WipeIn and WipeOut each stop the running coroutine and start one that
 * fires the "in" or "out" trigger, hides the next-menu button and waits for the animation to end
 * before IsEnd turns true. After the in-animation ends, the "move" trigger follows.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// タイトルルール説明ワイプ
/// </summary>
public class WipeRuleInfo : WipeBehaviour
{
    /// <summary>
    /// 次メニュー誘導ボタンの有効取得
    /// </summary>
    public bool IsMoveFinish => m_moveFinish;

    [SerializeField] Animator m_Animator;

    [SerializeField] GameObject m_nextButton;


    /// <summary>
    /// Starts true so a wipe never played counts as finished.
    /// </summary>
    private bool m_IsEnd = true;
    private string m_Param;
    private Coroutine m_CoCheckEnd;
    /// <summary>
    /// Cleared on each WipeIn; only SetMoveFinish sets it.
    /// </summary>
    private bool m_moveFinish = false;

    /// <summary>
    /// ワイプ全体が終わっているかどうか
    /// </summary>
    public override bool IsEnd() => m_IsEnd;

    /// <summary>
    /// ワイプイン
    /// </summary>
    /// <param name="param">ワイプタイプで指定したパラメータ</param>
    /// <param name="immediate">強制終了</param>
    public override void WipeIn(string param, bool immediate)
    {
        if (immediate)
        {
            // Only a warning; the normal animated wipe-in still runs.
            Debug.LogWarning("not support immediate=true");
        }
        m_Param = param;
        m_IsEnd = false;
        m_moveFinish = false;

        if (m_CoCheckEnd != null)
        {
            StopCoroutine(m_CoCheckEnd);
            m_CoCheckEnd = null;
        }
        m_CoCheckEnd = StartCoroutine(CoIn());
    }

    /// <summary>
    /// ワイプアウト
    /// </summary>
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

    /// <summary>
    /// 終了チェック用呼出
    /// </summary>
    private IEnumerator CoIn()
    {
        m_Animator.SetTrigger("in");
        SetActiveNextIcon(false);
        yield return CoCheckEnd();

        // Fired after m_IsEnd is already true, so callers waiting on IsEnd continue while this
        // state plays.
        m_Animator.SetTrigger("move");
    }

    private IEnumerator CoOut()
    {
        m_Animator.SetTrigger("out");
        SetActiveNextIcon(false);
        yield return CoCheckEnd();
    }

    private IEnumerator CoCheckEnd()
    {
        while (true)
        {
            yield return null;
            // State info during a transition may still belong to the old state, so it is skipped;
            // the loop ends when the layer-0 state's normalizedTime reaches 1.0, one full pass of
            // the clip.
            if (m_Animator.IsInTransition(0)) continue;
            AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);
            if (info.normalizedTime >= 1.0f) break;
        }

        yield return null; 

        m_IsEnd = true;
    }

    private void SetMoveFinish()
    {
        m_moveFinish = true;
    }

    #region ボタン出力

    /// <summary>
    /// 次メニュー誘導のアクティブ設定
    /// </summary>
    public void SetActiveNextIcon(bool isActive)
    {
        m_nextButton?.SetActive(isActive);
    }

    #endregion
}
