/*
 * Coordinates every player's skill gauges and skill lifecycle for a match, on both the server and
 * the client. Per-player state lives in SkillDataPlayerStore entries indexed by entry number, and
 * skill-specific behaviour is handed to one sub-store per skill type. A skill moves through gauge
 * use (applyGaugeUse, which allocates an activation id), activation (applyActivate) and finish
 * (applyFinish). The server drives these steps from input and fixed updates, and clients replay
 * them from synced SkillSyncActives snapshots. Phase changes, downs and gauge buffs arrive through
 * subscribed events, and results leave through the public callback properties.
 */
using ChaseGame;
using System.Linq;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;
/// <summary>
/// スキル
///  共通：スキルゲージ（メイン）、スキル（サブ）
///  固有：スキルゲージ、スキル
/// </summary>
public class SkillDataStore : ISkillDataStore, System.IDisposable
{
    /// <summary>
    /// Each read increments the counter before returning it, so two reads give two different ids.
    /// Starting from 10, the first GaugeUse gets 11 and the next gets 12. Read it once per
    /// activation.
    /// </summary>
    int activateId { get { activateIdCounter++; return activateIdCounter; } }
    int activateIdCounter = 10;

    /// <summary>
    /// Upper bound for a player's RecoveryRate during fixed updates. The Sakasama multiplier is
    /// applied after clamping, so the effective rate can go past this bound.
    /// </summary>
    private const float RECOVERY_RATE_MAX = 2f;
    private const float RECOVERY_RATE_MIN = 0f;

    IGameMainDataStores gameMainDataStores;

    LeverGacha[] playerLeverGachas;

    /// <summary>
    /// プレイヤー数
    /// </summary>
    SkillDataPlayerStore[] skillDataPlayerStores;

    /// <summary>
    /// When true for a player, gauge use is refused in CanGaugeUse and gauge recovery is zeroed in
    /// OnServerFixedUpdate. It is set through NotAllowed.
    /// </summary>
    bool[] notAllowed;

    SkillDataStoreEnki skillDataStoreEnki;
    SkillDataStorePineBomb skillDataStorePineBomb;
    SkillDataStoreKagikoAoE skillDataStoreKagikoAoE;
    SkillDataStoreAilesMaudites skillDataStoreAilesMaudites;
    SkillDataStoreMiyomiChokurei skillDataStoreMiyomiChokurei;
    SkillDataStoreKurehaIssen skillDataStoreKurehaIssen;
    SkillDataStoreBotanEquipGhost skillDataStoreBotanEquipGhost;
    SkillDataStoreChiamoHeavenWings skillDataStoreChiamoHeavenWings;
    SkillDataStoreTsubakiInvide skillDataStoreTsubakiInvide;
    SkillDataStoreThrowSakuraMochi skillDataStoreThrowSakuraMochi;
    SkillDataStoreWaterMelonLandMine skillDataStoreWaterMelonLandMine;
    SkillDataStoreMarariyaWakuwakuAlchemy skillDataStoreMarariyaWakuwakuAlchemy;
    SkillDataStoreKururuZombieParade skillDataStoreKururuZombieParade;
    SkillDataStoreJoukaSlash skillDataStoreJoukaSlash;
    SkillDataStoreMirokuThunderbolt skillDataStoreMirokuThunderbolt;

    /// <summary>
    /// Debug toggle flipped by ServerDebugSkillGaugeSpeedUp. While set, OnServerFixedUpdate
    /// multiplies gauge gain by 100.
    /// </summary>
    bool serverDebugSkillGaugeSpeedUp;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="iGMDS"></param>
    public SkillDataStore(IGameMainDataStores iGMDS)
    {
      // Every per-player array is sized from the team's member count, so entry numbers index them
      // directly and must lie in 0..n-1.
      this.gameMainDataStores = iGMDS;
      var n = this.gameMainDataStores.BattleTeamStore.Members.Length;
      playerLeverGachas = new LeverGacha[n];
      this.skillDataPlayerStores = new SkillDataPlayerStore[n];
      this.notAllowed = new bool[n];

      for (int i = 0; i < this.skillDataPlayerStores.Length; ++i)
      {
        playerLeverGachas[i] = new LeverGacha();
        this.skillDataPlayerStores[i] = new SkillDataPlayerStore(i);
        this.notAllowed[i] = false;
      }

      // Dispose removes the phase and down handlers. The setup and dispose handlers remove
      // themselves in onDisposeGameMainDataStore instead.
      gameMainDataStores.PhaseStore.OnChange+= onChangePhase;
      gameMainDataStores.BattleTeamStore.OnDown += onDown;
      gameMainDataStores.OnSetup += onSetUpGameMainDataStore;
      gameMainDataStores.OnDispose += onDisposeGameMainDataStore;

      skillDataStoreEnki = new SkillDataStoreEnki(iGMDS);
      skillDataStorePineBomb = new SkillDataStorePineBomb(iGMDS);
      skillDataStoreKagikoAoE = new SkillDataStoreKagikoAoE(iGMDS);
      skillDataStoreAilesMaudites = new SkillDataStoreAilesMaudites(iGMDS);
      skillDataStoreMiyomiChokurei = new SkillDataStoreMiyomiChokurei(iGMDS);
      // KurehaIssen is the only sub-store that also receives this coordinator.
      skillDataStoreKurehaIssen = new SkillDataStoreKurehaIssen(iGMDS, this);
      skillDataStoreBotanEquipGhost = new SkillDataStoreBotanEquipGhost(iGMDS);
      skillDataStoreChiamoHeavenWings = new SkillDataStoreChiamoHeavenWings(iGMDS);
      skillDataStoreTsubakiInvide = new SkillDataStoreTsubakiInvide(iGMDS);
      skillDataStoreThrowSakuraMochi = new SkillDataStoreThrowSakuraMochi(iGMDS);
      skillDataStoreWaterMelonLandMine = new SkillDataStoreWaterMelonLandMine(iGMDS);
      skillDataStoreMarariyaWakuwakuAlchemy = new SkillDataStoreMarariyaWakuwakuAlchemy(iGMDS);
      skillDataStoreKururuZombieParade = new SkillDataStoreKururuZombieParade(iGMDS);
      skillDataStoreJoukaSlash = new SkillDataStoreJoukaSlash(iGMDS);
      skillDataStoreMirokuThunderbolt = new SkillDataStoreMirokuThunderbolt(iGMDS);

      // Team-effect notifications always reach player units through OnEffectedSkillBuff, in
      // addition to any handler attached from outside.
      OnChangeTeamEffect += OnEffectedSkillBuff;
      // The lambda reads OnChangeTeamEffect when it runs, so handlers added after construction
      // also receive zombie-parade enable changes. Once Dispose clears the property, these
      // forwards do nothing.
      skillDataStoreKururuZombieParade.OnChangeEnable += delegate (int aid, int targetEn, SkillDataParam param, int skillLevel, bool enable)
      {
        OnChangeTeamEffect?.Invoke(aid, targetEn, param, skillLevel, enable);
      };
    }

