/*
 * Hides its canvas group at start. StartEffect shows the group and fires "in" on its own animator
 * and the optional info animator; EndEffect hides it and fires "out". SetAlpha sets visibility
 * directly.
 */
using UnityEngine;

/// <summary>お化け登場演出でアニメーションを再生する</summary>
public class SadakoUI : MonoBehaviour
{
    private Animator m_Animator;
    private CanvasGroup m_CanvasGroup;

    [SerializeField]
    private Animator m_InfoAnimator;

    private void Start()
    {
        // The other methods use these cached components, so they must not run before Start.
        m_CanvasGroup = GetComponent<CanvasGroup>();
        m_CanvasGroup.alpha = 0f;

        m_Animator = GetComponent<Animator>();
    }

    public void StartEffect()
    {
        m_CanvasGroup.alpha = 1f;
        m_Animator.SetTrigger("in");
        m_InfoAnimator?.SetTrigger("in");
    }

    public void EndEffect()
    {
        m_CanvasGroup.alpha = 0f;
        m_Animator.SetTrigger("out");
        m_InfoAnimator?.SetTrigger("out");
    }

    public void SetAlpha(float alpha)
    {
        m_CanvasGroup.alpha = alpha;
    }
}
