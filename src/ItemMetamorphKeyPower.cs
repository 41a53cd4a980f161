/*
 * Item that keeps a player in a metamorph state until something ends it, rather than stopping
 * after a fixed time. Activate marks the entry active and, the first time for that entry,
 * subscribes to the player's state changes. On the server, leaving idle or any jump state clears
 * the mark, and so do Update (special or dash input, or a missing player) and Finish. IsFinish
 * reports the cleared mark. The use effects switch the player's MetamorphKeyPower on and off, with
 * a single staging flag shared by all entries.
 */
using System.Linq;
using static ChaseGame.GameConstants;
using UnityEngine;

public class ItemMetamorphKeyPower : ITemplateItemWithFinish
{
    private IGameMainDataStores gameMainDataStores;
    /// <summary>
    /// Both arrays are indexed by entry number, so an entry number must be from 0 to 5 or every
    /// method throws.
    /// </summary>
    private bool[] setuped;
    private bool[] activated;

    public ItemAttribute ItemAttributes { get; } = ItemAttribute.ControlFinish;

    public ItemType ItemType { get; } = ItemType.MagicalStick;
    public float Duration { get; } = 0.33f;

    /// <summary>
    /// Shared by all entries rather than kept per player, so a Finish at battle end affects every
    /// StopUseEffect that follows until PlayUseEffect sets it again.
    /// </summary>
    private bool isSpawnStagingEffect = true;

    public ItemMetamorphKeyPower(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        setuped = new bool[6];
        activated = new bool[6];
    }

    public void Activate(int entryNumber, float effectRate = 1f)
    {
        Debug.Log($"{GetType()} Activate en:{entryNumber}");

        var player = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);

        if (!setuped[entryNumber])
        {
            // The handler is added only once per entry and is never removed, and later Activate
            // calls reuse it through the activated flag.
            player.Player.StateBehaviour.OnChangeState += (_before, _after) => { changeState(entryNumber, _before, _after); };
            setuped[entryNumber] = true;
        }
        activated[entryNumber] = true;
    }

    public void PlayUseEffect(int entryNumber, float effectRate = 1f)
    {
        Debug.Log($"{GetType()} PlayUseEffect en:{entryNumber}");

        isSpawnStagingEffect = true;
        var player = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);
        player.Effect?.ItemMagicalStick();
        player.Player?.MetamorphKeyPower(true, isSpawnStagingEffect);
        if (entryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber)
        {
            UJKAudio.PlaySfx("SFX_BTL_ITEM1");
        }
    }

    public void Deactivate(int entryNumber)
    {
        if (entryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber)
        {
            UJKAudio.PlaySfx("SFX_BTL_STICK1");
        }
        Debug.Log($"{GetType()} Deactivate en:{entryNumber}");
    }
    
    public void StopUseEffect(int entryNumber)
    {
        Debug.Log($"{GetType()} StopUseEffect en:{entryNumber}");

        var player = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);
        // After the battle is over, the closing effect is skipped and the player is told not to
        // show the staging effect.
        if (isSpawnStagingEffect)
        {
            player.Effect?.ItemMagicalStick();
        }
        player.Player?.MetamorphKeyPower(false, isSpawnStagingEffect);
    }

    public void Update(int entryNumber)
    {
        // A player that cannot be found ends the item instead of leaving it active forever.
        var unit = gameMainDataStores?.BattlePlayerUnitRoot?.BattlePlayerUnits.FirstOrDefault(x => x != null && x.EntryNumber == entryNumber);
        if (unit == null || unit.Player == null)
        {
            activated[entryNumber] = false;
            return;
        }
        var input = unit.Player.StateBehaviour.Parameter.events.ChaseBattleInput;
        // Pressing special or tapping dash cancels the item on the next Update.
        if (input.IsSpecialButtonOn() || input.IsDashButtonPress())
        {
            activated[entryNumber] = false;
        }
    }

    public void Finish(int entryNumber,bool isBattleIsOver)
    {
        activated[entryNumber] = false;
        if (isBattleIsOver)
        {
            isSpawnStagingEffect = false;
        }
    }

    public bool IsFinish(int entryNumber)
    {
        return !activated[entryNumber];
    }

    private void changeState(int entryNumber, int before, int after)
    {
        // Only the server ends the item on a state change, so clients depend on Finish or Update
        // to clear their flag.
        if (!gameMainDataStores.IsServer) return;
		
        if (!activated[entryNumber]) return;

        // Idle and the three jump states keep the item active, and any other state, such as
        // running or sliding, ends it.
        if (after != PlayerCharaStateKey.STATE_HASH_IDLE &&
            after != PlayerCharaStateKey.STATE_HASH_JUMP &&
            after != PlayerCharaStateKey.STATE_HASH_BIGJUMP &&
            after != PlayerCharaStateKey.STATE_HASH_HIJUMP)
        {
            activated[entryNumber] = false;
        }
    }
}