    /// <summary>
    /// Disposes the sub-stores listed here and every player store, clears the team-effect callback
    /// and detaches the phase and down handlers. skillDataPlayerStores is nulled, so any per-entry
    /// call afterwards throws.
    /// </summary>
    public void Dispose()
    {
      this.skillDataStoreEnki.Dispose();
      this.skillDataStoreMiyomiChokurei.Dispose();
      this.skillDataStoreKurehaIssen.Dispose();
      this.skillDataStoreBotanEquipGhost.Dispose();
      this.skillDataStoreChiamoHeavenWings.Dispose();
      this.skillDataStoreTsubakiInvide.Dispose();
      this.skillDataStoreThrowSakuraMochi.Dispose();
      this.skillDataStoreWaterMelonLandMine.Dispose();
      this.skillDataStoreMarariyaWakuwakuAlchemy.Dispose();
      this.skillDataStoreKururuZombieParade.Dispose();

      this.OnChangeTeamEffect = null;
      this.gameMainDataStores.PhaseStore.OnChange -= onChangePhase;
      this.gameMainDataStores.BattleTeamStore.OnDown -= onDown;
      foreach (var bp in skillDataPlayerStores) { bp.Dispose(); }
      this.skillDataPlayerStores = null;
    }

    void onSetUpGameMainDataStore()
    {
      // The gauge-buff subscription is made on the data stores' setup event rather than in the
      // constructor. It is removed again in onDisposeGameMainDataStore.
      gameMainDataStores.BattleBuffEffectStore.OnChangeSkillGaugeBuff += OnChangeSkillGaugeBuff;
    }

    void onDisposeGameMainDataStore()
    {
      gameMainDataStores.BattleBuffEffectStore.OnChangeSkillGaugeBuff -= OnChangeSkillGaugeBuff;
      gameMainDataStores.OnSetup -= onSetUpGameMainDataStore;
      gameMainDataStores.OnDispose -= onDisposeGameMainDataStore;
    }

    /// <summary>
    /// サーバ側：スキルボタンを使ってスキルをよぼう選択を行う。
    /// </summary>
    /// <param name="entryNumber">対象のプレイヤー</param>
    /// <param name="input">入力情報</param>
    public void OnServerInputUpdate(int entryNumber, IChaseBattleInput input)
    {
      // Server side: a skill-change press switches the player's selected slot to the input's
      // current skill and reports it through OnChangeSkill.
      if (input.IsSkillChangeButtonOn())
      {
        var roleSkill = input.CurrentSkill();
        UnityEngine.Debug.Log($@"{GetType()} en:{entryNumber} -> skill:{roleSkill}");
        skillDataPlayerStores[entryNumber].SetCurrentSkill(roleSkill, OnChangeSkill);
      }


      // Lever input is checked on every input update. Whenever the gacha reports a count, that
      // count goes to the Enki store for this player.
      playerLeverGachas[entryNumber].Check(input, (count) =>
      {
        skillDataStoreEnki.OnLeverGacha(entryNumber, count);
      });
      }

    public void OnServerFixedUpdate()
    {
      // Gauges grow and per-player timers tick only during the Normal, OverTime and SuddenDeath
      // phases. Every other phase returns at once.
      if (!(
        gameMainDataStores.PhaseStore.Phase == GameMainPhaseDefine.Phase.Normal 
        || gameMainDataStores.PhaseStore.Phase == GameMainPhaseDefine.Phase.OverTime
        || gameMainDataStores.PhaseStore.Phase == GameMainPhaseDefine.Phase.SuddenDeath
      ))
      {
        return;
      }

      float deltaTime = UnityEngine.Time.fixedDeltaTime;
      // Gain per tick is the fixed timestep times the effective rate. For example, 0.02 s at rate
      // 1 adds 0.02, and the debug speed-up turns that into 2.
      float value = deltaTime;
      if (serverDebugSkillGaugeSpeedUp)
      {
        value *= 100f;
      }

      // スキルゲージを増やす
      foreach (var (v, i) in skillDataPlayerStores.Select((bp, index) => (bp, index)))
      {
        // Example: RecoveryRate 3 clamps to 2, then SakasamaRuleRecoveryRate 0.5 gives 1. A
        // negative RecoveryRate clamps to 0, which stops recovery.
        var clampedRecoverRate = UnityEngine.Mathf.Clamp(v.RecoveryRate, RECOVERY_RATE_MIN, RECOVERY_RATE_MAX) * v.SakasamaRuleRecoveryRate;
        if (notAllowed[i])
        {
          // 割り込みでスキル使用できない場合は回復レート0にする
          clampedRecoverRate = 0f;
        }
        // Recovery reports through OnChangeGauge and OnChangeEnough. The per-player fixed update
        // below still gets the raw deltaTime, unaffected by the debug multiplier or notAllowed.
        v.OnRecoverEnergy(value * clampedRecoverRate, OnChangeGauge, (entryNumber, uEnough, cEnough) =>
        {
          OnChangeEnough(entryNumber, uEnough, cEnough);
        });

        v.OnServerFixedUpdate(deltaTime);
      }
    }


