/*
 * Manages the item boxes and each player's held item. Boxes are filled and opened, items are
 * given, used and activated, and item effects switch on or off. The server collects world state
 * into parallel arrays, and clients apply the same arrays back. Both methods must therefore agree
 * on array order and length.
 */
using ChaseGame;
using System;
using UnityEngine;

public interface IItemDataStore : IDisposable
{
    IItemBox[] itemBoxes { get; }
    Action<IItemBox, Collider> OnTriggerEnteredPlayer { get; set; }
    /// <summary>
    /// プレイヤーの所持アイテム変更時にUIにわたすための通知
    /// </summary>
    Action<int/*entryNumber*/, int/*アイテムId*/> OnPlayerUpdateItem { get; set; }
    Action<int/*entryNumber*/,int/*アイテムId*/> OnUseItem { get; set; }

    /// <summary>
    /// [ClientApply]アイテム効果の発動/解除情報
    /// </summary>
    Action<int/*entryNumber*/, int/*アイテムId*/, bool/*effective*/> OnChangeEffect { get; set; }
    
    /// <summary>
    /// setItemTypeNum defaults to 4 when the caller passes nothing.
    /// </summary>
    void SetGameStartItemList(int setItemTypeNum = 4);
    void ResetItem();
    void ResetItemBox();

    /// <summary>
    /// プレイヤーにアイテムをセットする
    /// </summary>
    /// <param name="senderEntryNumber">奪ったアイテムをセットする際に奪った相手の番号を指定する</param>
    void SetPlayerPossessItem(int entryNumber, int itemId, int? senderEntryNumber = null);
    void ResetPlayerPossessItem();
    void ResetPlayerPossessItem(int entryNum);

    void SetBoxItemId(int boxIndex, int itemId);

    /// <summary>
    /// アイテムボックス破壊時の処理
    /// </summary>
    void ServerOpenItemBox(int index, IItemBox item);

    bool CanUse(int entryNumber);
    void NotAllowed(int entryNumber, bool canUse);
    bool GetIsAllowd(int entryNumber);
    
    int GetPlayerPossessItem(int entryNumber);
    /// <summary>
    /// Nullable so that it can carry the optional sender passed to SetPlayerPossessItem; callers
    /// must handle null.
    /// </summary>
    int? GetSenderEntryNumber(int entryNumber);
    int UseItem(int entryNumber);//アイテムを使用したプレイヤー
    
    void ActivateItem(int entryNumber, int aId);
    void OnServerFixedUpdate();

    /// <summary>
    /// Item ids travel as bytes, so ids above 255 cannot fit these arrays.
    /// </summary>
    void ServerCollectWorldSnapshot(bool[] isOpenBoxes, byte[] itemList, bool[] isPlayerUseItem, bool[] sIsEffective, byte[] playerPossessItemId);
    void ClientApplyWorldSnapShot(bool[] isOpenBoxes, byte[] itemList, bool[] isPlayerUseItem, bool[] sIsEffective, byte[] playerPossessItemId);

}
