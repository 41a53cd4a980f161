/*
 * Battle countdown: BattleStart and the timer setters choose a mode, the server fixed update steps
 * TimeLeft, and the snapshot int is passed to ClientApply; two actions report each side's changes.
 */
using System;
using ChaseGame;

public interface IBattleTimerStore : IDisposable
{
	int TimeLeft { get; }

	void BattleStart();
	void SetOverTimeTimer();
	void SetSuddenDeathTimer();
	void SetSakasamaTimer(int time);
	void OnServerFixedUpdate();
	int ServerCollectWorldSnapshot();
	void ClientApply(int tl);
	Action<int> OnServerChangeTimeLeft { get; set; }
	Action<int> OnClientChangeTimeLeft { get; set; }

	// Debug
	void ServerDebugInfinit(bool enabled);
	void ServerDebugSetTimeLeft(int timeLeft);
}
