/*
 * Reports a settled match: the winner team, a draw flag and the settle type; it is disposable when
 * done.
 */
using System;

/// <summary>
/// 勝敗判定の結果報告用インターフェイス
/// </summary>
public interface IWinLoseTeamJudgement : IDisposable
{
    bool IsClientWinner{ get; }
    bool IsDraw { get; }
    global::ChaseGame.GameConstants.SETTLETYPE Settle { get; }
    BattleTeamDefs.EntryTeam WinTeam { get; }
}
