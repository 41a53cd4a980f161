/*
 * Item that only produces a visible and audible reaction when used. Its Activate, Deactivate and
 * StopUseEffect do nothing, and PlayUseEffect plays the key and dash-drink effects on the user.
 */
using static ChaseGame.GameConstants;
using UnityEngine;

public class ItemDashDrink : ITemplateItem
{
    private IGameMainDataStores gameMainDataStores;

    private const float recoveryRate = 100f;

    public ItemAttribute ItemAttributes { get; }

    public ItemType ItemType { get; } = ItemType.DashDrink;
    public float Duration { get; } = 4f;


    public ItemDashDrink(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
    }

    public void Activate(int entryNumber, float effectRate)
    {
    }

    public void PlayUseEffect(int entryNumber, float effectRate)
    {
        IBattlePlayerUnit myPlayer = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);
        IBattlePlayerUnit clientPlayer = gameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit();
        // With no client player unit, the method returns before any effect plays, so neither the
        // visuals nor the sound appear.
        if (clientPlayer == null)
        {
            return;
        }

        myPlayer.Effect.ItemKey();
        myPlayer.Effect.ItemDashDrink();
        // The sound is heard only on the machine whose own player used the item.
        if (entryNumber == clientPlayer.EntryNumber)
        {
            UJKAudio.PlaySfx("SFX_BTL_ITEM1");
        }
    }

    public void Deactivate(int entryNumber)
    {
    }
       
    public void StopUseEffect(int entryNumber)
    {
    }
}
