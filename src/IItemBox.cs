/*
 * Item box holding an item id, its opened state and the entry number that took its item; server
 * and client set the item separately.
 */
using System;
using UnityEngine;

public interface IItemBox
{
    int BoxId { get; set; }
    bool IsOpened { get; set; }
    int GetItemPlayerEntryNumber { get; set; }
    int SettingItemId { get; }
    Transform Transform { get; }
    Action<IItemBox, Collider> OnTriggerEnteredPlayer { get; set; }
    void Init(IGameMainDataStores iGMDS);
    void ServerSetItem(int itemId);
    void ClientSetItem(int setItemId);
    void SetItemBoxOpen(bool val);
}
