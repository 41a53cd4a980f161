/*
 * Gives each team its opponent as an extension method: TeamA maps to TeamB and TeamB to TeamA. Any
 * other value throws ArgumentOutOfRangeException.
 */
using System;
namespace ChaseGame
{
    public static class TeamSupport
    {
        public static BattleTeamDefs.EntryTeam GetRivalTeam(this BattleTeamDefs.EntryTeam team)
        {
            switch (team)
            {
                case BattleTeamDefs.EntryTeam.TeamA:
                    return BattleTeamDefs.EntryTeam.TeamB;

                case BattleTeamDefs.EntryTeam.TeamB:
                    return BattleTeamDefs.EntryTeam.TeamA;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
