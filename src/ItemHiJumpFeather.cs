/*
 * Item that makes its user perform a high jump when activated. Its use effect is only a sound for
 * the owning client.
 */
using static ChaseGame.GameConstants;
using UnityEngine;

public class ItemHiJumpFeather : ITemplateItem
{
    private const float BuffVal = 0.8f;
    private IGameMainDataStores gameMainDataStores;

    public ItemAttribute ItemAttributes { get; }

    public ItemType ItemType { get; } = ItemType.HiJumpFeather;
    public float Duration { get; } = .5f;

    public ItemHiJumpFeather(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
    }

    public void Activate(int entryNumber, float effectRate)
    {
        // A rate below 1 does nothing. For example, 0.5 skips the jump and 1.0 requests it.
        if (1f <= effectRate)
        {
            gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber).Player.RequestHiJump();
        }
    }

    public void PlayUseEffect(int entryNumber, float effectRate)
    {
        // When no client player unit exists, the method ends here, and no other effect depends on
        // it.
        IBattlePlayerUnit clientPlayer = gameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit();
        if (clientPlayer == null)
        {
            return;
        }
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
