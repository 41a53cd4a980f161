/*
 * Keeps a chain count per team. ServerCountUp adds one to a team and restarts that team's
 * countdown, and OnServerFixedUpdate sets the count back to zero once the countdown runs out.
 * ClientApply sets both counts directly. Every change goes through applyCounts, which raises
 * OnChange with both counts and each team's extra chain time. That extra time is summed from
 * per-entry ability buff values, which the store receives only after the main data store raises
 * OnSetup, and which are cleared when a player enters or the phase moves to EntryDemoExit.
 */
using UnityEngine;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

/// <summary>
/// チェイン回数を公開するインターフェイス
/// </summary>
public class ChainScoreStore : IChainScoreStore
{
	/// <summary>
	/// Base length in seconds of a team's chain window; ability buffs add to it in ServerCountUp.
	/// </summary>
	private const float addTimeMax = 5f;

	/// <summary>
	/// Per-team countdown in seconds; zero means that team has no running chain window.
	/// </summary>
	private float[] addTimer;
	/// <summary>
	/// Extra chain seconds per entry number, set by ADD_CHAIN_TIME ability buffs; six slots, so
	/// entry numbers outside 0–5 add nothing when summed.
	/// </summary>
	private float[] effectAddTimes;
	private int[] counts;

	private IGameMainDataStores gameMainDataStore;

	public ChainScoreStore(IGameMainDataStores iGMDS)
	{
		// Team arrays are sized by the number of EntryTeam values, while the per-entry buff array
		// has a fixed six slots.
		var teamMax = System.Enum.GetValues(typeof(BattleTeamDefs.EntryTeam)).Length;
		addTimer = new float[teamMax];
		counts = new int[teamMax];
		effectAddTimes = new float[6];
		for (int i = 0; i < effectAddTimes.Length; i++)
		{
			effectAddTimes[i] = 0;
		}
		gameMainDataStore = iGMDS;

		// Subscriptions to the buff, matching and phase stores wait until OnSetup, because those
		// stores are only read from the main store at that point.
		gameMainDataStore.OnSetup += onSetUpGameMainDataStore;
		gameMainDataStore.OnDispose += onDisposeGameMainDataStore;
	}

	private void onSetUpGameMainDataStore()
	{
		// 能力の取得
		IBattleBuffDataStore buffEffectStore = gameMainDataStore.BattleBuffEffectStore;
		buffEffectStore.OnChangeOtherBuff += OnChangeBuffEffect;

		// 個別プレイ状態のイベント発行
		IMatchingDataStore matchingStore = gameMainDataStore.MatchingStore;
		matchingStore.OnEntryPlayer += onEntryPlayer;

		IGameMainPhaseStore phaseStore = gameMainDataStore.PhaseStore;
		phaseStore.OnChange += onChangePhase;
	}

	private void onDisposeGameMainDataStore()
	{
		IBattleBuffDataStore buffEffectStore = gameMainDataStore.BattleBuffEffectStore;
		buffEffectStore.OnChangeOtherBuff -= OnChangeBuffEffect;

		IMatchingDataStore matchingStore = gameMainDataStore.MatchingStore;
		matchingStore.OnEntryPlayer -= onEntryPlayer;
		IGameMainPhaseStore phaseStore = gameMainDataStore.PhaseStore;
		phaseStore.OnChange -= onChangePhase;

		gameMainDataStore.OnSetup -= onSetUpGameMainDataStore;
		gameMainDataStore.OnDispose -= onDisposeGameMainDataStore;
	}

	/// <summary>
	/// Only drops counts and listeners; event unsubscription happens in onDisposeGameMainDataStore
	/// when the main store raises OnDispose.
	/// </summary>
	public void Dispose()
	{
		counts = null;
		OnChange = null;
	}

	public void OnServerFixedUpdate()
	{
		var isChanged = false;
		// add is a copy of counts, so the reset below leaves counts untouched until applyCounts
		// compares them and raises OnChange for any team whose count changed.
		var add = (int[])counts.Clone();

		for(int i = 0; i < addTimer.Length; i++) {
			if(0 < addTimer[i])
				{
				
				// Example: a timer of 5.0 set by ServerCountUp lasts 5.0 / fixedDeltaTime ticks
				// before it goes negative and zeroes that team's count.
				addTimer[i] -= Time.fixedDeltaTime;

					if(addTimer[i] < 0){
						add[i]		= 0;
						addTimer[i] = 0;
						Debug.Log( $"{GetType()} reset:{i} {counts[i]} {add[i]}");
						isChanged	= true;
				}
			}
		}

		if(isChanged) {
			// Passing the copy lets applyCounts see the zeroed team as a change and announce it
			// through OnChange.
			applyCounts(add[0], add[1]);
				}
		}

	/// <summary>
	/// サーバのカウントを増やす 
	/// 返すのは増やす前のカウント
	/// </summary>
	/// <param name="team"></param>
	/// <returns></returns>
	public int ServerCountUp(BattleTeamDefs.EntryTeam team)
	{
		// Each count-up restarts the window at 5 seconds plus the team's buff total, e.g. 5 + 2.5
		// = 7.5.
		addTimer[(int)team] = addTimeMax + GetAddChainableTime(team);
		var a		= counts[0] + (BattleTeamDefs.EntryTeam.TeamA == team ? 1 : 0);
		var b		= counts[1] + (BattleTeamDefs.EntryTeam.TeamB == team ? 1 : 0);

		applyCounts(a, b);
		// applyCounts has already stored the new value, so subtracting one gives the count before
		// this call: a team at 2 becomes 3 and 2 is returned. The result is never below zero.
		var count	= counts[(int)team] -1;
		return 0 < count ? count : 0;
	}

