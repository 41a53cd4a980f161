/*
 * Item used against a target. Activate stuns the target through the stun rule, crediting the
 * sender recorded for that target. The use effect plays the poison visual and two sounds for the
 * affected client.
 */
using static ChaseGame.GameConstants;
using UnityEngine;

public class ItemPoisonBottle : ITemplateItem
{
    private IGameMainDataStores gameMainDataStores;

    public ItemAttribute ItemAttributes { get; } = ItemAttribute.NonAppear;

    public ItemType ItemType { get; } = ItemType.PoisonBottle;
    public float Duration { get; }
    

    public ItemPoisonBottle(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
    }

    public void Activate(int entryNumber, float effectRate)
    {
        // The sender may be null, and it is passed on as is to the stun judgement.
        int? senderEntryNumber = gameMainDataStores.ItemDataStore.GetSenderEntryNumber(entryNumber);
        gameMainDataStores.RuleJudgements.Stun.ItemStun(senderEntryNumber, ItemType.PoisonBottle, entryNumber);
    }

    /// <summary>
    /// The entry number here is the player who was hit, so the sounds play for the victim's client.
    /// </summary>
    public void PlayUseEffect(int entryNumber, float effectRate)
    {
        IBattlePlayerUnit myPlayer = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);
        IBattlePlayerUnit clientPlayer = gameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit();
        if (clientPlayer == null)
        {
            // With no client player unit, the poison visual is skipped as well as the sounds.
            return;
        }

        myPlayer.Effect.ItemPoisonBottle();
        if (entryNumber == clientPlayer.EntryNumber)
        {
            UJKAudio.PlaySfx("SFX_BTL_ITEM2");
            UJKAudio.PlaySfx("SFX_BTL_DAMAGE2");
        }
    }

    public void Deactivate(int entryNumber)
    {
    }
    
    public void StopUseEffect(int entryNumber)
    {
    }
}
