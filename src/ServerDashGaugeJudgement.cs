/*
 * Server-side dash gauge for every team member: each gauge runs from 0 to 150, drains while the
 * player dashes, waits out a penalty after it runs dry, then refills, with rates scaled by
 * ability, skill and rule modifiers. OnServerFixedUpdate advances every gauge once per tick and
 * raises OnChangeGaugeEnergy when a value moves. ClientApply takes the gauge percentage and dash
 * state reported by the client, while the Server* methods change state only after the first fixed
 * update has set isServer. Buff, area-effect and rule calls adjust the per-player ByPlayer state,
 * and buff events are hooked when the data stores signal setup.
 */
using System;
using UnityEngine;
using static ChaseGame.GameConstants;
using ChaseGame.BattleBuffConstants;

// DashGaugeの判定処理サーバ
// OnFixUpdateを走らせるのはServerのアップデート毎になっているのです
// ClientApplyでclientのGaugeの状況をクライアントからもらう
public class ServerDashGaugeJudgement : IDashGauge, IDisposable
{
    /// <summary>
    /// All gauge amounts use a 0 to 150 scale; percentages from clients and buffs are converted as
    /// MAX_GAUGE * rate / 100, so 40 becomes 60.
    /// </summary>
    const float MAX_GAUGE = 150f;                  // ゲージ最大量
    /// <summary>
    /// Base seconds before recovery resumes after the gauge empties, multiplied by
    /// AbilityEffectRecoveryPenaltyTimeRate (0 to 2.5), which gives between 0 and 5 seconds.
    /// </summary>
    const float GAUGESHORTAGE_PENALTY = 2f;        // ゲージ切れ時の回復開始までの時間
    /// <summary>
    /// At base factors a full gauge lasts about 4.5 seconds of dashing (150 / 33.3).
    /// </summary>
    const float DASH_GAUGE_CONSUME_RATE = 33.3f;   // 秒間消費量
    /// <summary>
    /// At base factors a refill from empty takes about 5.8 seconds (150 / 26), or about 2.9 seconds
    /// for a player standing still, since that doubles recovery.
    /// </summary>
    const float DASH_GAUGE_RECOVERY = 26f;         // 秒間回復量

    /// <summary>
    /// プレイヤー毎の情報
    /// </summary>
    class ByPlayer
    {
        const float DEFAULT_BASE_RATE = 1f;
        const float DEFAULT_BASE_VAL = 0f;
        /// <summary>
        /// Each modifier is clamped to -0.8..1.5 and then added to 1, so each rate factor lies
        /// between 0.2 and 2.5; a raw value of 0.5 gives a factor of 1.5.
        /// </summary>
        const float DEFAULT_RATE_MIN = -0.8f;
        const float DEFAULT_RATE_MAX = 1.5f;

        public int EntryNumber { get; private set; }
        public float Gauge { get; set; }              // ゲージ残量
        
        public bool Activating { get; set; }        // 発動中
        /// <summary>
        /// Running dry clears Activating but leaves this flag false, so ServerIsDashable keeps
        /// returning false until a deactivate call sets it again.
        /// </summary>
        public bool DeActivated { get; set; }		// OnFixedUpdateでDeActivateされたか?
        public float PenaltyTime { get; set; }      // 回復開始までの時間
        public bool ZeroMove { get; set; }          // Dash非アクティベート時、移動無しか？
        public int DashCount { get; set; }          // この対戦内でのDash使った数
        /// <summary>
        /// A positive value makes an emptied gauge stun the player for this time;
        /// SakasamaRuleWhenUserUpStun sets it.
        /// </summary>
        public float IsEmptyStunTime { get; set; }       // ゼロになったのでスタン中か？
        public bool IsEmptyStun { get { return IsEmptyStunTime > 0f; } }               // ゼロになったのでスタン中か？

        float _SakasamaRuleRecoveryRate = DEFAULT_BASE_RATE;     // 回復率
        float _SakasamaRuleConsumeRate = DEFAULT_BASE_RATE;      // 消費量
        float _recoveryRateByAbiility = DEFAULT_BASE_VAL;     // 回復量比確立
        float _recoveryRateBySkill = DEFAULT_BASE_VAL;        // 回復量比確立
        float _consumeRateByAbiility = DEFAULT_BASE_VAL;      // 消費量比確立
        float _recoveryPenaltyRateByAbiility = DEFAULT_BASE_VAL;// 時間確率

