using System;

/// <summary>
/// Gameシーンのフェーズを扱うクラスのインターフェース
/// </summary>
public interface IGameMainPhaseStore
{
	/// <summary>
	/// [同期プロパティ]フェーズ
	/// </summary>
	GameMainPhaseDefine.Phase Phase { get; }
	/// <summary>
	/// Sent together with Phase to tell apart separate entries into the same phase.
	/// </summary>
	int PhaseHash { get; }
	/// <summary>
	/// Server only; sets the starting phase.
	/// </summary>
	void ServerSetup();
	void OnStateEnter(GameMainPhaseDefine.Phase phase, int hash);
	/// <summary>
	/// The client mirrors the phase and hash sent by the server.
	/// </summary>
	void ClientApply(GameMainPhaseDefine.Phase phase, int hash);
	/// <summary>
	/// フェーズが変更された時に通知
	/// </summary>
    Action<GameMainPhaseDefine.Phase, GameMainPhaseDefine.Phase> OnChange { get; set; }
    /// <summary>
    /// バトル終了準備
    /// </summary>
    Action OnReadyBattleIsOver { get; set; }
    /// <summary>
    /// オーバータイム準備
    /// </summary>
    Action OnReadyOverTime { get; set; }
    /// <summary>
    /// サドンデス準備
    /// </summary>
    Action OnReadySuddenDeath { get; set; }
}
