/*
 * Loading wipe that shows a random tip: its wipe-in loads the tip list from master data, picks one
 * entry, loads its icon sprite asynchronously, fills icon, title and body, then plays the
 * Animator's "in" state and shows the loading indicator. Wipe-out hides the indicator and plays
 * "out"; IsEnd turns true only after the running animation finishes. The icon load operator is
 * released when replaced or when the component is destroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ChaseGame;

/// <summary>
/// ロード待機
/// </summary>
public class WipeTips : WipeBehaviour
{
    [SerializeField] Animator m_Animator;

    [SerializeField] Image m_ImgIcon;

    [SerializeField] TMP_Text m_Title;

    [SerializeField] TMP_Text m_Text;

    [SerializeField] GameObject m_Loading;
    

    private bool m_IsEnd = true;
    private Coroutine m_CoCheckEnd;
    private ContentsAssetLoadOperator<Sprite> m_IconAop;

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
        // An immediate wipe is refused with NotSupportedException.
        if (immediate) throw new System.NotSupportedException();

        m_IsEnd = false;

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
        var master = MasterDataManager.LoadMasterData();
        int size = master.Tips.param.Count;
        // The int overload excludes the maximum, so with 5 tips index is 0 to 4.
        int index = Random.Range(0, size);
        ChaseGame.TipsParam data = master.Tips.param[index];

        // ロード.
        if (m_IconAop != null) m_IconAop.Release();
        // The previous icon operator was released just above, so only one is held at a time.
        m_IconAop = ContentsAssetLoader.LoadUIAsset<Sprite>("TipsIcon", data.icon_path + ".png");
        yield return m_IconAop;

        // Assigns a copy made with Instantiate rather than the loaded asset itself.
        m_ImgIcon.sprite = Instantiate(m_IconAop.resource);
        m_Title.text = data.title;
        m_Text.text = data.main_text;

        m_Animator.SetTrigger("in");
        yield return CoCheckEnd();

        // Shown only once the in-animation has finished; CoOut hides it first.
        m_Loading.SetActive(true);
    }

    private IEnumerator CoOut()
    {
        m_Loading.SetActive(false);
        m_Animator.SetTrigger("out");
        yield return CoCheckEnd();
    }

    private IEnumerator CoCheckEnd()
    {
        while (true)
        {
            yield return null;
            // An empty next-clip array means layer 0 is not transitioning; only then is the
            // current state checked, and the loop ends once normalizedTime exceeds 1.0.
            var infos = m_Animator.GetNextAnimatorClipInfo(0);
            if (infos.Length == 0)
            {
                var info = m_Animator.GetCurrentAnimatorStateInfo(0);
                if (info.normalizedTime > 1.0f)
                {
                    break;
                }
            }
        }

        yield return null;

        m_IsEnd = true;
    }

    private void OnDestroy()
    {
        // Releases the last icon load when the wipe object is destroyed.
        if (m_IconAop != null)
        {
            m_IconAop.Release(); 
            m_IconAop = null;
        }
    }
}