    /// <summary>
    /// 指定したスキル番号のスキルレベルをセット、
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="uniqueSkillId"></param>
    /// <param name="commonSkillId"></param>
    public void SetSkill(int entryNumber, int uniqueSkillId, int uniqueSkillLevel, int commonSkillId, int commonSkillLevel)
    {
      // Both skill params are looked up in the master skill table by skillID and passed with their
      // levels to the player's store. A null param for a slot makes gaugeUseEnableRole refuse that
      // slot.
      UnityEngine.Debug.Log($@"{GetType()} uId:{uniqueSkillId}/{uniqueSkillLevel} cId:{commonSkillId}/{commonSkillLevel}");
      var uniquParam = MasterDataManager.GetInstance().SkillData.param.Find(p => p.skillID == uniqueSkillId);
      var commonParam = MasterDataManager.GetInstance().SkillData.param.Find(p => p.skillID == commonSkillId);
      skillDataPlayerStores[entryNumber].SetSkill(uniquParam, uniqueSkillLevel, commonParam, commonSkillLevel);
    }

    /// <summary>
    /// 共通スキルへ戻す
    /// </summary>
    /// <param name="entryNumber"></param>
    public void ResetCurrentSkill(int entryNumber)
    {
      // Returns the player's selected slot to the common skill.
      skillDataPlayerStores[entryNumber].ResetCurrentSkill();
    }

    /// <summary>
    /// 転送用のアクティブスキル情報をまとめる。
    /// </summary>
    /// <param name="entryNumber">対象のプレイヤー番号</param>
    /// <param name="outSkillSyncActives">送信用で開け</param>
    public void ServerActiveSkills(int entryNumber, SkillSyncActives outSkillSyncActives)
    {
      // Fills the outgoing sync object with this player's current skill, gauges and active skills,
      // which clients replay in ClientApplyActiveSkills.
      skillDataPlayerStores[entryNumber].CollectActiveSkills(outSkillSyncActives);
    }

    public void ServerCollectSkillSyncParameters(int entryNumber, SkillSyncParameters outSsps)
    {
      // The Enki rate is the only skill-specific parameter synced this way. Clients write it back
      // in ClinetApplySkillSyncParameters.
      outSsps.EnkiCursedRate = skillDataStoreEnki.GetRate(entryNumber);
    }

    public void ClientApplyActiveSkills(int entryNumber, SkillSyncActives wsSkillSyncActives)
    {
      // The arrays below are parallel: index j in ActiveSkills, SkillStates, SkillActiveIds and
      // SkillEnableIds describes the same activation slot.
      var curentSk = wsSkillSyncActives.CurrentSkill;
      var gauges = wsSkillSyncActives.SkillGauges;
      var activeSks = wsSkillSyncActives.ActiveSkills;
      var states = wsSkillSyncActives.SkillStates;
      var ids = wsSkillSyncActives.SkillActiveIds;
      var enables = wsSkillSyncActives.SkillEnableIds;

      // クライアントプレイヤー用ストア
      var bp = skillDataPlayerStores[entryNumber];
      // Only the local player's store reports selection changes through OnChangeSkill. Other
      // players' stores get a null callback.
      bool isClientPlayer = entryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;

      // ゲージの適用
      bp.ClientApplyGauges(gauges, OnChangeGauge, ((en, uEnough, cEnough) => OnChangeEnough(en, uEnough, cEnough)));

      // 追加と更新
      for (int j = 0; j < activeSks.Length; ++j)
      {
        // Disabled slots are skipped here. ids and enables then go to ClientDeactiveId, which
        // reports the ids to finish.
        if (enables[j])
        {
          var (activeSk, state, id) = (activeSks[j], states[j], ids[j]);

          // For a known activation id, only a change of state is applied. Activated runs the
          // client-side activation. None or Finished runs the finish, treated as a cancel if the
          // activation never reached the activated point.
          if (bp.ClientIsActivated(id, out var currentActive))
          {
            // 同じならば何もしない
            if (currentActive.ActiveState == state)
            {
              continue;
            }

            UnityEngine.Debug.Log($@"{GetType()} change {j}/{activeSks.Length} en:{entryNumber} skill:{activeSk} {currentActive.ActiveState}->state{state} id:{id}");
            switch (state)
            {
              case PlayerSkillState.State.Activated:
                {
                  applyActivate(entryNumber, id, false);
                }
                break;
              case PlayerSkillState.State.None:
              case PlayerSkillState.State.Finished:
                UnityEngine.Debug.Log($@"{GetType()} isActivated:{currentActive.IsActivated}");
                applyFinish(entryNumber, id, !currentActive.IsActivated);
                break;
            }
          }
          else
          {
            // For an unknown id, a None state is ignored. Otherwise the skill is selected and the
            // missed steps are replayed in order, so a new id already marked Activated runs gauge
            // use and then activation, as on the server.
            if (state != PlayerSkillState.State.None)
            {
              UnityEngine.Debug.Log($@"{GetType()} enter {j}/{activeSks.Length} en:{entryNumber} skill:{activeSk} state{state} id:{id}");
              bp.SetCurrentSkill(activeSk, isClientPlayer ? OnChangeSkill : null);
              switch (state)
              {
                case PlayerSkillState.State.GaugeUsed:
                  {
                    applyGaugeUse(entryNumber, id, false);
                  }
                  break;
                case PlayerSkillState.State.Activated:
                  {
                    applyGaugeUse(entryNumber, id, false);
                    applyActivate(entryNumber, id, false);
                  }
                  break;
              }
            }
          }
        }
      }

      // 終了したものを探して適用
      bp.ClientDeactiveId(ids, enables, (finishId, isActivated) =>
       {
         // Each id the store reports as ended is finished here, as a cancel if it was never
         // activated.
         applyFinish(entryNumber, finishId, !isActivated);
       });

      // 操作情報を適用
      bp.SetCurrentSkill(curentSk, isClientPlayer ? OnChangeSkill : null);
    }

