/*
 * Shows the remaining-down count from the local team's side. The first player-info entry sets the
 * team role and the base sprite (Getter shows the Oni base, any other role the Hito base). Each
 * down notification with a positive remainder either plays a last-one animation chosen by role or
 * shows the count sprite with the big animation. OnChangeRole updates role and base sprite the
 * same way.
 */
using ChaseGame;
using UnityEngine;
using UnityEngine.UI;

/// <summary>ダウンカウントを表示するクラス</summary>
public class DownCountUI : MonoBehaviour
{
    /// <summary>
    /// Receives the "in" trigger when one down remains and the local team role is Getter.
    /// </summary>
    [SerializeField]
    private Animator m_AnimatorLastOneHito;

    /// <summary>
    /// Receives the "in" trigger when one down remains and the local team role is anything other
    /// than Getter.
    /// </summary>
    [SerializeField]
    private Animator m_AnimatorLastOneOni;

    [SerializeField]
    private Animator m_AnimatorBig;

    [SerializeField]
    private Sprite m_SprBigBaseHito;

    [SerializeField]
    private Sprite m_SprBigBaseOni;

    [SerializeField]
    private Image m_ImgBigBase;

    /// <summary>
    /// Indexed directly by the remaining count. Remainders of zero or less return early and 1 takes
    /// the last-one branch, so only entries from 2 to Length-1 are ever shown.
    /// </summary>
    [SerializeField]
    private Sprite[] m_SprBigAsciiList;

    [SerializeField]
    private Image m_ImgBigAscii;

    /// <summary>自チームの役割</summary>
    private GameConstants.Role m_MyTeamRole;

    /// <summary>プレイヤーのキャラ・称号情報初期化通知</summary>
    public void InitializeCharacters(int playerInfoID, int playerID, int charaID, string playerName, ShogoParam playerTitle, GameConstants.Role role, int downRemain)
    {
        // 先頭のプレイヤー情報のみ扱う
        if (playerInfoID != 0)
        {
            return;
        }

        m_MyTeamRole = role;
        m_ImgBigBase.sprite = role switch
        {
            GameConstants.Role.Getter => m_SprBigBaseOni,
            _ => m_SprBigBaseHito,
        };
    }

    /// <summary>ダウンさせたよ通知</summary>
    public void OnDownPlayer(int downPlayerID, int killerPlayerId, int downRemain)
    {
        // 残りダウン数が正の時のみ
        if (downRemain <= 0)
        {
            return;
        }

        // 分岐開始
        if (downRemain == 1)
        {
            if (m_MyTeamRole == GameConstants.Role.Getter)
            {
                m_AnimatorLastOneHito.SetTrigger("in");
            }
            else
            {
                m_AnimatorLastOneOni.SetTrigger("in");
            }
        }
        else
        {
            // 画像数以上 = データエラー
            if (downRemain >= m_SprBigAsciiList.Length)
            {
                // Example: with ten sprites, a remainder of 10 is logged and dropped, while 9
                // shows the last sprite.
                Debug.Log($"{downRemain} < {m_SprBigAsciiList.Length}");
                return;
            }

            // ダウンカウント数表示
            m_ImgBigAscii.sprite = m_SprBigAsciiList[downRemain];
            m_AnimatorBig.SetTrigger("in");
        }
    }

    /// <summary>チーム変更</summary>
    public void OnChangeRole(GameConstants.Role role, int downRemain)
    {
        m_MyTeamRole = role;
        m_ImgBigBase.sprite = role switch
        {
            GameConstants.Role.Getter => m_SprBigBaseOni,
            _ => m_SprBigBaseHito,
        };
    }
}