        bool _invalidConsumeGaugeByAbility = false;           // 消費量:無効
        bool _invalidConsumeGaugeBySkill = false;             // 消費量:無効
        bool _invalidConsumeGaugeByItem = false;              // 消費量:無効

        /// <summary>
        /// Any one of the ability, skill or item sources turning consumption off stops the dash
        /// drain; the area drain from ConsumeFixedValue still applies.
        /// </summary>
        public bool IsInvalidConsumeGauge { get { return _invalidConsumeGaugeByAbility || _invalidConsumeGaugeBySkill || _invalidConsumeGaugeByItem; } }
        /// <summary>
        /// Sum of the active area-effect drains per second, raised and lowered by
        /// ActivateAreaEffect and DeactivateAreaEffect.
        /// </summary>
        public float ConsumeFixedValue { get; set; }         // 汎用消費量

        // 効果の基礎量
        public float SakasamaRuleRecoveryRate { get { return _SakasamaRuleRecoveryRate; } set { _SakasamaRuleRecoveryRate = value; } }
        /// <summary>
        /// These rule factors start at 1 and are plain multipliers with no clamping.
        /// </summary>
        public float SakasamaRuleConsumeRate { get { return _SakasamaRuleConsumeRate; } set { _SakasamaRuleConsumeRate = value; } }

        // 効果比が掛け算になる
        public float AbilityEffectRecoveryRate { get { return 1 + Mathf.Clamp(_recoveryRateByAbiility, DEFAULT_RATE_MIN, DEFAULT_RATE_MAX); } set { _recoveryRateByAbiility = value; } } 
        public float SkillEffectRecoveryRate { get { return 1 + Mathf.Clamp(_recoveryRateBySkill, DEFAULT_RATE_MIN, DEFAULT_RATE_MAX); } set { _recoveryRateBySkill = value; } }
        public float AbilityEffectConsumeRate { get { return 1 + Mathf.Clamp(_consumeRateByAbiility, DEFAULT_RATE_MIN, DEFAULT_RATE_MAX); } set { _consumeRateByAbiility = value; } }
        /// <summary>
        /// The penalty modifier clamps down to -1 rather than -0.8, so this factor can reach 0 and
        /// remove the wait before recovery entirely.
        /// </summary>
        public float AbilityEffectRecoveryPenaltyTimeRate { get { return 1 + Mathf.Clamp(_recoveryPenaltyRateByAbiility, -1f, DEFAULT_RATE_MAX); } set { _recoveryPenaltyRateByAbiility = value; } }


        /// <summary>
        /// Ability sources may set all four effect types; a positive value turns consumption off
        /// and any other value turns it back on.
        /// </summary>
        void RenewAbilityEffect(EffectDashGaugeType type, float val)
        {
            switch (type)
            {
                case EffectDashGaugeType.INVALID_CONSUME:
                    _invalidConsumeGaugeByAbility = (val > 0f)? true: false;
                    break;
                case EffectDashGaugeType.CONSUME_RATE:
                    _consumeRateByAbiility = val;
                    break;
                case EffectDashGaugeType.RECOVERY_RATE:
                    _recoveryRateByAbiility = val;
                    break;
                case EffectDashGaugeType.PENALTY_TIME_RATE:
                    _recoveryPenaltyRateByAbiility = val;
                    break;
            }
        }

        /// <summary>
        /// Items can only turn consumption off or on; rate effects from items are logged as errors
        /// and ignored.
        /// </summary>
        void RenewItemEffect(EffectDashGaugeType type, float val)
        {
            switch (type)
            {
                case EffectDashGaugeType.INVALID_CONSUME:
                    _invalidConsumeGaugeByItem = (val > 0f) ? true : false;
                    break;
                case EffectDashGaugeType.CONSUME_RATE:
                case EffectDashGaugeType.RECOVERY_RATE:
                case EffectDashGaugeType.PENALTY_TIME_RATE:
                    Debug.LogError(string.Format("DashGaugeへの{0}効果が適用されていません", type)); break;
            }
        }

