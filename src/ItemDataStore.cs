/*
 * Keeps the item state of one match: what each of six player slots holds, whether it was used,
 * whether its effect is running, and what the item boxes contain. The constructor builds the
 * per-player stores and the item catalogue, then derives the ids in play and the box fill list
 * from the system config. SetGameStartItemList re-selects those ids in weighted random order.
 * Boxes hand items over through ServerOpenItemBox; UseItem consumes them and starts effects, and
 * OnServerFixedUpdate times effects out. The server fills snapshot arrays for clients to
 * reconcile, and other stores' events are subscribed on OnSetup and removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using ChaseGame.BattleBuffConstants;
using static ChaseGame.GameConstants;
using static JALTEDOR.OblazaXrpcModuleTypes;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Per-player arrays here are indexed by EntryNumber 0-5 and per-team arrays by team index 0-1, so
/// every entry number and team value passed in must stay inside those ranges.
/// </summary>
public class ItemDataStore : IItemDataStore, IDisposable
{
    /// <summary>
    ///     アイテムボックスを保持するリスト
    /// </summary>
    public IItemBox[] itemBoxes { get; private set; }

    /// <summary>
    ///     プレイヤーが現在持っているアイテムのデータストア
    /// </summary>
    private ItemDataPlayerStore[] itemDataPlayerStores;

    /// <summary>
    /// 各データストアへの参照を持つクラス
    /// </summary>
    private IGameMainDataStores gameMainDataStores;

    /// <summary>
    /// ゲーム開始時に選ばれたアイテムを格納しておくリスト
    /// </summary>
    private List<int> selectedItemInGameIdList;

    /// <summary>
    /// ボックスに確定で入れておくアイテムを格納しておくリスト
    /// </summary>
    private List<int> boxItemIdList;

    /// <summary>
    ///     コンプリートしているアイテムタイプのデータを集めたリスト
    /// </summary>
    private List<ITemplateItem> items;

    /// <summary>
    /// アイテムを持っていないデータ
    /// </summary>
    private NoItem noItem;

    /// <summary>
    /// パワーアイテムが選ばれた時に、ゲーム開始時に選ばれたアイテムに含まれていなかったパワーアイテムを代わりに取得させるためのデータ
    /// </summary>
    private ITemplateItem reservePowerItem;

    /// <summary>
    /// 発動タイミングによって特殊な処理が必要なアイテムかどうか
    /// あるアイテムは発動される直前に準備が必要なので、準備が終わっているかを保持しておく
    /// 配列のインデックスはEntryNumber（0-5）である
    /// </summary>
    private bool[] isBeforePlayerUseItem;

    /// <summary>
    /// チームが最終局面かどうか
    /// </summary>
    private bool[] isFullKeypower;

    /// <summary>
    /// 指定できないアイテム
    /// </summary>
    private bool[] notAllowed;

    /// <summary>
    /// 指定できないアイテム　チーム
    /// </summary>
    private bool[] notAllowedTeam;

    /// <summary>
    /// アイテム数を保存
    /// </summary>
    private List<SystemGameConfigBattleItemData.Data> systemItemList;

    /// <summary>
    /// パワーアイテムが選択された際に、ゲーム開始時に選ばれたアイテムに含まれていないパワーアイテムを既定の個数枠内で追加するときに必要なアイテム数
    /// </summary>
    private const int InsertPowerItemNum = 1;

    /// <summary>
    /// Order matters: selectedItemInGameIdList and systemItemList must be set before
    /// InitItemInBoxIdList runs, because that method reads both together with itemBoxes.
    /// </summary>
    public ItemDataStore(IItemBox[] itemBox, List<SystemGameConfigBattleItemData.Data> itemList, IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;

        itemDataPlayerStores = new ItemDataPlayerStore[6];
        for (var i = 0; i < itemDataPlayerStores.Length; ++i) itemDataPlayerStores[i] = new ItemDataPlayerStore(i, iGMDS);

        itemBoxes = itemBox;
        boxItemIdList = new List<int>();
        // Every box is initialised with the shared stores before its trigger event is hooked
        // below.
        foreach (var p in itemBoxes) p.Init(gameMainDataStores);

        if (itemList != null)
        {
            systemItemList = itemList;
            selectedItemInGameIdList = new List<int>();
            foreach (var itemData in systemItemList)
            {
                selectedItemInGameIdList.Add(itemData.battleitem_id);
                
            }
        }
        else
        {
            // Without config, systemItemList stays null, so every max count is 0.
            // InitItemInBoxIdList then fills the boxes cyclically with these seven ids, and
            // IsInsertedItemInSystemData accepts any id.
            selectedItemInGameIdList = new List<int> { 1, 2, 3, 4, 5, 6, 7 };
        }
        
        InitItemInBoxIdList();
        // The lambda reads OnTriggerEnteredPlayer when it fires rather than capturing it, so
        // handlers assigned after construction still receive box triggers.
        foreach (var x in itemBoxes)
            x.OnTriggerEnteredPlayer += (box, col) =>
            {
                OnTriggerEnteredPlayer?.Invoke(box, col);
            };

        // This catalogue is the only source setPlayerItem and SetGameStartItemList use to turn an
        // id into an item; an id not listed here resolves to noItem.
        items = new List<ITemplateItem>();
        items.Add(new ItemSpeedupShoes(gameMainDataStores));
        items.Add(new ItemDashDrink(gameMainDataStores));
        items.Add(new ItemKeyPowerBox(gameMainDataStores));
        items.Add(new ItemHiJumpFeather(gameMainDataStores));
        items.Add(new ItemSmokeGenerator(gameMainDataStores));
        items.Add(new ItemPortableWall(gameMainDataStores));
        items.Add(new ItemLocatingSignalJammer(gameMainDataStores));
        items.Add(new ItemMetamorphKeyPower(gameMainDataStores));
        items.Add(new ItemPoisonBottle(gameMainDataStores));

        noItem = new NoItem();

        isBeforePlayerUseItem = new bool[6];

        isFullKeypower = new bool[2];

        // Events of the phase, team, buff and key stores are not subscribed here but in
        // OnSetUpGameMainDataStore once OnSetup fires; Dispose removes them.
        gameMainDataStores.SyncStageObjects.SyncBattleItemObject.Init(iGMDS);

        gameMainDataStores.OnSetup += OnSetUpGameMainDataStore;

        for (var i = 0; i < isBeforePlayerUseItem.Length; i++) isBeforePlayerUseItem[i] = false;

        for (var i = 0; i < isFullKeypower.Length; i++) isFullKeypower[i] = false;

        // Per-player block read by CanUse and GetIsAllowd.
        notAllowed = new bool[6];

        for (var i = 0; i < notAllowed.Length; i++)
        {
            notAllowed[i] = false;
        }

        // Per-team flag written by NotAllowed and passed to SetItemBoxOpen for every box in
        // ResetItemBox.
        notAllowedTeam = new bool[2];

        for (var i = 0; i < notAllowedTeam.Length; i++)
        {
            notAllowedTeam[i] = false;
        }
    }

    /// <summary>
    /// Each read of activateId pre-increments, so the first id handed out is 11, then 12, and so
    /// on; UseItem reads it once per use.
    /// </summary>
    private int activateIdCounter = 10;
    private int activateId => ++activateIdCounter;

    public Action<IItemBox, Collider> OnTriggerEnteredPlayer { get; set; }
    public Action<int, int> OnPlayerUpdateItem { get; set; }
    public Action<int, int> OnUseItem { get; set; }

    /// <summary>
    ///     エフェクト状態の切り替わりを通知するアクション
    /// </summary>
    public Action<int, int, bool> OnChangeEffect { get; set; }

    /// <summary>
    /// Removes the same six handlers that OnSetUpGameMainDataStore adds, which requires
    /// gameMainDataStores to still be set. Removing a handler that was never added, when OnSetup
    /// did not fire, is a no-op.
    /// </summary>
    public void Dispose()
    {
        systemItemList = null;
        gameMainDataStores.PhaseStore.OnChange -= OnChangePhase;
        gameMainDataStores.PhaseStore.OnReadyBattleIsOver -= OnReadyBattleIsOver;
        gameMainDataStores.BattleTeamStore.OnServerChangeLobbyRole -= OnChangeRoleLobby;
        gameMainDataStores.BattleTeamStore.OnServerChangeCustomize -= OnFinishCustomize;
        gameMainDataStores.BattleBuffEffectStore.OnChangeItemBuff -= OnChangeItemBuffEffect;
        gameMainDataStores.MasterKeyStore.OnTeamIsFull -= OnTeamFullKeyPower;
        gameMainDataStores = null;
        items.Clear();
    }

    /// <summary>
    /// マッチ開始時にゲームの中で使用するアイテムを設定する
    /// 選択確定のアイテムを追加し、パワーアイテムは重み付けした順で一つだけ追加して残りの最後のものを予備とする
    /// それ以外のアイテムは重み付けした順で残りの枠まで追加する
    /// </summary>
    /// <param name="setItemTypeNum">ゲームの中で使用するアイテムの数</param>
    public void SetGameStartItemList(int setItemTypeNum = 4)
    {
        // The list is rebuilt in three groups in this order: selection-confirmed items, one power
        // item, then the remaining slots from ordinary items.
        selectedItemInGameIdList.Clear();

        // 選択確定のアイテムIDを確定で追加
        var list = items.FindAll(x => IsInsertedItemInSystemData((int)x.ItemType) && hasAttribute(x.ItemAttributes, ItemAttribute.SelectionConfirmed));
        foreach (var item in list)
        {
            selectedItemInGameIdList.Add((int)item.ItemType);
        }
        
        // パワーアイテムを枠内順で確定で追加
        var powerItems = items
            .FindAll(x => IsInsertedItemInSystemData((int)x.ItemType) && hasAttribute(x.ItemAttributes, ItemAttribute.PowerItem));

        // A lower weight sorts first. CalcWeightForRandom returns the minimum of prob uniform
        // draws, so a higher prob tends to come earlier: prob 3 averages about 0.25 while prob 1
        // averages about 0.5.
        powerItems = powerItems
            .OrderBy(x => CalcWeightForRandom((int)x.ItemType))
            .ToList();

        // Example with three power items sorted [A, B, C]: reservePowerItem becomes C and
        // RemoveRange(1, 2) leaves [A]. With one or no power items nothing is trimmed, and
        // reservePowerItem keeps its earlier value, which is null on the first call.
        if (powerItems.Count() - InsertPowerItemNum > 0)
        {
            reservePowerItem = powerItems.Last();
            powerItems.RemoveRange(InsertPowerItemNum, powerItems.Count() - InsertPowerItemNum);
        }

        foreach (var item in powerItems)
        {
            selectedItemInGameIdList.Add((int)item.ItemType);
        }

        // 上記いずれでもなく、選択確定や出現無しのフラグがない場合は、優先度順でアイテム選択を行う
        var itemTypeIdList = items
            .FindAll(x => IsInsertedItemInSystemData((int)x.ItemType) && !hasAttribute(x.ItemAttributes, ItemAttribute.PowerItem) && !hasAttribute(x.ItemAttributes, ItemAttribute.SelectionConfirmed) && !hasAttribute(x.ItemAttributes, ItemAttribute.NonAppear));
        
        // 優先度で重み付けをした値の順に並びかえ
        itemTypeIdList = itemTypeIdList
            .OrderBy(x => CalcWeightForRandom((int)x.ItemType))
            .ToList();

        // Example: setItemTypeNum 4 with one confirmed and one power item gives num 2, so five
        // candidates are cut to the two with the lowest weight. If num is 0 or less, no ordinary
        // item is added. Confirmed and power items are never trimmed, so the total can exceed
        // setItemTypeNum.
        var num = setItemTypeNum - powerItems.Count() - list.Count;

        // ゲーム開始時に使用する予定の枠からパワーアイテムの数と確定アイテムの数を除外したあまりを算出し、超過分を除外する
        if (num > 0 && itemTypeIdList.Count() - num > 0)
            itemTypeIdList.RemoveRange(num, itemTypeIdList.Count() - num);
        else if (num <= 0)
            itemTypeIdList.Clear();

        foreach (var item in itemTypeIdList)
        {
            selectedItemInGameIdList.Add((int)item.ItemType);
        }

        // Restocks the box fill list from the new selection.
        InitItemInBoxIdList();
    }

    /// <summary>
    /// Addressablesからシステム情報が読み込まれたアイテム数でアイテムボックスidを指定して、アイテムボックスの中身の初期化を行う
    /// </summary>
    private void InitItemInBoxIdList()
    {
        // Rebuilt from scratch each time, so the resulting length depends only on the selection,
        // the config and the box count.
        boxItemIdList.Clear();

        // システムデータで最大個数が設定されているアイテムはその個数だけ追加し、残りの枠は最大個数が設定されていないアイテムで補填
        var list = selectedItemInGameIdList
            .Select(x => (id: x, max: GetInsertedItemInSystemDataMaxNum(x))).ToList();

        // Ids with a configured max count add exactly that many copies. Example: ids [1, 2, 3]
        // with max [2, 0, 0] and 8 boxes first give [1, 1].
        foreach (var data in list)
        {
            var id = data.id;
            var max = data.max;

            for (var i = 0; i < max; i++)
                boxItemIdList.Add(id);
        }

        // Only ids without a max fill the remaining slots. Continuing the example, slots 2-7 take
        // list[i % 2], giving [1, 1, 2, 3, 2, 3, 2, 3].
        list = list.Where(x => x.max <= 0).ToList();

        // If the copies with a max already reach or exceed the box count, the loop below adds
        // nothing and the list can be longer than itemBoxes.
        if (list.Count > 0)
        {
            for (var i = boxItemIdList.Count; i < itemBoxes.Length; i++)
                boxItemIdList.Add(list[i % list.Count].id);
        }
        else
        {
            // When every selected id has a max, the leftover slots all receive id 2.
            for (var i = boxItemIdList.Count; i < itemBoxes.Length; i++)
                boxItemIdList.Add(2);
        }

        // The order is shuffled so that the fixed copies are not always in the first boxes.
        RandomizeItemInBoxIdList();
    }

    /// <summary>
    ///     すべてのアイテムを初期化する
    /// </summary>
    public void ResetItem()
    {
        ResetPlayerPossessItem();
        ResetItemBox();
    }

    /// <summary>
    ///     箱に入っているアイテムを初期化
    /// </summary>
    public void ResetItemBox()
    {
        // The box state for all boxes comes from the single notAllowedTeam flag of the chosen
        // team. A true flag puts every box in the opened state, the same state ServerOpenItemBox
        // sets after a pickup.
        var entryTeam = BattleTeamDefs.EntryTeam.TeamA;
        // Before the role change the TeamA flag is used. From RoleChangeEnter on, the flag of
        // whichever team holds the Getter role is used.
        if (gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.RoleChangeEnter)
            entryTeam = gameMainDataStores.BattleTeamStore
                .ServerGetRole(BattleTeamDefs.EntryTeam.TeamA) ==
                        Role.Getter
                ? BattleTeamDefs.EntryTeam.TeamA
                : BattleTeamDefs.EntryTeam.TeamB;
        
        // The contents are reshuffled on every reset. The i % Count below wraps when the list is
        // shorter than the box count, and extra entries are ignored when it is longer.
        RandomizeItemInBoxIdList();

        for (var i = 0; i < itemBoxes.Length; i++)
        {
            itemBoxes[i].SetItemBoxOpen(notAllowedTeam[(int)entryTeam]);
            itemBoxes[i].ServerSetItem(boxItemIdList[i % boxItemIdList.Count]);
        }
    }

    /// <summary>
    /// 指定したプレイヤーの番号にアイテムをセットする
    /// </summary>
    /// <param name="entryNumber">プレイヤー番号</param>
    /// <param name="itemId">アイテム番号</param>
    public void SetPlayerPossessItem(int entryNumber, int itemId, int? senderEntryNumber = null)
    {
        // senderEntryNumber is stored on the player's store; it is cleared to null by every call
        // made without it.
        setPlayerItem(entryNumber, itemId, senderEntryNumber);
    }

    /// <summary>
    ///     プレイヤーの所持アイテムをすべて未所持にする
    /// </summary>
    public void ResetPlayerPossessItem()
    {
        for (var i = 0; i < itemDataPlayerStores.Length; ++i)
        {
            // If BattlePlayerUnitRoot is null, setPlayerItem returns without touching the store,
            // but the used flag below is still cleared.
            setPlayerItem(i, (int)ItemType.NoItem);
            itemDataPlayerStores[i].SetUsed(false);
        }
    }

    /// <summary>
    /// 指定したプレイヤーの所持アイテムを未所持にする
    /// </summary>
    /// <param name="entryNum">設定するプレイヤー番号</param>
    public void ResetPlayerPossessItem(int entryNum)
    {
        // Same reset as the loop above, for a single slot.
        setPlayerItem(entryNum, (int)ItemType.NoItem);
        itemDataPlayerStores[entryNum].SetUsed(false);
    }

    /// <summary>
    /// アイテムのボックスidでアイテムIDをセットする
    /// </summary>
    /// <param name="index">アイテムボックスid</param>
    /// <param name="itemId">アイテムID</param>
    public void SetBoxItemId(int index, int itemId)
    {
        // Sets the box directly without updating boxItemIdList, so the next ResetItemBox replaces
        // this value.
        itemBoxes[index].ServerSetItem(itemId);
    }

    /// <summary>
    ///     プレイヤーがボックスを開けた時に、プレイヤーに新アイテムを保持させる。
    ///     新しいアイテムを取得できないか、未使用のアイテムを所持しているなら、何もしない
    /// </summary>
    /// <param name="entryNumber">所持させるプレイヤー番号</param>
    /// <param name="item">保持させるアイテムの情報が格納されたインターフェース</param>
    public void ServerOpenItemBox(int entryNumber, IItemBox item)
    {
        // GetPlayerStore returns null for entry numbers outside 0-5, so bad numbers are ignored.
        var db = GetPlayerStore(entryNumber);

        if (db == null || !db.IsGetableNewItem)
            return;

        var possessId = db.PossessItemID;
        var isUsed = itemDataPlayerStores[entryNumber].IsUsed;
        // A player still holding an unused item cannot pick up another; an empty slot (id 0) or a
        // used item allows the pickup.
        if (possessId != 0 && !isUsed)
            return;

        // The pickup sound plays only on the client whose own player opened the box.
        var localPlayer = gameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit();

        if (localPlayer != null && localPlayer.EntryNumber == entryNumber)
            UJKAudio.PlaySfx("SFX_BTL_ITEMBOX1");

        // 所持アイテムを更新
        setPlayerItem(entryNumber, item.SettingItemId);
        // The new item starts unused even if the previous one had been used.
        itemDataPlayerStores[entryNumber].SetUsed(false);

        // ボックスをフタを開ける
        item.SetItemBoxOpen(true);
    }

    /// <summary>
    /// プレイヤーがアイテムを使用可能か
    /// </summary>
    /// <param name="entryNumber">プレイヤー番号</param>
    public bool CanUse(int entryNumber)
    {
        var player = GetPlayerStore(entryNumber);

        // A blocked player or a store that refuses new items cannot use anything, whatever they
        // hold.
        if (notAllowed[entryNumber] || (player != null && !player.IsGetableNewItem))
        {
            return false;
        }

        var playerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);

        // All four conditions must hold: an item is held, it has not been used, the unit exists,
        // and the unit's role is Getter.
        return
            itemDataPlayerStores[entryNumber].PossessItemID != (int)ItemType.NoItem &&
            !itemDataPlayerStores[entryNumber].IsUsed &&
            playerUnit != null &&
            playerUnit.TeamMember.Role == Role.Getter;
    }

    /// <summary>
    /// プレイヤーのチームのアイテムボックスの状態を設定し、アイテムボックスを初期化する
    /// </summary>
    /// <param name="entryNumber">プレイヤー番号</param>
    public void NotAllowed(int entryNumber, bool canUse)
    {
        // The unit must exist, because its team is read without a null check.
        var playerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);
        // The canUse value becomes the team's box flag, and ResetItemBox then restocks and reopens
        // or closes every box using it.
        notAllowedTeam[(int)playerUnit.TeamMember.Team] = canUse;

        ResetItemBox();
    }

    public int UseItem(int entryNumber)
    {
        // A fresh activation id is taken before anything else and is also the return value.
        var ret = activateId;

        // アイテムが使用されてしまったので、現在プレイヤーが持っているアイテムはなくなる
        OnPlayerUpdateItem?.Invoke(entryNumber, 0);

        // サーバー側の場合、即座にプレイヤーのアイテムを更新する
        var playerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);

        var db = itemDataPlayerStores[entryNumber];

        // If an earlier effect is still running, it is switched off and reported first, so
        // OnChangeEffect listeners see false before applyUseItem reports true.
        if (db.IsEnableEffect)
        {
            // Deactivateでは、サーバー上では各アイテムの効果をオフにする
            db.UsingItem?.Deactivate(entryNumber);
            db.UsingItem?.StopUseEffect(entryNumber);
            db.IsEnableEffect = false;
            OnChangeEffect?.Invoke(entryNumber, (int)db.UsingItemType, db.IsEnableEffect);
        }


        // The slot icon is cleared, but PossessItemID is kept so that applyUseItem can still read
        // which item was used.
        playerUnit?.Player.SetItem((int)ItemType.NoItem);
        // While IsUsed is true, GetPlayerPossessItem and CanUse treat the slot as empty.
        db.SetUsed(true);

        // The server path passes true; the activation id flows back to the caller.
        return applyUseItem(entryNumber, ret, true);
    }

    public void ActivateItem(int entryNumber, int aId)
    {
        Debug.Log($"use item {itemDataPlayerStores[entryNumber].PossessItemID}");

        // 発動条件が揃ったので起動状態にする
        // パーティクルなど再生予定のエフェクトの再生を始める
        // Deactivateされるまでエフェクトが呼ばれ続けるので、
        // エフェクトの再生を止めたい場合はDeactivate内での処理が必須
        var db = itemDataPlayerStores[entryNumber];
        // Starts the held item's effect at strength 1; the effect keeps playing until Deactivate
        // and StopUseEffect run, either from OnServerFixedUpdate or from a phase or role change.
        db.Item?.Activate(entryNumber, 1f);
        db.Item?.PlayUseEffect(entryNumber, 1f);
    }

    // 同期用にマッチングしているのでやや分かりづらいが、送り時はワールドの Entry順に並んでいる値
    // 受け取り時には local の EntryNumber　順になっている
    public void ServerCollectWorldSnapshot(bool[] sIsOpenBoxes, byte[] sItemList, bool[] sIsPlayerUseItem, bool[] sIsEffective, byte[] sPlayerPossessItemId)
    {
        // Every loop is bounded by both the target array and the source, so shorter snapshot
        // arrays simply carry fewer entries.
        for (var i = 0; i < sIsOpenBoxes.Length && i < itemBoxes.Length; ++i)
            sIsOpenBoxes[i] = itemBoxes[i].IsOpened;

        // Only the low six bits are sent, so ids must stay within 0-63 to arrive unchanged; for
        // example 65 would arrive as 1.
        for (var i = 0; i < sItemList.Length && i < selectedItemInGameIdList.Count; ++i)
            sItemList[i] = (byte)(selectedItemInGameIdList[i] & 63);

        // Bounded by the used-flag and item-id arrays; sIsEffective must be at least as long as
        // those.
        for (var i = 0;
             i < sIsPlayerUseItem.Length && i < sPlayerPossessItemId.Length && i < itemDataPlayerStores.Length;
             ++i)
        {
            sIsPlayerUseItem[i] = itemDataPlayerStores[i].IsUsed;
            sIsEffective[i] = itemDataPlayerStores[i].IsEnableEffect;
            sPlayerPossessItemId[i] = (byte)(itemDataPlayerStores[i].PossessItemID & 63);
        }
    }

    public void ClientApplyWorldSnapShot(
        bool[] rIsOpenBoxes, byte[] rItemList, bool[] rIsPlayerUseItem, bool[] rIsEffective,
        byte[] rPlayerPossessItemId)
    {
        // Without a unit root, nothing is applied and the next snapshot is compared against the
        // old state.
        if (gameMainDataStores.BattlePlayerUnitRoot == null)
            return;

        // 箱の開閉状態を更新
        for (var i = 0; i < rIsOpenBoxes.Length && i < itemBoxes.Length; ++i)
            if (itemBoxes[i].IsOpened != rIsOpenBoxes[i])
                itemBoxes[i].SetItemBoxOpen(rIsOpenBoxes[i]);

        // アイテムの更新
        var isChangeItem = false;
        // Only changed entries are copied, and isChangeItem records whether any box needs
        // updating.
        for (var i = 0; i < selectedItemInGameIdList.Count && i < rItemList.Length; ++i)
            if (rItemList[i] != selectedItemInGameIdList[i])
            {
                isChangeItem = true;
                selectedItemInGameIdList[i] = rItemList[i];
            }

        // Client boxes are filled cyclically from the selected id list. For example, 3 ids and 5
        // boxes give ids[0], ids[1], ids[2], ids[0], ids[1].
        if (isChangeItem)
            for (var i = 0; i < itemBoxes.Length; ++i)
                itemBoxes[i].ClientSetItem(selectedItemInGameIdList[i % selectedItemInGameIdList.Count]);

        for (var i = 0;
             i < rIsPlayerUseItem.Length && i < rPlayerPossessItemId.Length && i < itemDataPlayerStores.Length;
             ++i)
        {
            var isGotItem = false;
            var db = itemDataPlayerStores[i];
            // Despite the name, this is the unit of slot i, which may be a remote player.
            var localPlayer = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[i];

            // アイテムの取得 (ローカルプレイヤー以外も含まれる)
            if (localPlayer != null && rPlayerPossessItemId[i] != db.PossessItemID)
            {
                // A new id is applied only when that slot's unit exists; receiving NoItem does not
                // count as a pickup for the sound.
                setPlayerItem(i, rPlayerPossessItemId[i]);

                if (rPlayerPossessItemId[i] != (int)ItemType.NoItem)
                    isGotItem = true;
            }

            // アイテムの使用
            if (rIsPlayerUseItem[i] != db.IsUsed)
            {
                // Transition to used: stop any running effect locally, play the use effects,
                // notify listeners, and clear the icon.
                if (rIsPlayerUseItem[i])
                {
                    // 効果が有効な状態なら無効にする
                    if (db.IsEnableEffect)
                    {
                        db.IsEnableEffect = false;
                        OnChangeEffect?.Invoke(i, (int)db.UsingItemType, false);
                        db.UsingItem?.StopUseEffect(i);
                        Debug.Log($"{i} : itemEffective : {false}");
                    }

                    // ローカルプレイヤーのObjectが存在している場合は
                    // プレイヤーにアイテムが使用状態になったことを通知
                    if (localPlayer != null && localPlayer.Player != null)
                        db.Item?.PlayUseEffect(i, 1f);

                    // アイテムが使用されたことを通知
                    OnUseItem?.Invoke(i, db.PossessItemID);
                    if (localPlayer != null)
                        localPlayer.Player?.PlayItemEffect(db.PossessItemID);

                    if (localPlayer != null)
                        localPlayer.Player?.SetItem((int)ItemType.NoItem);

                    OnPlayerUpdateItem?.Invoke(i, (int)ItemType.NoItem);
                }
                else
                {
                    // Transition back to unused covers picking up the same id right after using
                    // it. The id did not change, so the block above skipped it, and it is
                    // reapplied here.
                    setPlayerItem(i, rPlayerPossessItemId[i]);
                    if (db.PossessItemID != (int)ItemType.NoItem)
                        isGotItem = true;
                }

                // The used flag is mirrored only after the transition handling, because that
                // handling compares against the old value.
                db.SetUsed(rIsPlayerUseItem[i]);
            }

            // エフェクトの有効状態が切り替わった際に、Item利用状態を切り替える
            if (rIsEffective[i] != db.IsEnableEffect)
            {
                // The effect flag is mirrored directly from the server; turning it off also stops
                // the visual effect.
                db.IsEnableEffect = rIsEffective[i];
                OnChangeEffect?.Invoke(i, (int)db.UsingItemType, db.IsEnableEffect);
                if (!db.IsEnableEffect) db.UsingItem?.StopUseEffect(i);
                Debug.Log($"{i} : itemEffective : {db.IsEnableEffect}");
            }

            var localP = gameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit();
            // The pickup sound plays only for the slot of this client's own player.
            if (isGotItem && localP != null && i == localP.EntryNumber)
                UJKAudio.PlaySfx("SFX_BTL_ITEMBOX1");
        }
    }

    /// <summary>
    /// ItemDataPlayerStoreの所持アイテム情報を変更する
    /// 指定したIDのアイテムを所持しているか変更し、ローカルプレイヤーのアイテム所持状態の変更と変更を行ったプレイヤーのアイテム所持状態の変更を行う
    /// 同時に、スロットに表示するアイコンの変更を行う
    /// </summary>
    /// <param name="entryNumber">プレイヤー番号</param>
    /// <param name="itemId">指定するアイテムid</param>
    private void setPlayerItem(int entryNumber, int itemId, int? senderEntryNumber = null)
    {
        // The store is read before the root check, so an out-of-range entry number throws even
        // when the root is null.
        var db = itemDataPlayerStores[entryNumber];

        // With no unit root, the store keeps its previous item and no event fires.
        if (gameMainDataStores.BattlePlayerUnitRoot == null)
            return;

        var playerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);

        // Unknown ids fall back to noItem.
        var item = items
            .FirstOrDefault(x => (int)x.ItemType == itemId);

        if (item == null)
            item = noItem;

        // 最終局面に入ったチームには予備のパワーアイテムを代わりに取得させる
        if (reservePowerItem != null && playerUnit != null && (int)playerUnit.TeamMember.Team < isFullKeypower.Length
                                                           && isFullKeypower[(int)playerUnit.TeamMember.Team]
                                                           && hasAttribute(item.ItemAttributes, ItemAttribute.InCollectPhaseOnly))
        {
            // When the player's team has reached full key power and the item is flagged
            // InCollectPhaseOnly, the reserve power item from SetGameStartItemList is given
            // instead. This is skipped if no reserve was chosen.
            item = reservePowerItem;
        }

        if (item != null)
            db.Item = item;
        else
            db.Item = noItem;

        // Overwritten on every call, so a call without a sender resets it to null.
        db.SenderEntryNumber = senderEntryNumber;

        // プレイヤーのスロットに変更後の所持アイテムのアイコンを表示させる
        playerUnit?.Player?.SetItem((int)db.Item.ItemType);

        // Reports the id stored after the substitution, which can differ from itemId, for example
        // when an unknown id becomes NoItem.
        OnPlayerUpdateItem?.Invoke(entryNumber, itemDataPlayerStores[entryNumber].PossessItemID);
    }

    /// <summary>
    /// プレイヤーの使用したアイテムの発動を行う
    /// </summary>
    /// <param name="entryNumber"> アイテムを使用したプレイヤーのプレイヤー番号 </param>
    /// <param name="activateId"> アイテム使用者のアイテム発動id </param>
    /// <param name="isServer"> サーバーで呼ばれた呼び出しか </param>
    /// <returns></returns>
    private int applyUseItem(int entryNumber, int activateId, bool isServer)
    {
        // The unit and its Player must exist, because both are dereferenced without null checks.
        var itemData = itemDataPlayerStores[entryNumber];
        var localPlayer = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];

        // PossessItemID is still the used item here, because UseItem marks the slot used without
        // clearing the id.
        localPlayer.Player.UseItem(activateId, itemData.PossessItemID);
        localPlayer.Player.PlayItemEffect(itemData.PossessItemID);

        OnUseItem?.Invoke(entryNumber, itemData.PossessItemID);

        // UseItem has already cleared any running effect, so this normally fires with true.
        if (!itemData.IsEnableEffect)
        {
            itemData.IsEnableEffect = true;
            OnChangeEffect?.Invoke(entryNumber, (int)itemData.UsingItemType, itemData.IsEnableEffect);
        }

        // Returns the id it was given, unchanged.
        return activateId;
    }

    /// <summary>
    /// Runs once per fixed step on the server and advances each running effect by
    /// Time.fixedDeltaTime.
    /// </summary>
    public void OnServerFixedUpdate()
    {
        for (var i = 0; i < itemDataPlayerStores.Length; ++i)
        {
            var db = itemDataPlayerStores[i];
            if (db.IsEnableEffect)
            {
                db.PastItemEffectTime(Time.fixedDeltaTime);
                // When the timer finishes, the item is deactivated and stopped and the change is
                // reported, matching the shutdown path in UseItem.
                if (db.IsFinish())
                {
                    db.UsingItem?.Deactivate(i);
                    db.UsingItem?.StopUseEffect(i);
                    db.IsEnableEffect = false;
                    OnChangeEffect?.Invoke(i, (int)db.UsingItemType, db.IsEnableEffect);
                }
            }
        }
    }

    /// <summary>
    /// Mirrors Dispose; each subscription here has a matching removal there.
    /// </summary>
    private void OnSetUpGameMainDataStore()
    {
        gameMainDataStores.PhaseStore.OnChange += OnChangePhase;
        gameMainDataStores.PhaseStore.OnReadyBattleIsOver += OnReadyBattleIsOver;
        gameMainDataStores.BattleTeamStore.OnServerChangeLobbyRole += OnChangeRoleLobby;
        gameMainDataStores.BattleBuffEffectStore.OnChangeItemBuff += OnChangeItemBuffEffect;
        gameMainDataStores.BattleTeamStore.OnServerChangeCustomize += OnFinishCustomize;
        gameMainDataStores.MasterKeyStore.OnTeamIsFull += OnTeamFullKeyPower;
    }

    /// <summary>
    /// カスタマイズが終了した際の処理
    /// サーバーの場合はアイテムを持っていない状態にする
    /// サーバー以外は何もしない
    /// </summary>
    /// <param name="entryNumber"></param>
    private void OnFinishCustomize(int entryNumber)
    {
        // サーバーじゃないなら何もしない
        if (!gameMainDataStores.IsServer) return;
        // Only the server clears the slot; clients receive the change through the snapshot.
        setPlayerItem(entryNumber, (int)ItemType.NoItem);
    }

    /// <summary>
    /// キードロが発生した処理
    /// </summary>
    /// <param name="team"> キードロが発生したチーム </param>
    private void OnTeamFullKeyPower(BattleTeamDefs.EntryTeam team)
    {
        // Nothing in this class clears the flag, so the reserve power substitution stays active
        // for that team from then on.
        isFullKeypower[(int)team] = true;
    }

    private void OnChangePhase(GameMainPhaseDefine.Phase fromP, GameMainPhaseDefine.Phase toP)
    {
        // Effects keep running in the four listed phases; entering any other phase ends every
        // player's effect.
        switch (toP)
        {
            case GameMainPhaseDefine.Phase.MatchMaking:
            case GameMainPhaseDefine.Phase.Normal:
            case GameMainPhaseDefine.Phase.OverTime:
            case GameMainPhaseDefine.Phase.SuddenDeath:
                break;
            default:
                // Passes true only when the new phase is BattleIsOver.
                foreach (var db in itemDataPlayerStores) db.DeactivateEffect(toP == GameMainPhaseDefine.Phase.BattleIsOver);
                break;
        }
    }

    /// <summary>
    /// ロビーにてロールが切り替わった際に持っているアイテムの効果を終了する
    /// つまり、Getterかそうでないかで効果を切り替えている
    /// </summary>
    /// <param name="entryNumber">プレイヤー番号</param>
    /// <param name="role">ロール内容</param>
    private void OnChangeRoleLobby(int entryNumber, Role role)
    {
        // If itemDataPlayerStores is null, the lifted comparison yields false, so the index is
        // treated as invalid.
        var validPlayerIndex = 0 <= entryNumber && entryNumber < itemDataPlayerStores?.Length;
        // Only a change to a non-Getter role ends the effect; becoming Getter leaves it as is.
        if (itemDataPlayerStores != null && validPlayerIndex && role != Role.Getter)
            itemDataPlayerStores[entryNumber].DeactivateEffect(false);
    }

    /// <summary>
    /// 戦闘準備終了時にすべてのプレイヤーの所持アイテムの効果をストップ
    /// </summary>
    private void OnReadyBattleIsOver()
    {
        foreach (var db in itemDataPlayerStores) db.DeactivateEffect(true);
    }

    /// <summary>
    /// アイテムに関するバフが発生した場合に、targetのプレイヤーのアイテムを変更する
    /// </summary>
    /// <param name="source"> </param>
    /// <param name="type"> バフアイテムタイプ </param>
    /// <param name="target"> アイテムを付与する対象（プレイヤー） </param>
    /// <param name="val"> マイナスの場合はランダムで付与、プラスの場合はその値で付与 </param>
    private void OnChangeItemBuffEffect(BuffSource source, EffectItemType type, int target, float val)
    {
        // サーバー以外はやらない
        if (!gameMainDataStores.IsServer) return;

        // Targets outside 0-5 or a missing store array make the buff a no-op.
        var db = itemDataPlayerStores != null && 0 <= target && target < itemDataPlayerStores.Length
            ? itemDataPlayerStores[target]
            : null;

        if (db == null) return;

        if (type == EffectItemType.GET_ITEM)
        {
            // The buff only grants an item into an empty or already-used slot.
            if (db.PossessItemID == (int)ItemType.NoItem || db.IsUsed)
            {
                // valueがマイナスならランダムアイテム付与
                if (val < 0)
                {
                    // With a negative value, the item is picked uniformly from the ids in play;
                    // Random.Range with ints excludes the upper bound.
                    var newItemId = selectedItemInGameIdList[Random.Range(0, selectedItemInGameIdList.Count())];
                    setPlayerItem(target, newItemId);
                }
                else if (val > 0)
                {
                    // With a positive value, the rounded value is used as the id; for example 2.4
                    // becomes 2. A value of exactly 0 grants nothing.
                    var roundItemId = Mathf.RoundToInt(val);
                    setPlayerItem(target, roundItemId);
                }
            }
        }
        else if (type == EffectItemType.UNUSABLE_ITEM)
        {
            // A positive value makes the slot unusable; zero or a negative value makes it usable
            // again.
            db.SetUsableState(val > 0 ? false : true);
        }

    }

    /// <summary>
    /// アイテムにattributeが該当するか確認する
    /// </summary>
    /// <param name="itemAttributes"></param>
    /// <param name="checkAttribute"></param>
    /// <returns></returns>
    private bool hasAttribute(GameConstants.ItemAttribute itemAttributes, GameConstants.ItemAttribute checkAttribute)
    {
        // HasFlag is true only when every bit of checkAttribute is set; a checkAttribute of 0 is
        // always true.
        return itemAttributes.HasFlag(checkAttribute);
    }

    /// <summary>
    /// 機能しているときに重みをつけて出現をランダムにするために重みの計算をしているメソッド
    /// </summary>
    /// <param name="itemTypeId">アイテムタイプのID</param>
    /// <returns>重み付けをした数値</returns>
    private float CalcWeightForRandom(int itemTypeId)
    {
        var weight = 1f;

        // Without config, the weight is a single uniform draw, so every item has equal odds.
        if (systemItemList == null) return Random.Range(0f, 1f);

        var systemData = systemItemList.FirstOrDefault(systemData => systemData.battleitem_id == itemTypeId);

        // An id missing from the config gets weight 1, which sorts at or after every random
        // weight.
        if (systemData == null) return weight;

        var num = systemData.prob;
        var randomValue = 1f;

        // Keeps the minimum of prob draws. Example: prob 2 drawing 0.7 then 0.3 gives 0.3. A prob
        // of 0 or less skips the loop and leaves 1.
        for (int i = 0; i < num; i++)
        {
            randomValue = Random.Range(0f, 1f);
            weight = randomValue < weight ? randomValue : weight;
        }

        return weight;
    }

    private ItemDataPlayerStore GetPlayerStore(int entryNumber)
    {
        // Returns null for out-of-range numbers instead of throwing, unlike direct indexing
        // elsewhere.
        if (0 > entryNumber || entryNumber >= itemDataPlayerStores.Length)
            return null;
        return itemDataPlayerStores[entryNumber];
    }

    public bool GetIsAllowd(int entryNumber)
    {
        // Indexes notAllowed directly, so the entry number must be 0-5.
        return !notAllowed[entryNumber];
    }

    public int GetPlayerPossessItem(int entryNumber)
    {
        var itemData = itemDataPlayerStores[entryNumber];
        // A used item is reported as NoItem even though PossessItemID still holds it.
        if (itemData.IsUsed) return (int)ItemType.NoItem;
        return itemData.PossessItemID;
    }

    public int? GetSenderEntryNumber(int entryNumber)
    {
        // Reads senderEntryNumber, while setPlayerItem assigns SenderEntryNumber.
        return itemDataPlayerStores[entryNumber].senderEntryNumber;
    }

    /// <summary>
    /// アイテムがAddressablesがシステム情報で取得したアイテムのデータに含まれているか
    /// </summary>
    /// <param name="itemId">ゲーム内で使われているアイテムid</param>
    /// <returns></returns>
    private bool IsInsertedItemInSystemData(int itemId)
    {
        var systemItem = systemItemList?.FirstOrDefault((x) => x.battleitem_id == itemId);

        // Without config, every id counts as present; with config, the id needs an entry whose
        // prob is above 0.
        return systemItemList == null || (systemItem != null && systemItem.prob > 0);
    }

    /// <summary>
    /// AddressablesからAPIを通して取得したゲーム内で使われているアイテムごとの設定最大個数を取得
    /// </summary>
    /// <param name="itemId">ゲーム内で使われているアイテムid</param>
    /// <returns></returns>
    private int GetInsertedItemInSystemDataMaxNum(int itemId)
    {
        var systemItem = systemItemList?.FirstOrDefault((x) => x.battleitem_id == itemId);

        // A missing entry or a max of 0 or less returns 0, which InitItemInBoxIdList treats as
        // having no fixed count.
        if (systemItem == null || systemItem.max_num <= 0)
            return 0;

        return systemItem.max_num;
    }

    /// <summary>
    /// アイテムボックスに入っているアイテムのidの順番をランダマイズする
    /// </summary>
    private void RandomizeItemInBoxIdList()
    {
        // Sorting by a fresh Guid per element gives a random permutation, and a new list replaces
        // the old one.
        boxItemIdList = boxItemIdList.OrderBy(a => System.Guid.NewGuid()).ToList();
    }
}
