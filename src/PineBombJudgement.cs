/*
 * Judges whether a bomb hits a player. The No variant always misses, and the server variant counts
 * a hit only on members whose team differs from the given team.
 */
using System;

public class NoPineBombJudgement : IPineBombJudgement
{
    public void Dispose()
    {
    }

    public bool CheckHitBomb(int entryNumber, BattleTeamDefs.EntryTeam team)
    {
        return false;
    }
}

public class ServerPineBombJudgement : IPineBombJudgement
{
    private IBattleTeamStore battleTeamStore;
    public ServerPineBombJudgement(IGameMainDataStores stores)
    {
        battleTeamStore = stores.BattleTeamStore;
    }

    public void Dispose()
    {
        battleTeamStore = null;
    }

    public bool CheckHitBomb(int entryNumber, BattleTeamDefs.EntryTeam team)
    {
        // A member of the passed team is never hit.
        return (battleTeamStore.Member(entryNumber).Team != team); 
    }
}
