/*
 * Item whose use shows a stealth buff effect on the user for its duration, with a sound for the
 * owning client. It has no game logic in Activate or Deactivate.
 */
using static ChaseGame.GameConstants;

public class ItemLocatingSignalJammer : ITemplateItem
{
    private IGameMainDataStores gameMainDataStores;

    public ItemAttribute ItemAttributes { get; } = ItemAttribute.PowerItem;

    public ItemType ItemType { get; } = ItemType.StealthPoncho;
    public float Duration { get; } = 8;

    public ItemLocatingSignalJammer(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
    }

    public void Activate(int entryNumber, float effectRate = 1f)
    {

    }

    public void Deactivate(int entryNumber)
    {

    }

    public void PlayUseEffect(int entryNumber, float effectRate = 1f)
    {
        IBattlePlayerUnit myPlayer = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);

        myPlayer.Effect.ItemKey();
        myPlayer.Effect.StartStealthBuffEffect();
        // The client is identified by the team store's entry number rather than a client unit, so
        // there is no null check here.
        if (entryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber)
        {
            UJKAudio.PlaySfx("SFX_BTL_ITEM1");
        }
    }

    public void StopUseEffect(int entryNumber)
    {
        // Ends the effect started in PlayUseEffect, and the two calls are expected in that order.
        gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber).Effect.StopStealthBuffEffect();
    }
}
