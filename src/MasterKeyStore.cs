/*
 * Keeps a 0–1000 master key gauge per team, along with the total each entry number has added to
 * it. ServerCharge adds to the gauge only while the phase is Normal, OverTime or SuddenDeath. Its
 * rate depends on how far the gauge sits from a pace set by the battle time left.
 * ClientSetMasterKeyPower and ClientSetTotalCharge write values directly. The nested MasterKeys
 * raises OnChange on any gauge change and OnFull when a gauge becomes 1000; this store forwards
 * these as OnChangePower and OnTeamIsFull.
 */
using UnityEngine;

/// <summary>
/// マスターキー表示用データストア
/// </summary>
public class MasterKeyStore : IMasterKeyStore
{
	#region フィールド
	private IBattleTeamStore battleTeamStore;
	private IBattleTimerStore battleTimerStore;
	private IGameMainPhaseStore gameMainPhaseStore;

	private MasterKeys masterKeys;
	/// <summary>
	/// Charge added by each entry number, indexed by entry number and sized to the team store's
	/// member count.
	/// </summary>
	private int[] serverTotalCharges;
	private int[] ruleCharges;

	/// <summary>
	/// Set by OnChangePhase; while it is false, ServerCharge returns without charging.
	/// </summary>
	private bool isRecording;
	#endregion

	public MasterKeyStore(IGameMainDataStores iGMDS)
	{
		isRecording = false;

		battleTeamStore = iGMDS.BattleTeamStore;
		battleTimerStore = iGMDS.BattleTimerStore;
		gameMainPhaseStore = iGMDS.PhaseStore;

		masterKeys = new MasterKeys();
		masterKeys.OnChange += () => { OnChangePower?.Invoke(this); };
		masterKeys.OnFull += (team) => { OnTeamIsFull?.Invoke(team); };

		// Feeds each server time-left update into the charge rate calculation.
		battleTimerStore.OnServerChangeTimeLeft += masterKeys.TimeLeft;

		gameMainPhaseStore.OnChange += OnChangePhase;

		serverTotalCharges = new int[battleTeamStore.Members.Length];

		ruleCharges = new int[System.Enum.GetValues(typeof(BattleTeamDefs.EntryTeam)).Length];
	}

	public void Dispose()
	{
		if (this.battleTeamStore != null)
		{
			this.battleTeamStore = null;
		}

		if (this.battleTimerStore != null)
		{
			this.battleTimerStore.OnServerChangeTimeLeft -= masterKeys.TimeLeft;
			this.battleTimerStore = null;
		}

		if (this.gameMainPhaseStore != null)
		{
			this.gameMainPhaseStore.OnChange -= OnChangePhase;
			this.gameMainPhaseStore = null;
		}

		if (masterKeys != null)
		{
			masterKeys.OnChange = null;
			masterKeys.OnFull = null;
			masterKeys = null;
		}
	}

	/// <summary>
	/// ゲージ状況
	/// </summary>
	/// <param name="team"></param>
	/// <returns></returns>
	public int MasterKeyPower(BattleTeamDefs.EntryTeam team)
	{
		return masterKeys.Power[(int)team];
	}

	public bool IsFull(BattleTeamDefs.EntryTeam team)
	{ 
		// The int gauge is compared as a float, so this is true only at 1000.
		return Mathf.Approximately(masterKeys.Power[(int)team], 1000f);
	}

	/// <summary>
	/// サーバーガゲージ値を返す
	/// </summary>
	/// <param name="team"></param>
	/// <returns></returns>
	public int ServerGetMasterKeyPower(BattleTeamDefs.EntryTeam team)
	{
		return MasterKeyPower(team);
	}

	/// <summary>
	/// サーバーサイド専用総チャージ値取得
	/// </summary>
	/// <param name="entryNumber"></param>
	/// <returns></returns>
	public int ServerTotalCharge(int entryNumber)
	{
		return serverTotalCharges[entryNumber];
	}

	/// <summary>
	/// クライアントサイド用総チャージ値格納
	/// </summary>
	/// <param name="entryNumber"></param>
	/// <param name="charge"></param>
	public void ClientSetTotalCharge(int entryNumber, int charge)
	{
		serverTotalCharges[entryNumber] = charge;
	}