        /// <summary>
        /// Skills support the consumption switch and the recovery rate; consume and penalty rates
        /// from skills are logged as errors and ignored.
        /// </summary>
        void RenewSkillEffect(EffectDashGaugeType type, float val)
        {
            switch (type)
            {
                case EffectDashGaugeType.INVALID_CONSUME:
                    _invalidConsumeGaugeBySkill = (val > 0f) ? true : false;
                    break;
                case EffectDashGaugeType.RECOVERY_RATE:
                    _recoveryRateBySkill = val;
                    break;
                case EffectDashGaugeType.CONSUME_RATE:
                case EffectDashGaugeType.PENALTY_TIME_RATE:
                    Debug.LogError(string.Format("DashGaugeへの{0}効果が適用されていません", type)); break;
            }
        }

        /// <summary>
        /// Each source writes its own slot, so an effect from one source never overwrites
        /// another's; unlisted sources are ignored.
        /// </summary>
        public void RenewEffect(BuffSource source, EffectDashGaugeType type, float val)
        {
            switch (source)
            {
                case BuffSource.ABILITY:
                    RenewAbilityEffect(type, val);
                    break;
                case BuffSource.ITEM:
                    RenewItemEffect(type, val);
                    break;
                case BuffSource.SKILL:
                    RenewSkillEffect(type, val);
                    break;
            }
        }

        public ByPlayer(int entryNumber)
        {
            EntryNumber = entryNumber;
        }
    }

	/// <summary>
	/// False until the first OnServerFixedUpdate; until then ServerIsDashable returns false and the
	/// other Server* methods leave the gauge and dash state unchanged.
	/// </summary>
	bool isServer;
	ByPlayer[] byPlayers;
    IGameMainDataStores gameMainDataStores;
    IBattleTeamStore battleTeamStore;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ServerDashGaugeJudgement(IGameMainDataStores iGMDS)
	{
        gameMainDataStores = iGMDS;
		battleTeamStore = gameMainDataStores.BattleTeamStore;
		// One ByPlayer per team member, indexed by entry number, each starting with a full gauge
		// and in the deactivated state.
		byPlayers = new ByPlayer[battleTeamStore.Members.Length];
		for (int i=0;  i<byPlayers.Length; i++)
		{
			ByPlayer bp = new ByPlayer(i)
			{
				// ゲージは全快
				Gauge = MAX_GAUGE,
				// 最初は非発動
				Activating = false,
				DeActivated = true,
				// 発動後の使用不可能時間
				PenaltyTime = 0.0f,
				ZeroMove = false,
				DashCount = 0,
				ConsumeFixedValue = 0f,
			};
			byPlayers[i] = bp;
		}

        // The buff subscription waits for the store's setup event, and the dispose handler removes
        // it together with these two handlers.
        gameMainDataStores.OnSetup += onSetUpGameMainDataStore;
        gameMainDataStores.OnDispose += onDisposeGameMainDataStore;
	}

	/// <summary>
	/// 破棄
	/// </summary>
	public void Dispose()
	{
		battleTeamStore = null;
        gameMainDataStores = null;
    }