	public void ServerGetCount(out int countA, out int countB)
	{
		countA = counts[0];
		countB = counts[1];
	}

	public void ClientApply(int countA, int countB)
	{
		applyCounts(countA, countB);
	}

	private void applyCounts(int countA, int countB)
	{
		var changed = false;

		// Each team is compared on its own, so OnChange fires once even when both counts differ,
		// and not at all when neither does.
		if (counts[0] != countA)
	{
			counts[0]	= countA;
			changed		= true;
		}
		if (counts[1] != countB)
		{
			counts[1] = countB;
			changed = true;
		}


		if (changed)
		{
			Debug.Log($"{GetType()} Chain Changed {countA} {countB}");
			// Listeners receive countA, countB, then the buff-added chain seconds for TeamA and
			// for TeamB.
			OnChange?.Invoke(countA, countB,
				GetAddChainableTime(BattleTeamDefs.EntryTeam.TeamA),
				GetAddChainableTime(BattleTeamDefs.EntryTeam.TeamB));
	}
	}

	/// <summary>
	/// 指定チームのチェイン継続時間残量を返す
	/// </summary>
	/// <param name="team">確認するチーム</param>
	/// <returns></returns>
	public float GetTimeLeft(BattleTeamDefs.EntryTeam team)
	{
		if ( addTimer != null) {
			return addTimer[(int)team];
		}
		return 0;
	}
	

	public System.Action<int, int, float, float> OnChange { get; set; }

	/// <summary>
	/// チェイン継続時間を加算する効果を合算
	/// </summary>
	/// <param name="team"></param>
	/// <returns></returns>
	private float GetAddChainableTime(BattleTeamDefs.EntryTeam team)
	{
		var time = 0f;
		// Example: two TeamA units with entry numbers 1 and 3, holding 2.0 and 1.5, give 3.5 for
		// TeamA.
		foreach (var unit in gameMainDataStore.BattlePlayerUnitRoot.BattlePlayerUnits)
		{
			if (unit.TeamMember.Team == team)
			{
				if (effectAddTimes.Length > unit.EntryNumber && 0 <= unit.EntryNumber)
				{
					time += effectAddTimes[unit.EntryNumber];
				}
			}
		}
		return time;
	}

	/// <summary>
	/// バフ（能力の効果）が変化したときに呼ばれます
	/// private関数なので色々アレな書きかたしてます
	/// こういうアーキテクチャは他の用途にも使い回すので初期化漏れとかないようにしましょう
	/// </summary>
	/// <param name="source"></param>
	/// <param name="type"></param>
	/// <param name="val"></param>
	private void OnChangeBuffEffect(ChaseGame.BattleBuffConstants.BuffSource source, ChaseGame.BattleBuffConstants.EffectOtherType type, int targetEntryNumber, float val)
	{
		// Only ADD_CHAIN_TIME effects are handled. From an ability source, val overwrites the
		// target entry's value rather than adding to it; any other source is logged as an error
		// and leaves the value unchanged.
		if ((int)type == (int)ChaseGame.BattleBuffConstants.EffectOtherType.ADD_CHAIN_TIME)
		{
			if (source != ChaseGame.BattleBuffConstants.BuffSource.ABILITY)
			{
				Debug.LogError(string.Format("{0}により{1}効果を適用しようとしましたが出来ませんでした。", source, type));
			}
			else
			{
				if ((int)type == (int)ChaseGame.BattleBuffConstants.EffectOtherType.ADD_CHAIN_TIME)
				{
					this.effectAddTimes[targetEntryNumber] = val;
				}
			}
		}
	}

	/// <summary>
	/// プレイヤー毎に開始した合図
	/// </summary>
	/// <param name="enterPlayersEntryNumber"></param>
	private void onEntryPlayer(int enterPlayersEntryNumber)
	{
		// A newly entering player starts with no extra chain time.
		this.resetParam(enterPlayersEntryNumber);
	}

	/// <summary>
	/// フェイズ変化していたら
	/// </summary>
	/// <param name="fromPhase"></param>
	/// <param name="toPhase"></param>
	private void onChangePhase(GameMainPhaseDefine.Phase fromPhase, GameMainPhaseDefine.Phase toPhase)
	{
		// Leaving the entry demo clears the buff time of all six entry slots.
		if(toPhase == GameMainPhaseDefine.Phase.EntryDemoExit)
			{
			for (int i = 0; i < this.effectAddTimes.Length; i++)
			{
				this.resetParam(i);
			}
		}
	}

	/// <summary>
	/// 指定したエントリ番号の効果をリセットする
	/// </summary>
	/// <param name="entryNumber"></param>
	private void  resetParam(int entryNumber)
	{
		// Entry numbers outside 0–5 are ignored.
		if (0 > entryNumber || this.effectAddTimes.Length <= entryNumber)
		{
			return;
		}
		this.effectAddTimes[entryNumber] = 0;
	}
}