	public void ClientSetMasterKeyPower(BattleTeamDefs.EntryTeam team, int applyScore)
	{
		masterKeys.ApplyScore(team, applyScore);
	}

	public void ServerCharge(BattleTeamDefs.EntryTeam team, int entryNumber, float mag)
	{
		if (!isRecording)
			return;

		var charge = masterKeys.Charge(team, mag);
		// Adds the amount actually charged after capping, not the requested amount.
		serverTotalCharges[entryNumber] += charge;
	}

	public void DirectChargePower(BattleTeamDefs.EntryTeam team, int value)
	{
		masterKeys.ForceValue(team, value);
	}

	public void DirectAdjustChargeMax(BattleTeamDefs.EntryTeam team, float rate)
	{
		masterKeys.ForceAdjustMax(team, rate);
	}

	public void DirectAdjustChargeMin(BattleTeamDefs.EntryTeam team, float rate)
	{
		masterKeys.ForceAdjustMin(team, rate);
	}

	/// <summary>
	/// ゲージをリセット
	/// </summary>
	public void Reset()
	{
		masterKeys.Reset();
	}

	public System.Action<IMasterKeyStore> OnChangePower { get; set; }

	public System.Action<BattleTeamDefs.EntryTeam> OnTeamIsFull { get; set; }

	/// <summary>
	/// Charging is recorded only in the three play phases; any other phase stops it.
	/// </summary>
	public void OnChangePhase(GameMainPhaseDefine.Phase fromPhase, GameMainPhaseDefine.Phase toPhase)
	{
		switch (toPhase)
		{
			case GameMainPhaseDefine.Phase.Normal:
			case GameMainPhaseDefine.Phase.OverTime:
			case GameMainPhaseDefine.Phase.SuddenDeath:
				isRecording = true;
				break;
			default:
				isRecording = false;
				break;
		}
	}

	/// <summary>
	/// ゲージを直接入力する ★デバッグ
	/// </summary>
	/// <param name="sA"></param>
	/// <param name="sB"></param>
	public void ServerDebugScore(int sA, int sB)
	{
		ClientSetMasterKeyPower(BattleTeamDefs.EntryTeam.TeamA, sA);
		ClientSetMasterKeyPower(BattleTeamDefs.EntryTeam.TeamB, sB);
	}

	/// <summary>
	/// 集めるKey増減する ★デバッグ
	/// </summary>
	/// <param name="add"></param>
	public float ServerDebugChargeConvertRate(float add)
	{
		masterKeys.ConvertRate += add;
		return masterKeys.ConvertRate;
	}

	private class MasterKeys
	{
		/// <summary>
		/// Gauge values for two team indices. Writing through the indexer raises onChangePower for
		/// any changed value. It raises onChargePowerFull only when the value becomes 1000 from
		/// something else, so writing 1000 again announces nothing.
		/// </summary>
		public class TeamPower
        {
			private System.Action onChangePower;
			private System.Action<int> onChargePowerFull;

			private int[] _powers = new int[2];

			public TeamPower(System.Action onChange, System.Action<int> onFull)
            {
                onChangePower = onChange;
                onChargePowerFull = onFull;
            }

			public int this[int index]
            {
                get {
                    return _powers[index];
                }
                set {
                    if(_powers[index] != value)
                    {
                        bool isOldMax = _powers[index] == 1000;
                        _powers[index] = value;
                        onChangePower?.Invoke();
                        if(_powers[index] == 1000 && !isOldMax)
                        {
                            onChargePowerFull?.Invoke(index);
						}
                    }
                }
            }

			/// <summary>
			/// Writes the value without raising either callback.
			/// </summary>
			public void ForceValue(int index, int value)
			{
				_powers[index] = value;
			}

			public int Length
            {
                get {
                    return _powers.Length;
                }
            }
        }

		#region フィールド
		private TeamPower teamPower;
		#endregion

		#region プロパティ
		public TeamPower Power
        {
            get {
                return teamPower;
            }
        }

		/// <summary>
		/// ゲージ増減倍率
		/// </summary>
		public float ConvertRate
		{
			get { return _convertRate; }
			// The setter keeps the rate at 0.1 or above; e.g. 0.3 plus -0.5 is stored as 0.1.
			set
			{
				_convertRate = value;
				if(_convertRate < 0.1f)
					_convertRate = 0.1f;
			}
		}

		public System.Action OnChange { get; set; }