    /// <summary>
    /// Client counterpart of ServerCollectSkillSyncParameters: writes the synced Enki rate into the
    /// local Enki store.
    /// </summary>
    public void ClinetApplySkillSyncParameters(int entryNumber, SkillSyncParameters ssps)
    {
      skillDataStoreEnki.ApplyRate(entryNumber, ssps.EnkiCursedRate);
    }

    /// <summary>
    /// 現在使用するスキルを指定して返す。
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    public GameConstants.Skill CurrentSkill(int entryNumber)
    {
      // These accessors read straight from the player's store and throw for an entry number
      // outside 0..n-1.
      return skillDataPlayerStores[entryNumber].CurrentSkill;
    }

    public SkillDataParam CurrentSkillParam(int entryNumber)
    {
      return skillDataPlayerStores[entryNumber].CurrentSkillParam;
    }

    public SkillDataParam CommonSkillParam(int entryNumber)
    {
      return skillDataPlayerStores[entryNumber].CommonSkillParam;
    }

    public SkillDataParam UniqueSkillParam(int entryNumber)
    {
      return skillDataPlayerStores[entryNumber].UniqueSkillParam;
    }

    public int CurrentSkillLevel(int entryNumber)
    {
      return skillDataPlayerStores[entryNumber].CurrentSkillLevel;
    }

    public int CommonSkillLevel(int entryNumber)
    {
      return skillDataPlayerStores[entryNumber].CommonSkillLevel;
    }

    public int UniqueSkillLevel(int entryNumber)
    {
      return skillDataPlayerStores[entryNumber].UniqueSkillLevel;
    }

    public float CurrentSkillEnergy(int entryNumber)
    {
      return skillDataPlayerStores[entryNumber].CurrentSkillEnergy;
    }

    public bool CanGaugeUse(int entryNumber, GameConstants.Skill skill)
    {
      // A blocked player fails first. Otherwise the slot must be usable in the player's store and
      // the role check must pass, so a player whose role is not Chaser can use neither gauge.
      if (notAllowed[entryNumber])
        return false;
      var store = skillDataPlayerStores[entryNumber];
      return store.CanGaugeUse(skill) && gaugeUseEnableRole(entryNumber, skill);
    }

    public void NotAllowed(int entryNumber, bool canUse)
    {
      // The flag stores the argument as given: passing true blocks the player's gauge use and
      // recovery.
      notAllowed[entryNumber] = canUse;
    }

    public int GaugeUse(int entryNumber)
    {
      // Each gauge use draws a fresh activation id and returns it. Callers pass that same id to
      // Activate and Finish to address this activation.
      var aId = activateId;

      return applyGaugeUse(entryNumber, aId, true);
    }

    /// <param name="entryNumber"></param>
    /// <param name="aId"></param>
    /// <returns>true 実行中処理あり</returns>
    public bool Activate(int entryNumber, int aId)
    {
      // Server entry point. The client reaches the same logic through ClientApplyActiveSkills with
      // isServer false.
      return applyActivate(entryNumber, aId, true);
    }

    public bool Finish(int entryNumber, int aId, bool cancel)
    {
      // cancel is passed unchanged to the player unit's SkillFinished and to the player store's
      // Finish.
      return applyFinish(entryNumber, aId, cancel);
    }

