/*
 * Server-side end-of-battle decisions, driven by the battle timer and the escape point. When the
 * timer reaches zero, Sakasama mode always ends the battle, event mode asks once for sudden death,
 * and otherwise overtime is asked for once if the Getter team's master keys are full, else the
 * battle ends. Each request fires a PhaseStore callback. The flags for being in overtime, in
 * sudden death or fully over change only through IntoOverTime, IntoSuddenDeath and BattleIsOvered.
 */
using static ChaseGame.GameConstants;
using System;
using TestModeSkeleton;

public class ServerPhaseJudgement : IGameMainPhaseJudge, IDisposable
{
	/// <summary>
	/// 使用するGameMainのDataStore
	/// </summary>
	IGameMainDataStores gameMainDataStores;

	/// <summary>
	/// ゲーム終了通知
	/// </summary>
	bool battleIsOver;
	
	/// <summary>
	/// 全ての処理すべき事が終わったかどうか
	/// </summary>
	bool battleIsOvered;
	
	/// <summary>
	/// 何かを待ってオーバータイム方式にする時
	/// </summary>
	bool battleIsOverTime;
	
	/// <summary>
	/// オーバータイム中
	/// </summary>
	bool battleInOverTime;

	/// <summary>
	/// 何かを待ってサドンデス方式にする時
	/// </summary>
	bool battleIsSuddenDeath;

	/// <summary>
	/// サドンデス中
	/// </summary>
	bool battleInSuddenDeath;

	/// <summary>
	/// BattleIsOve終了したか
	/// </summary>
	public bool IsOverBattle {get {return battleIsOvered;}}

	public bool IsOverTime { get { return battleInOverTime; } }

	public bool IsSuddenDeath { get { return battleInSuddenDeath; } }

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="iGMDS">I gmds.</param>
	public ServerPhaseJudgement(IGameMainDataStores iGMDS)
	{
		gameMainDataStores = iGMDS;
		// タイマー変更通知
		var store = gameMainDataStores.BattleTimerStore;
		store.OnServerChangeTimeLeft += onServerChangeTimeLeft;
        var escapeButtonStore = gameMainDataStores.EscapeButtonStore;
        escapeButtonStore.OnServerEscapeEnter += onServerEscapeEnter;

        battleIsOver = false;
		battleIsOvered = false;
		battleIsOverTime = false;
		battleInOverTime = false;
		battleIsSuddenDeath = false;
		battleInSuddenDeath = false;
	}
	
	public void Dispose()
	{
		// The null check makes a second Dispose do nothing.
		if (null != gameMainDataStores)
		{
			var store = gameMainDataStores.BattleTimerStore;
			store.OnServerChangeTimeLeft -= onServerChangeTimeLeft;

	        var escapeButtonStore = gameMainDataStores.EscapeButtonStore;
	        escapeButtonStore.OnServerEscapeEnter -= onServerEscapeEnter;

			gameMainDataStores = null;
		}
	}

	/// <summary>
	/// 終了処理まで全て終わったことを知る
	/// </summary>
	public void BattleIsOvered()
	{
		battleIsOvered = true;
	}

	/// <summary>
	/// オーバータイムに入ったことを知らせる
	/// </summary>
	public void IntoOverTime()
	{
		battleInOverTime = true;
	}

	/// <summary>
	/// サドンデスに入ったことを知らせる
	/// </summary>
	public void IntoSuddenDeath()
	{
		battleInSuddenDeath = true;
	}
	
	/// <summary>
	/// タイマーの残りが変更になった
	/// サーバで変更になった時だけ通知される
	/// </summary>
	void onServerChangeTimeLeft( int tl)
	{
		// Only the exact value 0 counts as time up; every other value is ignored.
		bool isOver = tl == 0;
		if (isOver)
		{
			// ゴールまで行ったキーマン確認
			var team = BattleTeamDefs.EntryTeam.TeamA;
			if ( gameMainDataStores.BattleTeamStore.ServerGetRole (team) != Role.Getter )
			{
				team = ChaseGame.TeamSupport.GetRivalTeam (team);
			}
			
			// Overtime is asked for only once and only with full keys; without full keys, or on a
			// later time-up, the battle ends.
			bool hasKeyman = gameMainDataStores.MasterKeyStore.IsFull(team);
			if (gameMainDataStores.SakasamaDataStore.IsSakasamaMode)
			{
				SetBattleIsOver(isOver);
			}
			else if(CabinetManager.IsEventMode)
			{			
				//　イベントモードは１回だけ
				//　イベントモードはキーマンが届かなくても
				if (!this.battleIsSuddenDeath && !this.battleInSuddenDeath)
				{
					// Once sudden death has been asked for or entered, a later time-up in event
					// mode does nothing at all, not even end the battle.
					setSuddenDeath();
				}
			}
			else if (!battleIsOverTime && !battleInOverTime && hasKeyman)
			{
				// オーバータイム方式へ移行
				setOverTime();
			}
			else
			{
				// 通常のゲーム終了処理
				SetBattleIsOver(isOver);
			}
		}
	}
	
	/// <summary>
	/// 脱出ポイントに入った
	/// </summary>
	void onServerEscapeEnter()
	{
		// Reaching the escape point ends the battle at once, skipping overtime and sudden death.
		SetBattleIsOver(true);
	}
	
	
	/// <summary>
	/// バトル終了
	/// </summary>
	/// <param name="isOver">If set to <c>true</c> is over.</param>
	public void SetBattleIsOver(bool isOver)
	{
		// Only the first true request fires the callback, and none after BattleIsOvered; false
		// requests are ignored.
		if (!battleIsOvered && !battleIsOver && isOver)
		{
			battleIsOver |= isOver;
			gameMainDataStores.PhaseStore.OnReadyBattleIsOver?.Invoke();
		}

	}
	
	void setOverTime()
	{
		// Marking overtime as asked for makes the next time-up end the battle instead of asking
		// again.
		battleIsOverTime = true;
		
		var callback = gameMainDataStores.PhaseStore.OnReadyOverTime;
		if (callback != null)
		{
			CallbackUtil.InvokeSafety(callback);
		}
	}

	void setSuddenDeath()
	{
		battleIsSuddenDeath = true;

		var callback = gameMainDataStores.PhaseStore.OnReadySuddenDeath;
		if (callback != null)
		{
			CallbackUtil.InvokeSafety(callback);
		}
	}
}
