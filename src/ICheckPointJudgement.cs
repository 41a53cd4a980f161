/*
 * Judges a check point capture, and whether all check points are collected, handing okCallback in
 * for the caller's follow-up step.
 */
using ChaseGame;
using System;

public interface ICheckPointJudgement : IDisposable
{
	/// <summary>
	/// チェックポイントに判定を行う
	/// </summary>
	void Check(int checkPointId, int entryNumber, GameConstants.Role role, BattleTeamDefs.EntryTeam team, Action okCallback);
	/// <summary>
	/// チェックポイントの獲得枚数が全て揃ったかをチェックする
	/// </summary>
	void CheckFull(Action okCallback);
}
