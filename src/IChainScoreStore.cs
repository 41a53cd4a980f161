using System;

/// <summary>
/// Chain counts for teams A and B, held on the server and synced to clients.
/// </summary>
public interface IChainScoreStore : IDisposable
{
	/// <summary>
	/// Server tick, which also counts down the chain timers.
	/// </summary>
	void OnServerFixedUpdate();
	/// <summary> チーム毎のチェインをカウントアップして、チェインが切れるまでの時間をリセットする。  </summary>
	int ServerCountUp(BattleTeamDefs.EntryTeam team);
	/// <summary>
	/// Both team counts, given back as out parameters.
	/// </summary>
	void ServerGetCount(out int countA, out int countB);
	/// <summary>
	/// Client takes the synced counts.
	/// </summary>
	void ClientApply(int countA, int countB);
	/// <summary> チームのチェインが切れるまでの残り時間 </summary>
	float GetTimeLeft(BattleTeamDefs.EntryTeam team);
	/// <summary> 引数:countA, countB, times, colorChangeTime </summary>
	Action<int, int, float, float> OnChange { get; set; }
}
