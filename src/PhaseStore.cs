using UnityEngine;
using ChaseGame;

/// <summary>
/// ゲームメインの仕様定義
/// </summary>
public class GameMainPhaseDefine {

    /// <summary>
    /// ゲームフェーズ
    /// </summary>
	public enum Phase {
		/// <summary>
		/// Order matters: mission code compares phases with &gt;=, so reordering or inserting
		/// values changes what counts as in play.
		/// </summary>
		none,                   // なし（GameMainセットアップ前）
		MatchMaking,            // [s] マッチメイキング待機 
		MatchTeamMaking,        // [s] チームマッチング
		BattleLoading,          // [s] 対戦準備
		EntryDemoEnter,         // [c] 入場デモ開始（ローカルイン）
		EntryDemoKeep,          // [c] 入場デモ維持
		EntryDemoExit,          // [c] 入場デモ退場（ローカルアウト）
		Normal,                 // [c] ゲーム開始（通常）
		RoleChangeEnter,        // [c] 役交代開始
		RoleChanging,           // [c] 役交代中
        RoleChangeExit,         // [c] 役交代終了
		OverTime,               // [c] オーバータイム
		OverTimeFinish,         // [c] オーバータイム終了
		SuddenDeath,            // [c] サドンデス
		BattleIsOver,           // [s|c] 勝負ありモード
		BattleResult,           // [s] 対戦結果確定
		end,					// 終了シーケンス
	}
};

/// <summary>
/// ゲームフェーズ情報を格納します。
/// </summary>
public class GameMainPhaseStore : IGameMainPhaseStore {

    // ゲームメインフェーズ
    private GameMainPhaseDefine.Phase phase;
    /// <summary>
    /// Stored together with the phase and changed only when the phase changes.
    /// </summary>
    private int hash;
    private bool isServer;

    /// <summary>
    /// ゲームメインフェーズ
    /// </summary>
	public GameMainPhaseDefine.Phase Phase {
		get { return phase; }
		private set { this.phase = value; }
	}

    /// <summary>
    /// ゲームメインフェーズハッシュ
    /// </summary>
	public int PhaseHash { get { return this.hash; } }

    /// <summary>
    /// サーバーとして設定する
    /// </summary>
    public void ServerSetup() {
        // Must be called before OnStateEnter for the server to apply its own state changes.
        isServer = true;
    }

    /// <summary>
    /// ステートに入る
    /// </summary>
	public void OnStateEnter(GameMainPhaseDefine.Phase p, int h) {
        Debug.Log(string.Format("{0} {1} {2} {3}", GetType(), isServer, p, h));
        // Clients ignore local state entry and take the phase only through ClientApply.
        if (isServer) {
            apply(p, h);
        }
    }

    /// <summary>
    /// クライアント用の適用処理
    /// </summary>
    public void ClientApply(GameMainPhaseDefine.Phase p, int h) {
        apply(p, h);
    }

    /// <summary>
    /// 変化する
    /// </summary>
    private void apply(GameMainPhaseDefine.Phase p, int h) {
        // Repeated application of the same phase is ignored, so the hash is not updated and
        // OnChange is not raised.
        if (this.phase != p) {
            Debug.Log(string.Format("{0} isServer:{1} {2}->{3} {4:X}->{5:X}", GetType(), isServer, this.phase, p, this.hash, h));
            var ope = this.phase;
            this.phase = p;
            this.hash = h;
            // Handlers receive the previous and the new phase, with the store already holding the
            // new values.
            OnChange?.Invoke(ope, p);
        }
    }

    /// <summary>
    /// 変化ハンドラ
    /// </summary>
    public System.Action<GameMainPhaseDefine.Phase, GameMainPhaseDefine.Phase> OnChange { get; set; }

    /// <summary>
    /// 勝負あり準備ステートに入る前のハンドラ
    /// </summary>
    public System.Action OnReadyBattleIsOver { get; set; }

    /// <summary>
    /// オーバータイム準備ステートに入る前のハンドラ
    /// </summary>
    public System.Action OnReadyOverTime { get; set; }

    /// <summary>
    /// サドンデス準備ステートに入る前のハンドラ
    /// </summary>
    public System.Action OnReadySuddenDeath { get; set; }
}