    public SkillDataStoreEnki SkillEnki { get { return skillDataStoreEnki; } }
    public SkillDataStorePineBomb SkillPineBomb { get { return skillDataStorePineBomb; } }
    public SkillDataStoreKagikoAoE SkillKagikoAoE { get { return skillDataStoreKagikoAoE; } }
    public SkillDataStoreAilesMaudites SkillAilesMaudites { get { return skillDataStoreAilesMaudites; } }
    public SkillDataStoreMiyomiChokurei SkillMiyomiChokurei { get { return skillDataStoreMiyomiChokurei; } }
    public SkillDataStoreKurehaIssen SkillKurehaIssen { get { return skillDataStoreKurehaIssen; } }
    public SkillDataStoreBotanEquipGhost SkillBotanEquipGhost { get { return skillDataStoreBotanEquipGhost; } }
    public SkillDataStoreChiamoHeavenWings SkillChiamoHeavenWings { get { return skillDataStoreChiamoHeavenWings; } }
    public SkillDataStoreTsubakiInvide SkillTsubakiInvide { get { return skillDataStoreTsubakiInvide; } }
    public SkillDataStoreThrowSakuraMochi SkillThrowSakuraMochi { get { return skillDataStoreThrowSakuraMochi; } }
    public SkillDataStoreWaterMelonLandMine SkillWaterMelonLandMine { get { return skillDataStoreWaterMelonLandMine; } }
    public SkillDataStoreMarariyaWakuwakuAlchemy SKillMarariyaWakuwakuAlchemy { get { return skillDataStoreMarariyaWakuwakuAlchemy; } }
    public SkillDataStoreKururuZombieParade SkillKururuZombieParade { get { return skillDataStoreKururuZombieParade; } }
    public SkillDataStoreJoukaSlash SkillJoukaSlash { get { return skillDataStoreJoukaSlash; } }
    public SkillDataStoreMirokuThunderbolt SkillMirokuThunderbolt { get { return skillDataStoreMirokuThunderbolt; } }
    /// <summary>
    /// Raised with (activation id, entry number, skill param, level, true on activation and false
    /// on finish).
    /// </summary>
    public System.Action<int, int, SkillDataParam, int, bool> OnChange { get; set; }
    public System.Action<int, int, SkillDataParam, int, bool> OnChangeTeamEffect { get; set; }
    public System.Action<int, GameConstants.Skill> OnChangeSkill { get; set; }
    /// <summary>
    /// Raised with (entry number, unique gauge enough, common gauge enough) whenever gauge changes
    /// cross a usable threshold as reported by the player store.
    /// </summary>
    public System.Action<int, bool, bool> OnChangeEnough { get; set; }
    /// <summary>
    /// Raised from onChangePhase with (local entry number, unique slot usable, common slot usable).
    /// </summary>
    public System.Action<int, bool, bool> OnChangeEnableRole { get; set; }
    public System.Action<int,float,float,bool> OnChangeGauge { get; set; }
    /// <summary>
    /// Raised with (entry number, master skillID) at every gauge use, on the server and on clients.
    /// </summary>
    public System.Action<int, int> OnPlaySkill { get; set; }

    /// <summary>
    /// ほかのスキル発動で揺らされた
    /// </summary>
    public System.Action<int> OnSuffer { get; set; }

    float gaugeValue(int entryNumber, GameConstants.Skill skill)
    {
      var store = skillDataPlayerStores[entryNumber];
      return store.GaugeValue(skill);
    }

    /// <summary>
    /// True only for the Unique or Common slot when that slot's parameters are set and the player's
    /// current role is Chaser (skills are the oni's); any other role, or null parameters, yields false.
    /// </summary>
    bool gaugeUseEnableRole(int entryNumber, GameConstants.Skill skill)
    {
      var bp = skillDataPlayerStores[entryNumber];

      ChaseGame.SkillDataParam sparam = null;
      if (skill == GameConstants.Skill.Unique)
      {
        sparam = UniqueSkillParam(entryNumber);
      }
      else if (skill == GameConstants.Skill.Common)
      {
        sparam = CommonSkillParam(entryNumber);
      }

      if (sparam != null)
      {
        var currentRole = gameMainDataStores.BattleTeamStore.Member(entryNumber).Role;
        if (currentRole == GameConstants.Role.Chaser)
        {
          return true;
        }
      }
      return false;
    }

    // スキル更新
    int applyGaugeUse(int entryNumber, int aId, bool isServer)
    {
      // The gauge is consumed under aId first. The ActivatedSkill lookup that follows reads that
      // activation record back to get the skill param and level.
      var store = skillDataPlayerStores[entryNumber];
      store.GaugeUse(aId, isServer, OnChangeGauge,
        (en, uEnough, cEnough) =>
        {
          OnChangeEnough?.Invoke(entryNumber, uEnough, cEnough);
        });

      store.ActivatedSkill(aId, out var pSkill);
      // The player unit is told of the gauge use with the skill's param and level before any
      // type-specific work.
      gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber].Player.SkillGaugeUsed(aId, pSkill.SkillParam, pSkill.SkillLevel);

