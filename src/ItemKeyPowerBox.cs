/*
 * Item limited by its attribute flags to the collect phase with a confirmed selection. Its only
 * behaviour is the key effect on the user and a sound for the owning client.
 */
using static ChaseGame.GameConstants;
using UnityEngine;

public class ItemKeyPowerBox : ITemplateItem
{
    private IGameMainDataStores gameMainDataStores;

    /// <summary>
    /// Two attribute flags are combined, and any check on them has to accept both at once.
    /// </summary>
    public ItemAttribute ItemAttributes { get; } = 
        ItemAttribute.InCollectPhaseOnly | 
        ItemAttribute.SelectionConfirmed;

    public ItemType ItemType { get; } = ItemType.KeyPowerBox;
    public float Duration { get; }


    public ItemKeyPowerBox(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
    }

    public void Activate(int entryNumber, float effectRate)
    {
    }

    public void PlayUseEffect(int entryNumber, float effectRate)
    {
        // Unlike the other items, the key effect plays before the client check, so it still shows
        // when there is no client player unit.
        gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber).Effect.ItemKey();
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