	public void OnServerFixedUpdate()
	{
		// isDashActivateのfixUpdate同期ずれを修正する修正
		if (!isServer)
		{
			// Runs on the first tick only: any player not yet deactivated is forced off before
			// server ticking begins, and later ticks skip this loop.
			for (int i =0; i< byPlayers.Length; i++)
			{
				var cb = byPlayers[i];
				if (!cb.DeActivated)	
					deactivate (cb);
			}
		}

		isServer = true;
		for (int entryNumber = 0; entryNumber < byPlayers.Length; entryNumber++)
		{
			ByPlayer bp = byPlayers[entryNumber];
			// Starting gauge, compared with the final value to decide whether to raise
			// OnChangeGaugeEnergy.
			float rs = bp.Gauge;

			// 範囲効果によるダッシュゲージ消費
			if (bp.ConsumeFixedValue > 0f)
			{
				// The area drain applies whether or not the player is dashing and runs before the
				// branches below; if it empties the gauge, Activating is already false and the
				// penalty starts counting down in this same tick, and with no penalty pending
				// recovery still adds in the same tick.
				bp.Gauge -= bp.ConsumeFixedValue*Time.fixedDeltaTime;
				if (bp.Gauge <= 0.0f)
				{
					bp.Gauge = 0.0f;
					//ペナルティ
					bp.Activating = false;
					bp.PenaltyTime = GAUGESHORTAGE_PENALTY * bp.AbilityEffectRecoveryPenaltyTimeRate;
				}
			}

			if (bp.Activating)
			{
				// The drain is 33.3 per second times the ability factor and the rule factor; for
				// example, an ability value of -0.5 halves it to about 16.7 per second.
				if (!bp.IsInvalidConsumeGauge)
				{
					// ゲージ消費
					bp.Gauge -= DASH_GAUGE_CONSUME_RATE * Time.fixedDeltaTime * bp.AbilityEffectConsumeRate * bp.SakasamaRuleConsumeRate;
				}
                // 0以下のGaugeになったら
                if (bp.Gauge <= 0.0f)
				{
					// Emptying the gauge by dashing ends the dash and starts the recovery penalty.
					bp.Gauge = 0.0f;
					//ペナルティ
					bp.Activating = false;
					bp.PenaltyTime = GAUGESHORTAGE_PENALTY * bp.AbilityEffectRecoveryPenaltyTimeRate;

					// ダッシュ時間がなくなったら自動でStun
					if (bp.IsEmptyStun)
					{
						// The player is passed as both parties, so the player stuns themselves for
						// IsEmptyStunTime.
						gameMainDataStores.RuleJudgements.Stun.Stun(entryNumber, entryNumber, bp.IsEmptyStunTime);
					}
				}
			}
			else if (0 < bp.PenaltyTime)
			{
                //ペナルティタイム中
                bp.PenaltyTime -= Time.fixedDeltaTime;
            }
			else
			{
				//回復処理

				// 停止していると回復量２倍
				float recoveryRate = DASH_GAUGE_RECOVERY * Time.fixedDeltaTime * bp.AbilityEffectRecoveryRate * bp.SkillEffectRecoveryRate * bp.SakasamaRuleRecoveryRate;
				{
					// The doubling needs the player's rigidbody; without a unit root or a unit the
					// base recovery is used.
					var unitRoot = gameMainDataStores.BattlePlayerUnitRoot;
					if (unitRoot != null)
					{
						var unit = unitRoot.BattlePlayerUnits[entryNumber];
						if (unit != null)
						{
							var rb = unit.Rigidbody;
							// A speed below 0.1 counts as standing still; comparing squared values
							// avoids a square root.
							if (rb.velocity.sqrMagnitude  < 0.1f*0.1f)
							{
								recoveryRate *= 2f;
							}
						}
					}
				}
				// At base factors a still player gains 52 per second, so a gauge of 100 refills to
				// 150 in about a second.
				bp.Gauge += recoveryRate;
				if (MAX_GAUGE <= bp.Gauge)
				{
					//全停止していたら倍増しというものもある
					bp.Gauge = MAX_GAUGE;
				}
				// Recovery only runs with no penalty pending; setting zero here also clears the
				// small negative remainder left by the countdown.
				bp.PenaltyTime = 0.0f;
			}
				
			float re = bp.Gauge;
			// The event is raised only when the gauge actually moved this tick; squaring the
			// difference removes its sign.
			bool needEvent = (float.Epsilon < ((re - rs)*(re-rs)));
			if (needEvent)
			{
				OnChangeGaugeEnergy?.Invoke(entryNumber, re);
			}
		}
	}

	/// <summary>
	/// Takes the client's gauge as a whole percentage, clamped to 0..150 after conversion, along
	/// with its dash state; unlike the Server* methods it applies before isServer is set, and entry
	/// numbers out of range are ignored.
	/// </summary>
	public void ClientApply(int entryNumber, bool isDashActivate, int gaugeRate)
	{
		if (entryNumber < 0 || entryNumber >= byPlayers.Length)
		{
			return;
		}
		var bp = byPlayers[entryNumber];
        float clampedGauge = Mathf.Clamp(MAX_GAUGE * ((float)gaugeRate/100f), 0f, MAX_GAUGE);
        float diff = bp.Gauge - clampedGauge;
        bool changed = (float.Epsilon < diff * diff);
        if (changed)
        {
            bp.Gauge = clampedGauge;
            OnChangeGaugeEnergy?.Invoke(entryNumber, bp.Gauge);
        }

        // A dash request activates only when not already active, so DashCount counts each dash
        // once; any other report deactivates.
        if ( isDashActivate )
		{
			if (!bp.Activating)
				activate (bp);
		}
		else
			deactivate (bp);
	}

