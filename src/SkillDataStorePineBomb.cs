/// <summary>
/// Server-side launcher for the pine bomb skill. For the acting player, it asks the shared pine
/// bomb data store to activate bombs on each targeted player's rigidbody at the skill's level.
/// IsFriendlyFireMode selects the targets: opposing team members normally, and same-team members
/// (the actor included) otherwise. Calls made on a client do nothing.
/// </summary>
public class SkillDataStorePineBomb
{
    private IGameMainDataStores gameMainDataStores;
    public bool IsFriendlyFireMode { get; set; }

    public SkillDataStorePineBomb(IGameMainDataStores iGMDS)
    {
        this.gameMainDataStores = iGMDS;
        this.gameMainDataStores.SyncStageObjects.PineBombDataStore.Init(iGMDS);
    }

    public void Activate(int actEntryNumber, IPlayerSkill playerSkill, bool isServer)
    {
        if (isServer == false)
        {
            return;
        }

        // The mode is read at activation time, so toggling it affects only later activations.
        if (this.IsFriendlyFireMode)
        {
            this.activateFriendlyFireBomb(actEntryNumber, playerSkill, isServer);
        }
        else
        {
            this.activateBomb(actEntryNumber, playerSkill, isServer);
        }
    }

    private void activateBomb(int actEntryNumber, IPlayerSkill playerSkill, bool isServer)
    {
        if (isServer)
        {
            var actPlayer = this.gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[actEntryNumber];
            foreach (var target in this.gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits)
            {
                if (target.TeamMember.Team != actPlayer.TeamMember.Team)
                {
                    // Called once for each unit on another team, each time with the actor's entry
                    // number and skill level.
                    this.gameMainDataStores.SyncStageObjects.PineBombDataStore.ActivateBombs(playerSkill.SkillLevel, actPlayer.EntryNumber, target.Rigidbody);
                }
            }
        }
    }

    private void activateFriendlyFireBomb(int actEntryNumber, IPlayerSkill playerSkill, bool isServer)
    {
        if (isServer)
        {
            var actPlayer = this.gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[actEntryNumber];
            foreach (var target in this.gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits)
            {
                if (target.TeamMember.Team == actPlayer.TeamMember.Team)
                {
                    this.gameMainDataStores.SyncStageObjects.PineBombDataStore.ActivateBombs(playerSkill.SkillLevel, actPlayer.EntryNumber, target.Rigidbody);
                }
            }
        }
    }
}
