/*
 * Speed-up shoes, a power item with a Duration of 4. PlayUseEffect shows the key, speed-up and
 * buff effects on the user's unit and plays the item and boost sounds only for the local client's
 * player; StopUseEffect stops the buff effect. Activate and Deactivate do nothing.
 */
using static ChaseGame.GameConstants;
using UnityEngine;

public class ItemSpeedupShoes : ITemplateItem
{
    private IGameMainDataStores gameMainDataStores;

    const float BuffVal = 0.2f;

    public ItemAttribute ItemAttributes { get; } = ItemAttribute.PowerItem;
    public ItemType ItemType { get; } = ItemType.SpeedupShoes;
    public float Duration { get; } = 4f;

    public ItemSpeedupShoes(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
    }

    public void Activate(int entryNumber, float effectRates)
    {
    }

    public void Deactivate(int entryNumber)
    {
    }

    public void PlayUseEffect(int entryNumber, float effectRate)
    {
        var playerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);
        var clientUnit = gameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit();
        // Both units must exist. If either lookup returns null, no effect or sound plays, even
        // when another player used the item.
        if (playerUnit == null || clientUnit == null)
            return;
        playerUnit.Effect.ItemKey();
        playerUnit.Effect.AbilitySpeedUp();
        playerUnit.Effect?.StartBuffEffect();
        if (entryNumber == clientUnit.EntryNumber)
        {
            UJKAudio.PlaySfx("SFX_BTL_ITEM1");
            UJKAudio.PlaySfx("SFX_BTL_BOOST1");
        }
    }

    public void StopUseEffect(int entryNumber)
    {
        var playerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);
        playerUnit.Effect?.StopBuffEffect();
    }
}