	/// <summary>
	/// A dash needs a match-making, team-making, normal, overtime or sudden-death phase, a running
	/// server, an idle and deactivated player and some gauge left.
	/// </summary>
	public bool ServerIsDashable(int entryNumber)
	{
		var phase = gameMainDataStores.PhaseStore.Phase;

		bool is_dashable = false;
		if ( phase == GameMainPhaseDefine.Phase.MatchTeamMaking || phase == GameMainPhaseDefine.Phase.MatchMaking || phase == GameMainPhaseDefine.Phase.Normal || phase == GameMainPhaseDefine.Phase.OverTime || phase == GameMainPhaseDefine.Phase.SuddenDeath )
		{
			is_dashable = true;
		}

		var bp = byPlayers[entryNumber];
		return isServer && !bp.Activating && bp.DeActivated && 0f < bp.Gauge && is_dashable;
	}

	public bool ServerRecoverDashGauge(int entryNumber, float gaugeRate)
	{
        // Despite the name, this is true when the gauge was below maximum before the add;
        // gaugeRate is a percentage of 150, and the event fires even when isServer is false and
        // nothing changed.
        bool is_full = false;

		var bp = byPlayers[entryNumber];
        
        // タイマー以外の方法でのDashゲージロジック
        // ゲージの回復をサーバーが処理する方向に
        var gaugeF = MAX_GAUGE * ((float)gaugeRate / 100f);
        if (isServer)
		{
            is_full = MAX_GAUGE > bp.Gauge; // 満タンでなかったか
            bp.Gauge += gaugeF;
			if (MAX_GAUGE <= bp.Gauge)
			{
				bp.Gauge = MAX_GAUGE;
			}
		}

        var rs = bp.Gauge;
        OnChangeGaugeEnergy?.Invoke(entryNumber, rs);

        return is_full;
	}
	
	// ダッシュゲージ消費させる
	public bool ServerConsumeDashGauge(int entryNumber, float gaugeRate)
	{
        // True when the gauge was already at zero before this call.
        bool is_empty = false;

		var bp = byPlayers[entryNumber];

        // タイマー以外の方法でのDashゲージロジック
        // ゲージの消費をサーバーが処理する方向に
        var gaugeF = MAX_GAUGE * ((float)gaugeRate / 100f);
		if (isServer)
		{
            is_empty = bp.Gauge <= 0f; // ダッシュゲージが０かどうか
            bp.Gauge -= gaugeF;
			// The stun fires only when the request goes past zero: with 15 left, a 10% consume
			// (15) lands exactly on 0 and does not stun, while 20% (30) does.
			if (0 > bp.Gauge)
			{
				bp.Gauge = 0f;
				// Gaugeをゼロまで使いきったらスタン
                if (bp.IsEmptyStun)
                {
                    gameMainDataStores.RuleJudgements.Stun.Stun(entryNumber, entryNumber, bp.IsEmptyStunTime);
                }
			}
		}

        var rs = bp.Gauge;
        OnChangeGaugeEnergy?.Invoke(entryNumber, rs);

        return is_empty;
	}

	public void ServerActivate(int entryNumber)
	{
		if (isServer)
			activate (byPlayers [entryNumber]);
	}

	public void ServerDeactivate(int entryNumber)
	{
		if (isServer && !byPlayers[entryNumber].DeActivated)
			deactivate (byPlayers [entryNumber]);
	}

	public bool IsActivating(int entryNumber)
	{
		return byPlayers [entryNumber].Activating;
	}

	public int GaugeRate(int entryNumber)
	{
		// Reported as a rounded percentage, the same scale ClientApply accepts: a gauge of 75
		// gives 50.
		return Mathf.RoundToInt ((byPlayers [entryNumber].Gauge*100f)/MAX_GAUGE);
	}

	public int DashCount(int entryNumber)
	{
		return byPlayers [entryNumber].DashCount;
	}

	public Action<int, float> OnChangeGaugeEnergy { get; set; }

	private void activate(ByPlayer bp)
	{
		// DashCount rises only when an idle player starts dashing, so repeated activate calls do
		// not count again.
		if (!bp.Activating)
		{
			bp.DashCount ++;
			Debug.Log (string.Format ("{0} activate:{1} en:{2}", GetType(), bp.DashCount, bp.EntryNumber));
		}
		
		bp.Activating = true;
        bp.DeActivated = false;
	}

