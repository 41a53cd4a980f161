/*
 * Tracks one player's held item and the item now in effect. Assigning Item records its ID and
 * marks it unused, and SetUsed(true) moves it into the in-effect slot and starts the countdown
 * from its Duration. PastItemEffectTime is then called each tick to count down and refresh
 * IsEnableEffect, which IsFinish reads. A separate counter, changed through SetUsableState,
 * decides whether a new item may be picked up.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class ItemDataPlayerStore
{
    public ItemDataPlayerStore(int entryNumber, IGameMainDataStores iGMDS)
    {
        EntryNumber = entryNumber;

        gameMainDataStores = iGMDS;
    }

    IGameMainDataStores gameMainDataStores;

    public int EntryNumber { get; protected set; }

    private int possessItemID;

    public int PossessItemID
    {
        get
        {
            return possessItemID;
        }
    }

    private int GetItemsForbiddenEffectCount;
    public int? senderEntryNumber;

    public int? SenderEntryNumber
    {
        get
        {
            return senderEntryNumber;
        }
        set
        {
            senderEntryNumber = value;
        }
    }

    private ITemplateItem item;

    public ITemplateItem Item
    {
        get
        {
            return item;
        }

        // The value must not be null, since its ItemType is read right away to set the ID and used
        // flag.
        set
        {
            item = value;
            SetItemID((int)item.ItemType);
        }
    }

    ITemplateItem usingItem;

    public ChaseGame.GameConstants.ItemType UsingItemType
    {
        get
        {
            if (usingItem != null) return usingItem.ItemType;
            return ChaseGame.GameConstants.ItemType.NoItem;
        }
    }

    public ITemplateItem UsingItem
    {
        get
        {
            return usingItem;
        }
    }

    public float ItemEffectRemainTime { get; private set; }

    public bool IsEnableEffect { get; set; }

    public bool IsGetableNewItem
    {
        get
        {
            return GetItemsForbiddenEffectCount <= 0;
        }
    }

    /// <summary>
    /// Starts true, so a store with no item reads as already used.
    /// </summary>
    private bool isUsed = true;

    public bool IsUsed
    {
        get
        {
            return isUsed;
        }
    }

    public void SetUsed(bool enable)
    {
        isUsed = enable;

        if (isUsed && item != null)
        {
            usingItem = item;
            ItemEffectRemainTime = Item.Duration;
        }
    }

    /// <summary>
    /// A counter, not a flag, so forbids stack: two false calls then one true leave 1, and
    /// IsGetableNewItem stays false; extra true calls stop at 0.
    /// </summary>
    public void SetUsableState(bool isUsable)
    {
        GetItemsForbiddenEffectCount += isUsable ? -1 : 1;
        GetItemsForbiddenEffectCount = Mathf.Max(GetItemsForbiddenEffectCount, 0);
    }

    /// <summary>
    /// Ends the timer at once; usingItem is kept, so UsingItemType still reports the last item.
    /// </summary>
    public void DeactivateEffect(bool isBattleOver)
    {
        ItemEffectRemainTime = 0.0f;

        // Finishが定義されているアイテムだったら終了処理を呼ぶ
        if (UsingItem != null && UsingItem.ItemAttributes.HasFlag(ChaseGame.GameConstants.ItemAttribute.ControlFinish))
        {
            (UsingItem as ITemplateItemWithFinish).Finish(EntryNumber, isBattleOver);
        }
    }

    public float PastItemEffectTime(float deltaTime)
    {
        // Time may go below zero, for example 0.5 minus 0.7 leaves -0.2.
        ItemEffectRemainTime -= deltaTime;

        // Updateが定義されているアイテムだったらUpdate回す
        if (UsingItem != null && UsingItem.ItemAttributes.HasFlag(ChaseGame.GameConstants.ItemAttribute.ControlFinish))
        {
            var withUpdateItem = UsingItem as ITemplateItemWithFinish;

            withUpdateItem.Update(EntryNumber);

            // Items with ControlFinish stay enabled while their own IsFinish reports false, even
            // after the timer runs out.
            IsEnableEffect = !withUpdateItem.IsFinish(EntryNumber) || ItemEffectRemainTime > 0.0f;
        }
        else
        {
            IsEnableEffect = ItemEffectRemainTime > 0.0f;
        }

        return ItemEffectRemainTime;
    }

    public bool IsFinish()
    {
        return !IsEnableEffect;
    }

    private void SetItemID(int itemID)
    {
        // ID 0 is treated as holding nothing and marked used; any other ID waits for
        // SetUsed(true).
        if (itemID == 0)
        {
            isUsed = true;
        }
        else
        {
            isUsed = false;
        }

        possessItemID = itemID;
    }

}
