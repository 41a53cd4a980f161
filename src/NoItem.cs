/*
 * Item for an empty slot. Its attribute is NonAppear, its type and duration stay at their
 * defaults, and every method does nothing.
 */
using static ChaseGame.GameConstants;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アイテムなし
/// </summary>
public class NoItem : ITemplateItem
{
    public ItemType ItemType { get; }
    public ItemAttribute ItemAttributes { get; } = ItemAttribute.NonAppear;
    public float Duration { get; }

    public void Activate(int entryNumber, float effectRate)
    {
    }

    public void Deactivate(int entryNumber)
    {
    }

    public void PlayUseEffect(int entryNumber, float effectRates)
    {
        // なにもしない
    }

    public void StopUseEffect(int entryNumber)
    {
        // なにもしない
    }
}