	private void deactivate(ByPlayer bp)
	{
		if (bp.Activating)
		{
			Debug.Log (string.Format ("{0} deactivate en:{1}", GetType(), bp.EntryNumber));
		}
		
		bp.Activating = false;
        bp.DeActivated = true;
    }

    void onSetUpGameMainDataStore()
    {
        IBattleBuffDataStore bbds = gameMainDataStores.BattleBuffEffectStore;
        bbds.OnChangeDashGaugeBuff += OnChangeDashGaugeBuff;
    }

    void onDisposeGameMainDataStore()
    {
        IBattleBuffDataStore bbds = gameMainDataStores.BattleBuffEffectStore;
        bbds.OnChangeDashGaugeBuff -= OnChangeDashGaugeBuff;

        gameMainDataStores.OnSetup -= onSetUpGameMainDataStore;
        gameMainDataStores.OnDispose -= onDisposeGameMainDataStore;
    }
    // 範囲効果でDashゲージを消費する場合起動（OnActivateAreaEffect)
    public void ActivateAreaEffect(int entryNumber, ISkillEffectArea area)
    {
        if (area.EffectType == AreaEffectType.CosumeDashGauge)
        {
            // Overlapping areas add up, and each deactivation subtracts the same x value, so
            // paired calls bring the drain back to its earlier value.
            byPlayers[entryNumber].ConsumeFixedValue += area.EffectValues.x;
        }
    }
    // 範囲効果でDashゲージを消費をやめる場合起動（OnDeactivateAreaEffect)
    public void DeactivateAreaEffect(int entryNumber, ISkillEffectArea area)
    {
        if (area.EffectType == AreaEffectType.CosumeDashGauge)
        {
            byPlayers[entryNumber].ConsumeFixedValue -= area.EffectValues.x;
        }
    }

    // バフ効果でDashゲージを消費する場合起動（OnBuffChange)
	void OnChangeDashGaugeBuff(BuffSource source, EffectDashGaugeType type, int targetEntryNumber, float val)
    {
		// Fixed-value buffs move the gauge at once by val percent, recovering when positive and
		// consuming when negative, and zero does nothing; only the other effect types check the
		// entry number range.
		if (type == EffectDashGaugeType.CHANGE_FIXED_VAL)
        {
            if (val > 0)
            {
                ServerRecoverDashGauge(targetEntryNumber, val);
            }
            else if (val < 0)
            {
                ServerConsumeDashGauge(targetEntryNumber, -val);
            }
        }
        else if (targetEntryNumber >= 0 && targetEntryNumber < byPlayers.Length)
        {
            byPlayers[targetEntryNumber].RenewEffect(source, type, val);
        }
    }

    public float GetRecoveryRate(int entryNumber)
    {
        if (entryNumber >= 0 && entryNumber < byPlayers.Length)
        {
            // Only the ability factor is returned, without the skill or rule factors; entry
            // numbers out of range give 0.
            return byPlayers[entryNumber].AbilityEffectRecoveryRate;
        }
        else
        {
            return 0f;
        }
    }

    public float GetConsumeRate(int entryNumber)
    {
        if (entryNumber >= 0 && entryNumber < byPlayers.Length)
        {
            return byPlayers[entryNumber].AbilityEffectConsumeRate;
        }
        else
        {
            return 0f;
        }
    }

    public void SakasamaRuleChangeRecoveryRate(int entryNumber, float rate)
    {
        if (entryNumber >= 0 && entryNumber < byPlayers.Length)
        {
            // Rule rates are stored as given, with no clamping.
            byPlayers[entryNumber].SakasamaRuleRecoveryRate = rate;
        }
    }

    public void SakasamaRuleChangeConsumeRate(int entryNumber, float rate)
    {
        if (entryNumber >= 0 && entryNumber < byPlayers.Length)
        {
            byPlayers[entryNumber].SakasamaRuleConsumeRate = rate;
        }
    }

    public void SakasamaRuleWhenUserUpStun(int entryNumber, float rate)
    {
        if (entryNumber >= 0 && entryNumber < byPlayers.Length)
        {
            // Despite the parameter name, this is the stun time passed to Stun when the gauge
            // empties; zero or below turns that stun off.
            byPlayers[entryNumber].IsEmptyStunTime = rate;
        }
    }
}