      // Only two types act at gauge use. JoukaSlash prepares, and MirokuThunderbolt is activated
      // here entirely, which matches its empty case in applyActivate.
      switch (pSkill.SkillParam.SkillType)
      {
        case GameConstants.SkillType.JoukaSlash:
          SkillJoukaSlash.Prepare(aId, entryNumber);
          break;
        case GameConstants.SkillType.MirokuThunderbolt:
          SkillMirokuThunderbolt.Activate(entryNumber, pSkill, isServer);
          break;
      }
      OnPlaySkill?.Invoke(entryNumber, pSkill.SkillParam.skillID);
      return aId;
    }

    /// <summary>
    /// 継続発動スキルをセット
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="aId"></param>
    /// <returns>true 実行中処理あり</returns>
    bool applyActivate(int entryNumber, int aId, bool isServer)
    {
      var bp = skillDataPlayerStores[entryNumber];
      // Each guard aborts with false before any notification: a missing player store, an unknown
      // activation id, a missing unit or a missing Player. The activation is then never started in
      // the player store.
      if (bp == null)
      {
        UnityEngine.Debug.LogError($@"{GetType()} applyActivate bp == null en:{entryNumber} aid:{aId} isServer{isServer}");
        return false;
      }

      // スキルゲージ消費
      var success = bp.ActivatedSkill(aId, out var pSkill);
      if (!success)
      {
        return false;
      }

      UnityEngine.Debug.Log($@"{GetType()} applyActivate({entryNumber}, {aId}) {pSkill.SkillParam.name} {pSkill.SkillParam.SkillType}");
      var blp = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];
      if (blp == null)
      {
        UnityEngine.Debug.LogError($@"{GetType()} activatePU bp == null en:{entryNumber} aid:{aId} isServer{isServer}");
        return false;
      }
      if (blp.Player == null)
      {
        UnityEngine.Debug.LogError($@"{GetType()} activatePU.Player bp == null en:{entryNumber} aid:{aId} isServer{isServer} {pSkill.SkillParam.name}");
        return false;
      }
      // Order: the player unit first, then OnChange listeners, then the type's sub-store, and
      // finally the player store starts the activation.
      blp.Player.SkillActivated(aId, pSkill.SkillParam, pSkill.SkillLevel);

      OnChange?.Invoke(aId, entryNumber, pSkill.SkillParam, pSkill.SkillLevel, true);
      switch (pSkill.SkillParam.SkillType)
      {
        case GameConstants.SkillType.Chokurei:
          SkillMiyomiChokurei.Activate(entryNumber, pSkill, isServer);
          break;
        case GameConstants.SkillType.Enki:
          SkillEnki.Activate(entryNumber, aId, OnSuffer);
          break;
        case GameConstants.SkillType.PineBomb:
          SkillPineBomb.Activate(entryNumber, pSkill, isServer);
          break;
        case GameConstants.SkillType.KagikoRashoGan:
          SkillKagikoAoE.Activate(entryNumber, pSkill, isServer);
          break;
        case GameConstants.SkillType.ChinonAilesMaudites:
          // The two wing-type skills share one sub-store and differ only in the type and the float
          // passed (1.0 versus 0.8).
          SkillAilesMaudites.Activate(entryNumber, GameConstants.SkillType.ChinonAilesMaudites, pSkill, isServer, 1.0f);
          break;
        case GameConstants.SkillType.KillerSliding:
          SkillAilesMaudites.Activate(entryNumber, GameConstants.SkillType.KillerSliding, pSkill, isServer, 0.8f);
          break;
        case GameConstants.SkillType.KurehaIssen:
          SkillKurehaIssen.Activate(entryNumber, pSkill, isServer);
          break;
        case GameConstants.SkillType.EquipGhosts:
          SkillBotanEquipGhost.Activate(entryNumber, pSkill, isServer);
          break;
        case GameConstants.SkillType.ChiamoHeavenWings:
          skillDataStoreChiamoHeavenWings.Activate(entryNumber, pSkill, isServer);
          break;
        case GameConstants.SkillType.TsubakiInvide:
          SkillTsubakiInvide.Activate(entryNumber, pSkill, isServer);
          break;
        case GameConstants.SkillType.ThrowSakuraMochi:
          SkillThrowSakuraMochi.Activate(entryNumber, pSkill, isServer);
          break;
        case GameConstants.SkillType.WaterMelonLandMine:
          SkillWaterMelonLandMine.Activate(entryNumber, pSkill, isServer);
          break;
        case GameConstants.SkillType.MarariyaWakuwakuAlchemy:
          skillDataStoreMarariyaWakuwakuAlchemy.Activate(entryNumber, pSkill, isServer);
          break;
        case GameConstants.SkillType.KururuAmoreOverdose:
          // Kururu's store takes the activation id, and applyFinish passes the same id to its
          // Deactivate.
          skillDataStoreKururuZombieParade.Activate(entryNumber, aId, pSkill.SkillParam, pSkill.SkillLevel);
          break;
        case GameConstants.SkillType.JoukaSlash:
          skillDataStoreJoukaSlash.Activate(aId, entryNumber, pSkill, isServer);
          break;
        // ZoomOut and MirokuThunderbolt need no step here, and unknown types fall through without
        // action.
        case GameConstants.SkillType.ZoomOut:
          break;
        case GameConstants.SkillType.MirokuThunderbolt:
          break;
        default:
          break;
      }

      // When the player store ends the activation, it calls Finish with cancel false. That routes
      // through applyFinish, so the per-type deactivation runs exactly as for an external finish.
      bp.Activate(aId, () =>
      {
        UnityEngine.Debug.Log($@"{GetType()} applyActivate Finished en:{entryNumber} aId:{aId}");
        Finish(entryNumber, aId, false);
      });

      // success is always true when control reaches here.
      return success;
    }

    bool applyFinish(int entryNumber, int aId, bool cancel)
    {
      var bp = skillDataPlayerStores[entryNumber];

      // An id the player store does not report returns false with no notifications.
      var success = bp.ActivatedSkill(aId, out var pSkill);
      if (!success)
      {
        return false;
      }
      UnityEngine.Debug.Log($@"{GetType()} applyFinish({entryNumber}, {aId}) {pSkill.SkillParam.SkillType}");

      // The player unit hears of the finish, including the cancel flag, before OnChange reports
      // the disable.
      gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber].Player.SkillFinished(aId, pSkill.SkillParam, pSkill.SkillLevel, cancel);

      OnChange?.Invoke(aId, entryNumber, pSkill.SkillParam, pSkill.SkillLevel, false);
      // Only these types have a finish step in this coordinator. Other types end without a
      // sub-store call.
      switch (pSkill.SkillParam.SkillType)
      {
        case GameConstants.SkillType.Enki:
          SkillEnki.Deactivate(entryNumber, aId);
          break;
        case GameConstants.SkillType.ChinonAilesMaudites:
        case GameConstants.SkillType.KillerSliding:
          SkillAilesMaudites.Deactivate(entryNumber);
          break;
        case GameConstants.SkillType.EquipGhosts:
          skillDataStoreBotanEquipGhost.Deactivate(entryNumber);
          break;
        case GameConstants.SkillType.KururuAmoreOverdose:
          skillDataStoreKururuZombieParade.Deactivate(entryNumber, aId);
          break;
        case GameConstants.SkillType.JoukaSlash:
          skillDataStoreJoukaSlash.Deactivate(aId);
          break;
      }

      // The player store closes the record last, after the unit, listeners and sub-stores have
      // seen the finish.
      bp.Finish(aId, cancel);

      return success;
    }


    /// <summary>
    /// Ends the Enki and Chokurei effects on the given target through their Down methods.
    /// </summary>
    public void StopSkillDebuffEffect(int targetEN)
    {
      SkillEnki.Down(targetEN);
      SkillMiyomiChokurei.Down(targetEN);
    }

    void onChangePhase(GameMainPhaseDefine.Phase bPhase, GameMainPhaseDefine.Phase aPhase)
    {
      int clientPlayerEn = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
      switch (aPhase)
      {
        // After the entry demo or a role change completes, the local player's usability of both
        // slots is recomputed from role and params. It is reported only when
        // ClientPlayerEntryNumber is non-negative.
        case GameMainPhaseDefine.Phase.EntryDemoExit:
        case GameMainPhaseDefine.Phase.RoleChangeExit:
          {
            if (clientPlayerEn >= 0)
            {
              var bu = gaugeUseEnableRole(clientPlayerEn, GameConstants.Skill.Unique);
              var cu = gaugeUseEnableRole(clientPlayerEn, GameConstants.Skill.Common);
              OnChangeEnableRole?.Invoke(clientPlayerEn, bu, cu);
            }
          }
          break;
        // On role change, overtime end or battle end, every player's skills are force-finished and
        // the listed sub-stores are reset or cleared.
        case GameMainPhaseDefine.Phase.RoleChanging:
        case GameMainPhaseDefine.Phase.OverTimeFinish:
        case GameMainPhaseDefine.Phase.BattleIsOver:
          {
            foreach (var bp in skillDataPlayerStores) { bp.ForceFinish(); }
            SkillMiyomiChokurei.RoleChange();
            SkillWaterMelonLandMine.DeactivateAll();
            SkillJoukaSlash.DeactivateAll();
            SkillMirokuThunderbolt.DeactivateAll();
          }
          break;
        default:
          break;
      }
    }
    // ダウンして影響を受ける。
    void onDown(int killerEN, int targetEN, int downRemain)
    {
      UnityEngine.Debug.Log($@"{GetType()} {System.Reflection.MethodBase.GetCurrentMethod()} {targetEN}");
      var bpKiller = skillDataPlayerStores[killerEN];
      var bpTarget = skillDataPlayerStores[targetEN];
      // The steal is capped by the target's larger gauge. Example: StealSkillGaugeVal 30 with
      // target gauges 20 and 10 gives 20, which the target loses and the killer gains. A negative
      // steal clamps to 0 and nothing moves.
      var vol = UnityEngine.Mathf.Clamp(bpKiller.StealSkillGaugeVal, 0.0f, UnityEngine.Mathf.Max(
        bpTarget.GaugeValue(GameConstants.Skill.Unique),
        bpTarget.GaugeValue(GameConstants.Skill.Common)));
      if (vol > 0)
      {
        bpTarget.OnConsumeEnergy(vol, OnChangeGauge, (entryNumber, uEnough, cEnough_) => OnChangeEnough(entryNumber, uEnough, cEnough_));
        bpKiller.OnRecoverEnergy(vol, OnChangeGauge, (entryNumber, uEnough, cEnough_) => OnChangeEnough(entryNumber, uEnough, cEnough_));
      }
    }

    private void OnEffectedSkillBuff(int aId, int targetEntryNum, SkillDataParam param, int level, bool enable)
    {
      // Player is null-checked with ?. here, but the unit at targetEntryNum is not.
      gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[targetEntryNum].Player?.EffeectedSkillBuff(param, enable);
    }

    private void OnChangeSkillGaugeBuff(BattleBuffConstants.BuffSource source, BattleBuffConstants.EffectSkillGaugeType type, int targetEntryNumber, float val)
    {
      var bp = skillDataPlayerStores[targetEntryNumber];
      // Fixed-value types add to or subtract from gauges directly. CHANGE_FIXED_VAL touches both
      // slots, the MAIN type only the main slot, and the SUB type only the sub slot.
      if (type == BattleBuffConstants.EffectSkillGaugeType.CHANGE_FIXED_VAL || type == BattleBuffConstants.EffectSkillGaugeType.CHANGE_FIXED_VAL_MAIN_SKILL
        || type == BattleBuffConstants.EffectSkillGaugeType.CHANGE_FIXED_VAL_SUB_SKILL)
      {
        bool main = type == BattleBuffConstants.EffectSkillGaugeType.CHANGE_FIXED_VAL || type == BattleBuffConstants.EffectSkillGaugeType.CHANGE_FIXED_VAL_MAIN_SKILL;
        bool sub = type == BattleBuffConstants.EffectSkillGaugeType.CHANGE_FIXED_VAL || type == BattleBuffConstants.EffectSkillGaugeType.CHANGE_FIXED_VAL_SUB_SKILL;
        // Direct gauge changes happen only on the server. Positive values recover, negative values
        // consume by their absolute size, and zero does nothing.
        if (gameMainDataStores.IsServer)
        {
          if (val > 0)
          {
            bp.OnRecoverEnergy(UnityEngine.Mathf.Abs(val), OnChangeGauge, (entryNumber, uEnough, cEnough_) => OnChangeEnough(entryNumber, uEnough, cEnough_), main, sub);
          }
          else if (val < 0)
          {
            bp.OnConsumeEnergy(UnityEngine.Mathf.Abs(val), OnChangeGauge, (entryNumber, uEnough, cEnough_) => OnChangeEnough(entryNumber, uEnough, cEnough_), main, sub);
          }
        }
      }
      else
      {
        // Every other buff type updates the player store's buff state, on the server and the
        // client alike.
        bp.RenewBuff(source, type, val);
      }
    }

    public void ServerDebugSkillGaugeSpeedUp()
    {
      // Each call flips the speed-up on or off.
      serverDebugSkillGaugeSpeedUp = !serverDebugSkillGaugeSpeedUp;
    }

    public void ServerDebugSkillGaugeFullCharge()
    {
      foreach (var bp in skillDataPlayerStores)
      {
        // Adds 100 to every player's gauge through the normal recovery path, so the usual gauge
        // and enough callbacks fire.
        bp.OnRecoverEnergy(UnityEngine.Mathf.Abs(100f), OnChangeGauge, (entryNumber, uEnough, cEnough_) => OnChangeEnough(entryNumber, uEnough, cEnough_));
      }
    }

    public float GetRecoveryRate(int entryNumber)
    {
      // Out-of-range entries return 0. The product is not clamped as in OnServerFixedUpdate, so
      // RecoveryRate 3 with a Sakasama rate of 1 reports 3 while the gauge grows at rate 2.
      if (0 <= entryNumber && entryNumber < skillDataPlayerStores.Length)
      {
        var bp = skillDataPlayerStores[entryNumber];
        return bp.RecoveryRate * bp.SakasamaRuleRecoveryRate;
      }
      return 0f;
    }

    public float GetConsumeRate(int entryNumber)
    {
      if (0 <= entryNumber && entryNumber < skillDataPlayerStores.Length)
      {
        var bp = skillDataPlayerStores[entryNumber];
        return bp.SakasamaRuleConsumeRate;
      }
      return 0f;
    }

    public void SakasamaRuleChangeRecoveryRate(int entryNumber, float rate)
    {
      // Out-of-range entries are ignored. The rate multiplies the clamped recovery rate on each
      // fixed update.
      if (0 <= entryNumber && entryNumber < skillDataPlayerStores.Length)
      {
        var bp = skillDataPlayerStores[entryNumber];
        bp.SakasamaRuleRecoveryRate = rate;
      }
    }

    public void SakasamaRuleCangeConsumeRate(int entryNumber, float rate)
    {
      // Out-of-range entries are ignored. In this class the stored value is read back only by
      // GetConsumeRate.
      if (0 <= entryNumber && entryNumber < skillDataPlayerStores.Length)
      {
        var bp = skillDataPlayerStores[entryNumber];
        bp.SakasamaRuleConsumeRate = rate;
      }
    }

    public void SeverDebugPlaySKill(int actEntryNumber, IPlayerSkill playerSkill, GameConstants.SkillType type, bool enable = true)
    {
      // Debug path that calls sub-store Activate directly as the server. It skips gauge use,
      // player-store records, player-unit notices and OnChange. enable matters only for
      // EquipGhosts and KururuAmoreOverdose, where false deactivates. Kururu uses activation id 0,
      // and types not listed do nothing.
      switch (type)
      {
        case GameConstants.SkillType.KagikoRashoGan:
          SkillKagikoAoE.Activate(actEntryNumber, playerSkill, true);
          break;
        case GameConstants.SkillType.ChinonAilesMaudites:
          SkillAilesMaudites.Activate(actEntryNumber, GameConstants.SkillType.ChinonAilesMaudites, playerSkill, true, 1.0f);
          break;
        case GameConstants.SkillType.Chokurei:
          SkillMiyomiChokurei.Activate(actEntryNumber, playerSkill, true);
          break;
        case GameConstants.SkillType.EquipGhosts:
          {
            if (enable)
            {
              SkillBotanEquipGhost.Activate(actEntryNumber, playerSkill, true);
            }
            else
            {
              SkillBotanEquipGhost.Deactivate(actEntryNumber);
            }
          }
          break;
        case GameConstants.SkillType.PineBomb:
          SkillPineBomb.Activate(actEntryNumber, playerSkill, true);
          break;
        case GameConstants.SkillType.KurehaIssen:
          SkillKurehaIssen.Activate(actEntryNumber, playerSkill, true);
          break;
        case GameConstants.SkillType.ChiamoHeavenWings:
          skillDataStoreChiamoHeavenWings.Activate(actEntryNumber, playerSkill, true);
          break;
        case GameConstants.SkillType.TsubakiInvide:
          SkillTsubakiInvide.Activate(actEntryNumber, playerSkill, true);
          break;
        case GameConstants.SkillType.MarariyaWakuwakuAlchemy:
          skillDataStoreMarariyaWakuwakuAlchemy.Activate(actEntryNumber, playerSkill, true);
          break;
        case GameConstants.SkillType.KururuAmoreOverdose:
          {
            if (enable)
            {
              skillDataStoreKururuZombieParade.Activate(actEntryNumber, 0, playerSkill.SkillParam, playerSkill.SkillLevel);
            }
            else
            {
              skillDataStoreKururuZombieParade.Deactivate(actEntryNumber, 0);
            }
          }
          break;
        case GameConstants.SkillType.WaterMelonLandMine:
          skillDataStoreWaterMelonLandMine.Activate(actEntryNumber, playerSkill, true);
          break;
      }
    }
  }
  // end class