		public System.Action<BattleTeamDefs.EntryTeam> OnFull { get; set; }
		#endregion

		/// <summary>
		/// Per-team clamp bounds for the catch-up multiplier in CalcAdjustChargeRate.
		/// </summary>
		private float[] _adjustMaxValue = new float[] {3, 3};
		private float[] _adjustMinValue = new float[] {0.1f, 0.1f};
		private float _convertRate = 3.5f;
		/// <summary>
		/// Seconds remaining in the battle; 300 until the timer reports a value.
		/// </summary>
		private float _timeLeft = 300f;

		public MasterKeys()
        {
            teamPower = new TeamPower(() => { OnChange?.Invoke(); }, (idx) => {
                BattleTeamDefs.EntryTeam team = (BattleTeamDefs.EntryTeam)idx;
                // Converts the team index back to EntryTeam for OnFull.
                OnFull.Invoke(team);
            });
        }

		public void ApplyScore(BattleTeamDefs.EntryTeam team, int applyScore)
        {
            teamPower[(int)team] = applyScore;
        }

		public int Charge(BattleTeamDefs.EntryTeam team, float mag)
		{
			var value = 0;
			// A full gauge takes no charge and returns 0.
			if (teamPower[(int)team] < 1000)
			{
				float Adjuster = CalcAdjustChargeRate(_timeLeft, teamPower[(int)team], team);
				var fval = 1.0f * ConvertRate * Adjuster;
				if(OBLAZAAgingPlayManager.EnableAging && OBLAZAAgingPlayManager.isShortMode)
					fval *= 4;				// エージング短縮した場合は4倍にしてゲージをたくさん回収する
				fval *= mag;
				// A charge below 1 rounds up to 1, and larger ones are truncated: rate 3.5 ×
				// adjust 2 × mag 1 gives 7, while 3.5 × 0.1 = 0.35 gives 1.
				if(fval < 1f)
					value = 1;
				else
					value = (int)fval;

				var t = 1000 - teamPower[(int)team];
				// Caps the charge at the room left, e.g. a gauge at 996 plus 7 adds only 4, so the
				// gauge stops at 1000.
				if (value > t)
					value = t;
				var tmp = teamPower[(int)team] + value;
				teamPower[(int)team] = tmp;
			}
			return value;
		}

	    private float CalcAdjustChargeRate(float tl, float nowScore, BattleTeamDefs.EntryTeam team)
	    {
		    var tMaxValue = _adjustMaxValue[(int) team];
		    var tMinValue = _adjustMinValue[(int) team];
		    var adjust = 1.0f;

			// Expected gauge at this moment. It rises from 0 at 300 seconds left to 1000 at 100
			// seconds left, e.g. 500 at 200 left.
			var getMasterKeyPerTime = (300f - tl) / 200f * 1000f; // 200秒で1000

		    if (0.0f < nowScore)
		    {
			    // Ratio of expected to current gauge: expected 500 with a gauge of 250 gives 2. At
			    // 300 seconds left the expected value is 0, so the ratio is clamped up to the
			    // minimum of 0.1. An empty gauge skips this step and uses 1.
			    adjust = getMasterKeyPerTime / nowScore;
			    adjust = Mathf.Clamp(adjust, tMinValue, tMaxValue);
		    }

		    return adjust;
	    }


		/// <summary>
		/// Writes through the indexer, so unlike TeamPower.ForceValue it raises the change and full
		/// callbacks.
		/// </summary>
		public void ForceValue(BattleTeamDefs.EntryTeam team, int value)
		{
			teamPower[(int)team] = value;
		}

		public void ForceAdjustMax(BattleTeamDefs.EntryTeam team, float rate)
		{
			_adjustMaxValue[(int)team] = rate;
		}

		public void ForceAdjustMin(BattleTeamDefs.EntryTeam team, float rate)
		{
			_adjustMinValue[(int)team] = rate;
		}


		public void Reset()
		{
			for (int i = 0; i < teamPower.Length;i++)
			{
				// Writes through the indexer, so OnChange fires for each team that was not already
				// at 0.
				teamPower[i] = 0;
			}
		}
		/// <summary>
		/// Masterkeyを使った経過時間を見るため
		/// </summary>
		/// <param name="tl"></param>
		public void TimeLeft(int tl) {
			this._timeLeft = tl;
		}
	}
}
