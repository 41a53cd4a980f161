
/// <summary>
/// Decides whether an acting player hits another player. The No variant always answers no and holds
/// nothing. The server variant fetches both units by entry number from the shared player unit root
/// and answers yes only when their team-member roles differ, so a same-role target, the actor
/// included, is never hit.
/// </summary>
public class NoAilesMauditasJugdement : IAilesMauditasJugdement
{
    public bool CheckHit(int actEntryNumber, int entryNumber)
    {
        return false;
    } 

    public void Dispose()
    { 
    }
}

public class ServerAilesMauditasJugdement : IAilesMauditasJugdement
{
    private IGameMainDataStores gameMainDataStores;

    public ServerAilesMauditasJugdement(IGameMainDataStores iGMDS)
    {
        this.gameMainDataStores = iGMDS;
    }
    public bool CheckHit(int actEntryNumber, int entryNumber)
    {
        IBattlePlayerUnitRoot playerUnitRoot = this.gameMainDataStores.BattlePlayerUnitRoot;
        IBattlePlayerUnit iActBpu = playerUnitRoot.BattlePlayerUnit(actEntryNumber);
        IBattlePlayerUnit iBpu = playerUnitRoot.BattlePlayerUnit(entryNumber);

        return !(iActBpu.TeamMember.Role == iBpu.TeamMember.Role);
    }

    public void Dispose()
    {
        this.gameMainDataStores = null;
    }
}
