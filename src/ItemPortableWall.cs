/*
 * Portable-wall item. Using it plays the key effect on the user's unit, asks the synced stage
 * objects to activate the wall object for that entry, and plays the item sound only when the user
 * is the local client's player. Activate, Deactivate and StopUseEffect do nothing, and Duration
 * and ItemAttributes stay at their defaults.
 */
using static ChaseGame.GameConstants;

public class ItemPortableWall : ITemplateItem
{
    private IGameMainDataStores gameMainDataStores;

    public ItemType ItemType { get; } = ItemType.PortableWall;
    public ItemAttribute ItemAttributes { get; }

    public float Duration { get; }

    public ItemPortableWall(IGameMainDataStores iGMDS)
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

        //ワールド上の壁生成
        gameMainDataStores.SyncStageObjects.SyncBattleItemObject.Activate(entryNumber, ItemType.PortableWall);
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
