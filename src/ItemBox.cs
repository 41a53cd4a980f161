/*
 * Holds an item id, reports Player-tagged colliders entering its trigger through
 * OnTriggerEnteredPlayer, and switches its Animator and hit collider between the closed and opened
 * looks. Init must supply the data store before SetItemBoxOpen or refreashBoxObj run, because
 * refreashBoxObj dereferences it. While closed, the local player's role chooses the look: a
 * visible loop for Getter and a hidden effect otherwise, with the collider active. Once opened,
 * the get animation plays and the collider object is deactivated.
 */
using UnityEngine;

// あたり判定を非表示でキューブをイベントときに表示させる
public class ItemBox : MonoBehaviour, IItemBox
{
    /// <summary>
    /// Starting value of GetItemPlayerEntryNumber, marking that no player has taken the item.
    /// </summary>
    public const int NoPlayer = -1; // プレイヤーいない初期値

    public int BoxId { get; set; }

    public int GetItemPlayerEntryNumber { get; set; } = NoPlayer; // BaseServerMonoから取得していただく

    private int itemID;

    public bool IsOpened { get; set; }

    public int SettingItemId { get { return itemID; } }

    public Transform Transform { get { return transform; } }

    /// <summary>
    /// ItemBoxをPLayerがくぐると発火。アイテムカード１枚を獲得できる
    /// </summary>
    /// <remarks>生成物のBoxIDが必要です</remarks>
    public System.Action<IItemBox, Collider> OnTriggerEnteredPlayer { get; set; }

    [SerializeField]
    private Animator boxAnimator;

    [SerializeField]
    private Collider hitCollider;

    IGameMainDataStores gameMainDataStores; //全クラス共通データストア(GameMainManegerが持っている)

    public void OnTriggerEnter(Collider other)
    {
        Debug.Log($"{GetType()} OTE {other.name} {other.tag}");
        // Only colliders tagged Player fire the callback; the box passes itself so that handlers
        // can read BoxId and SettingItemId.
        if (other.tag == "Player")
        {
            Debug.Log($"{GetType()} is Player");

            OnTriggerEnteredPlayer?.Invoke(this, other);
        }
    }

    /// <summary>
    /// Instantiateする時にGimmickFieldSharedDataManagerから呼ばれて値をはいる。
    /// </summary>
    /// <param name="setItemId"></param>
    public void ServerSetItem(int setItemId)
    {
        // The server and client setters both just store the id that SettingItemId returns.
        itemID = setItemId;
    }

    public void ClientSetItem(int setItemId)
    {
        itemID = setItemId;
    }

    public void Init(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
    }

    public void SetItemBoxOpen( bool val )
    {
        IsOpened = val;
        refreashBoxObj();
    }

    public void refreashBoxObj()
    {
        // Without a player unit root the look is left as it was, so a later refresh has to apply
        // it.
        if (gameMainDataStores.BattlePlayerUnitRoot == null) { return; }

        if (IsOpened == false)
        {
            IBattlePlayerUnit battlePlayerUnit = gameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit();
            // Without the local unit or its team member the role is unknown, so nothing changes.
            if (battlePlayerUnit == null || battlePlayerUnit.TeamMember == null) { return; }

            ChaseGame.GameConstants.Role role = battlePlayerUnit.TeamMember.Role;//自分のプレイヤーの役割を取得

            // Each branch resets the competing triggers before setting its own, so that a leftover
            // trigger cannot start a second transition.
            boxAnimator?.ResetTrigger("ItemBoxGet");
            if (role == ChaseGame.GameConstants.Role.Getter)
            {
                //視認出来るエフェクト
                boxAnimator?.ResetTrigger("ItemBoxOff");
                boxAnimator?.SetTrigger("ItemBoxOnLoop");
            }
            else
            {
                //視認出来ないエフェクト
                boxAnimator?.ResetTrigger("ItemBoxOnLoop");
                boxAnimator?.SetTrigger("ItemBoxOff");

            }
            // The collider object is reactivated for both roles; only the visual effect depends on
            // the role.
            hitCollider.gameObject.SetActive(true);
            return;
        }
        // For an opened box, both closed-state triggers are cleared before the get animation, and
        // the hit collider's object is turned off.
        boxAnimator?.ResetTrigger("ItemBoxOnLoop");
        boxAnimator?.ResetTrigger("ItemBoxOff");
        boxAnimator?.SetTrigger("ItemBoxGet");
        hitCollider.gameObject.SetActive(false);
    }
}
