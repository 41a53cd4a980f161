

/// <summary>
/// Judges the land mine. The No variant answers false to every check. The server variant treats
/// every attack as a hit, arms the mine when the action button is pressed, and hits only players
/// who are not on the given team.
/// </summary>
public class NoWaterMelonLandMineJudgement : IWaterMelonLandMineJudgement
{
    public bool CheckAttackHit()
    {
        return false;
    }

    public bool CheckBooting(IChaseBattleInput input)
    {
        return false;
    }

    public bool CheckPlayerHit(int entryNumber, BattleTeamDefs.EntryTeam team)
    {
        return false;
    }
}

public class ServerWaterMelonLandMineJudgement : IWaterMelonLandMineJudgement
{
    private IBattlePlayerUnitRoot battlePlayerUnitRoot;
    private IBattleTeamStore battleTeamStore;
    public ServerWaterMelonLandMineJudgement(IGameMainDataStores stores)
    {
        this.battleTeamStore = stores.BattleTeamStore;
        this.battlePlayerUnitRoot = stores.BattlePlayerUnitRoot;
    }

    public bool CheckAttackHit()
    {
        return true;
    }

    public bool CheckBooting(IChaseBattleInput input)
    {
        // Arming follows only the action button state of the given input.
        if (input.IsActionButtonOn())
        {
            return true;
        }
        return false; 

    }

    public bool CheckPlayerHit(int entryNumber, BattleTeamDefs.EntryTeam team)
    {
        // A member of the passed team is never hit.
        return battleTeamStore.Member(entryNumber).Team != team;
    }
}
