/*
 * Smoke-generator item with a Duration of 2. Using it plays the key effect on the user's unit,
 * asks the synced stage objects to activate the smoke object for that entry, and plays the item
 * sound only when the user is the local client's player. Activate, Deactivate and StopUseEffect do
 * nothing, and ItemAttributes stays at its default.
 */
using static ChaseGame.GameConstants;

public class ItemSmokeGenerator : ITemplateItem
{
    private IGameMainDataStores gameMainDataStores;

    public ItemType ItemType { get; } = ItemType.SmokeGenerator;
    public ItemAttribute ItemAttributes { get; }
    public float Duration { get; } = 2f;

    public ItemSmokeGenerator(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
    }

    public void Activate(int entryNumber, float effectRate = 1)
    {
    }

    public void PlayUseEffect(int entryNumber, float effectRate = 1)
    {
        var playerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);
        playerUnit.Effect.ItemKey();

        //スモークエフェクト生成
        gameMainDataStores.SyncStageObjects.SyncBattleItemObject.Activate(entryNumber, ItemType.SmokeGenerator);
        if (entryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber)
            UJKAudio.PlaySfx("SFX_BTL_ITEM1");
    }

    public void Deactivate(int entryNumber)
    {
    }

    public void StopUseEffect(int entryNumber)
    {
    }
}
