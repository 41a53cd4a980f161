/*
 * Matching state: player data stores plus MatchMakeFix, whose match id, stage id, human count and
 * two roles are passed to OnMatchMakeFix.
 */
using ChaseGame;
using System;
public interface IMatchingDataStore : IDisposable
{
    IMatchingPlayerDataStore[] Players { get; }
    void MatchMakeFix(int matchId, string stageId, int humanCount, GameConstants.Role aRole, GameConstants.Role bRole);
    Action<int, string, int,GameConstants.Role,GameConstants.Role> OnMatchMakeFix { get; set; }
    Action<int> OnEntryPlayer { get; set; } // 大部屋に入った
}
