/*
 * Keeps one player's name plate widget (a PlayerCharaName found under the given GameObject) in
 * step with battle state, fed by data store events and by direct calls from the owner. The
 * constructor subscribes to those store events and Dispose unsubscribes them, then destroys the
 * GameObject. changeVisible decides rendering from the phase and down flags and shows the
 * invincible mark. Hide buffs arrive per source (skill, ability, item, area) into separate
 * BuffValue records. RenewInvisibleEffect merges those records with the last reported distance: it
 * toggles rendering for enemies, and sets the invincible mark for everyone else.
 */
using System;
using UnityEngine;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

public class BattlePlayerUnitNamePlate : IDisposable {
    /// <summary>
    /// Hide values from one buff source. The checks OR the four records together, so one source is
    /// enough to hide. The plate hides when the distance is at most the in-range value or at least
    /// the out-range value; float.MaxValue makes the out-range test never match a finite distance.
    /// </summary>
    public class BuffValue {
        public bool Stealth { get; set; }
        public bool HideNamePlate { get; set; }
        public float EfectiveDistanceInRange { get; set; }
        public float EffectiveDistanceOutRange { get; set; } = float.MaxValue;
        public float ExtraReviveStealthTime { get; set; }

        public BuffValue() {
            HideNamePlate = false;
            EfectiveDistanceInRange = 0f;
            EffectiveDistanceOutRange = float.MaxValue;
            ExtraReviveStealthTime = 0f;
        }
    }

    IGameMainDataStores gameMainDataStores = null;

	GameObject nameGameObject = null;
	ChaseGame.PlayerCharaName playerCharaName = null;
    /// <summary>
    /// Member of the client player, not of this plate's entry, so role and team shown here follow
    /// the client. It stays null when there is no client player.
    /// </summary>
    IBattleTeamMember battleTeamMember = null;
    IChainScoreStore chainScoreStore = null;
    IPlayerKeyPowerStore playerKeyPowerStore = null;

    BuffValue skillBuffValue = null;
    BuffValue abilityBuffValue = null;
    BuffValue itemBuffValue = null;
    BuffValue areaBuffValue  = null;
    public GameObject NameGameObject { get { return nameGameObject; } }

    bool _isCharging = false;
    bool _isEnable = false;
    bool _isInvincible = false;
    bool _isPhaseOk = false;
    bool _isDown = false;
    bool _isHidden = false;
    /// <summary>
    /// Player entry this plate belongs to; events carrying other entry numbers are ignored.
    /// </summary>
    int entryNumber = Int32.MinValue;
    private const float ReviveStealthTime = 5f;
    /// <summary>
    /// Seconds added to ReviveStealthTime, summed from ability, skill and item only; area values do
    /// not contribute. Example: skill 1.5 plus item 0.5 gives 2, so the hidden timer runs 7
    /// seconds.
    /// </summary>
    float ExtraReviveStealthTime {
        get {
            return   abilityBuffValue.ExtraReviveStealthTime 
                   + skillBuffValue.ExtraReviveStealthTime 
                   + itemBuffValue.ExtraReviveStealthTime;
        }
    }
    /// <summary>
    /// Counts overlapping activations so the area effect starts on the first and stops only when
    /// the last one ends.
    /// </summary>
    int countKururuSkill = 0;
    /// <summary>
    /// Negative means no distance has been reported yet, which makes the distance-based hide checks
    /// return false.
    /// </summary>
    float _distance = -1f;

    public BattlePlayerUnitNamePlate(int en, GameObject goName, bool isFriend, string name, IGameMainDataStores iGameMainDataStores) {
        entryNumber = en;
        gameMainDataStores = iGameMainDataStores;
        int clientPlayerEntryNumber = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        // A negative client entry number skips the role, chain and key power subscriptions;
        // handlers that test battleTeamMember then do nothing.
        if (0 <= clientPlayerEntryNumber) {
            battleTeamMember = gameMainDataStores.BattleTeamStore.Member(clientPlayerEntryNumber);
            battleTeamMember.OnChangeRole += onChangeRole;
            chainScoreStore = gameMainDataStores.ChainScoreStore;
            chainScoreStore.OnChange += OnChangeChain;
            playerKeyPowerStore = gameMainDataStores.PlayerKeyPowerStore;
            playerKeyPowerStore.OnChargeEnabled += onChangeEnable;
            playerKeyPowerStore.OnChangingKeyPower += onChangeKeyPower;
        }

        nameGameObject = goName;
        playerCharaName = goName.GetComponentInChildren<ChaseGame.PlayerCharaName>();
        // Initialize runs before the role, shoe and dash setters below.
        playerCharaName.Initialize(isFriend, name, null);
        if (null != battleTeamMember) {
            playerCharaName.SetRole(battleTeamMember.Role == ChaseGame.GameConstants.Role.Getter ? ChaseGame.GameConstants.Role.Getter : ChaseGame.GameConstants.Role.Chaser);
        }
        playerCharaName.SetSpeedShoesCount(0);
        playerCharaName.DashEnergy = 150f;

        // The buff records are created before the hide buff and distance subscriptions, because
        // those handlers read them.
        skillBuffValue   = new BuffValue();
        abilityBuffValue = new BuffValue();
        itemBuffValue    = new BuffValue();
        areaBuffValue = new BuffValue();
        gameMainDataStores.AbilityDataStore.OnChangeClientPlayerAbilityGauge += playerCharaName.ChangeAbilityGauge;
        gameMainDataStores.MasterKeyStore.OnTeamIsFull += OnMasterKeyPowerFull;
        gameMainDataStores.RuleJudgements.ClientDanger.OnChangeDistanceBwClientAndTarget += OnChangeDistanceBwClientAndTarget;
        gameMainDataStores.BattleBuffEffectStore.OnChangeHideBuff += OnChangeHideBuff;
        gameMainDataStores.SakasamaDataStore.OnChangeRuleStatus += OnChangeRuleStatus;
        // The phase flag is still false here, so the plate starts out not rendered until
        // ChangePhase reports a playable phase.
        changeVisible();
    }

	/// <summary>
	/// Detaches every handler before nulling playerCharaName, so store events can no longer reach
	/// it; after this, callers must stop using the instance, since most methods dereference
	/// playerCharaName.
	/// </summary>
	public void Dispose() {
        if (null != battleTeamMember) {
            battleTeamMember.OnChangeRole -= onChangeRole;
            battleTeamMember = null;
        }

        if (null != chainScoreStore) {
            chainScoreStore.OnChange -= OnChangeChain;
            chainScoreStore = null;
        }

        if (null != playerKeyPowerStore) {
            playerKeyPowerStore.OnChargeEnabled -= onChangeEnable;
            playerKeyPowerStore.OnChangingKeyPower -= onChangeKeyPower;
            playerKeyPowerStore = null;
        }

        if (null != gameMainDataStores) {
            gameMainDataStores.MasterKeyStore.OnTeamIsFull -= OnMasterKeyPowerFull;
            gameMainDataStores.BattleBuffEffectStore.OnChangeHideBuff -= OnChangeHideBuff;
            gameMainDataStores.RuleJudgements.ClientDanger.OnChangeDistanceBwClientAndTarget -= OnChangeDistanceBwClientAndTarget;
            gameMainDataStores.SakasamaDataStore.OnChangeRuleStatus -= OnChangeRuleStatus;
        }

        gameMainDataStores.AbilityDataStore.OnChangeClientPlayerAbilityGauge -= playerCharaName.ChangeAbilityGauge;
        gameMainDataStores = null;
        playerCharaName = null;
        UnityEngine.GameObject.Destroy(nameGameObject);
        nameGameObject = null;
    }

    public void OnChangeCountSpeedShoes(int count) {
        playerCharaName.SetSpeedShoesCount(count);
    }

	public void OnChangeDashGauge(float energy) {
        playerCharaName.DashEnergy = energy;
    }

    /// <summary>
    /// Shown through changeVisible, which also reapplies rendering and any pending revive stealth.
    /// </summary>
    public void OnChangeInvincible(bool enabled) {
        _isInvincible = enabled;
        changeVisible();
    }

    /// <summary>
    /// The unique ability effects below apply only when this plate belongs to the client player.
    /// </summary>
    public void OnEffectMiyomiUniqueAbility() {
        int clientPlayerEntryNumber = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        if (0 <= clientPlayerEntryNumber && clientPlayerEntryNumber == entryNumber) {
            this.playerCharaName.OnEffectMiyomiUniqueAbility();
        }
    }

    public void OnEffectCursedSadakoUniqueAbility() {
        int clientPlayerEntryNumber = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        if (0 <= clientPlayerEntryNumber && clientPlayerEntryNumber == entryNumber) {
            playerCharaName.OnEffectSadakoUniqueAbility();
        }
    }

    public void OffEffectCursedSadakoUniqueAbility() {
        int clientPlayerEntryNumber = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        if (0 <= clientPlayerEntryNumber && clientPlayerEntryNumber == entryNumber) {
            playerCharaName.OffEffectSadakoUniqueAbility();
        }
    }

    public void OnEffectCursedKururuAmoreOverdose() {
        int clientPlayerEntryNumber = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        if (0 <= clientPlayerEntryNumber && clientPlayerEntryNumber == entryNumber) {
            countKururuSkill++;
            if (countKururuSkill == 1) {
                playerCharaName.OnEffectKururuUniqueSkillArea();
            }
        }
    }

    /// <summary>
    /// The counter is clamped at zero, so an unmatched Off still sends the off call without going
    /// negative.
    /// </summary>
    public void OffEffectCursedKururuAmoreOverdose() {
        int clientPlayerEntryNumber = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        if (0 <= clientPlayerEntryNumber && clientPlayerEntryNumber == entryNumber) {
            if (0 < countKururuSkill) {
                countKururuSkill--;
            }
            if (countKururuSkill <= 0) {
                playerCharaName.OffEffectKururuUniqueSkillArea();
            }
        }
    }

    public void OnEffectStun(bool isEnable) {
        playerCharaName.SetStun(isEnable);
    }

    /// <summary>
    /// Rendering is allowed only in Normal, OverTime, SuddenDeath and MatchMaking. Leaving them
    /// clears invincibility, so a stale mark is not shown when the plate returns.
    /// </summary>
    public void ChangePhase(GameMainPhaseDefine.Phase phase) {
        _isPhaseOk = phase == GameMainPhaseDefine.Phase.Normal || phase == GameMainPhaseDefine.Phase.OverTime || phase == GameMainPhaseDefine.Phase.SuddenDeath || phase == GameMainPhaseDefine.Phase.MatchMaking;
        if (!_isPhaseOk) {
            _isInvincible = false;
        }
        changeVisible();
    }

	public void ChangeDown(bool isDown) {
		_isDown = isDown;
        // Role comes from this plate's own entry here, unlike battleTeamMember.
        var hasMemberRoleGetter = (gameMainDataStores.BattleTeamStore.Member(entryNumber).Role == ChaseGame.GameConstants.Role.Getter);
        var isEnemy = gameMainDataStores.BattleTeamStore.IsEnemy(entryNumber);

        // A pending hidden timer is armed only for an enemy Getter that is up again in a playable
        // phase; changeVisible consumes it once.
        _isHidden = _isPhaseOk && !_isDown && hasMemberRoleGetter && isEnemy;
        // Any info prompt is cleared when the down state changes.
        playerCharaName.SetInfo(ChaseGame.PlayerCharaName.InfoType.None);
		changeVisible();
	}

    /// <summary>
    /// Shows the count and extra time of the client's team only.
    /// </summary>
    public void OnChangeChain(int countA, int countB, float teamAExtraTime, float teamBExtraTime) {
        if (battleTeamMember != null) {
            if (battleTeamMember.Team == BattleTeamDefs.EntryTeam.TeamA) {
                playerCharaName.SetChain(countA, teamAExtraTime);
            } else if (battleTeamMember.Team == BattleTeamDefs.EntryTeam.TeamB) {
                playerCharaName.SetChain(countB, teamBExtraTime);
            }
        }
    }

	/// <summary>
	/// RenderEnable is written, and logged, only when it differs. RenewInvisibleEffect also writes
	/// RenderEnable, so a later call here can set it back to visible.
	/// </summary>
	void changeVisible() {
		bool isVisible = (_isPhaseOk && !_isDown);
        if (playerCharaName.RenderEnable != isVisible) {
            Debug.Log(string.Format("{0} changeVisible en:{1} isPhaseOk:{2} isDown:{3} isInvincible:{4}", this.GetType(), entryNumber, _isPhaseOk, _isDown, _isInvincible));
            playerCharaName.RenderEnable = isVisible;
        }
        playerCharaName.SetInvincible(_isInvincible);
        // Consumes the one-shot hidden flag, starting a timer of ReviveStealthTime plus the buff
        // extras.
        if (_isHidden) {
            _isHidden = false;
            playerCharaName.SetHiddenWithTimer(ReviveStealthTime + this.ExtraReviveStealthTime);
        }
	}

    void onChangeRole(ChaseGame.GameConstants.Role befoRole, ChaseGame.GameConstants.Role afteRole) {
        // A zero timer clears any hidden timer before the new role is shown.
        playerCharaName.SetHiddenWithTimer(0f);
        playerCharaName.SetRole(afteRole == ChaseGame.GameConstants.Role.Getter ? ChaseGame.GameConstants.Role.Getter : ChaseGame.GameConstants.Role.Chaser);
    }

    void onChangeEnable(int en, bool enabled) {
        if (en == entryNumber) {
            _isEnable = enabled;
            // The key power charge prompt shows while charging is enabled for this entry and not
            // in progress. OnChargeStatus uses the same rule.
            playerCharaName.SetInfo(_isEnable && !_isCharging ? ChaseGame.PlayerCharaName.InfoType.KeyPowerCharge : ChaseGame.PlayerCharaName.InfoType.None);
        }
    }

    void onChangeKeyPower(int en, int oldPw, int newPw) {
        if (en == entryNumber) {
            playerCharaName.SetKeyPowerValue(newPw);
        }
    }

    void OnChangeRuleStatus(int type, float rate, ISakasamaDataStore.RULE_STATUS status) {
        // Only rule type 41 while ACTIVE is handled; its rate is forwarded as the required key
        // power.
        if (type == 41 && status == ISakasamaDataStore.RULE_STATUS.ACTIVE) {
            playerCharaName.SetRequireKeyPowerNum(rate);
        }
    }

    public void OnShutterSwitchEnable(bool enabled) {
        // Disabling sets None outright, whatever the key power prompt state was.
        playerCharaName.SetInfo(enabled ? ChaseGame.PlayerCharaName.InfoType.Shutter : ChaseGame.PlayerCharaName.InfoType.None);
    }

    public void OnChargeStatus(bool charging) {
        playerCharaName.SeyChargeStatus(charging);
        _isCharging = charging;
        playerCharaName.SetInfo(_isEnable && !_isCharging ? ChaseGame.PlayerCharaName.InfoType.KeyPowerCharge : ChaseGame.PlayerCharaName.InfoType.None);
    }

    public void OnMasterKeyPowerFull(BattleTeamDefs.EntryTeam team) {
        if (battleTeamMember == null) {
            return;
        }
        // Marks full only when the full team is the client's team.
        if (battleTeamMember.Team == team && playerCharaName != null) {
            playerCharaName.TeamKeyPowertFull = true;
        }
    }

    public void OnChangeDistanceBwClientAndTarget(int targetEntryNumber, float distance) {
        // Distances reported outside playable phases are dropped, so _distance keeps its last
        // playable value.
        if ((targetEntryNumber == this.entryNumber) && _isPhaseOk) {
            _distance = distance;
            RenewInvisibleEffect();
        }
    }

    void OnChangeHideBuff(ChaseGame.BattleBuffConstants.BuffSource source, ChaseGame.BattleBuffConstants.EffectHideType type, int target, float val) {
        if (target != this.entryNumber) {
            return;
        }

        // The record for the matching source is updated, then hiding is recomputed; an unlisted
        // source only triggers the recompute.
        if (source == ChaseGame.BattleBuffConstants.BuffSource.SKILL) {
            RenewSkillEffect(type, val);
        } else if (source == ChaseGame.BattleBuffConstants.BuffSource.ABILITY) {
            RenewAbilityEffect(type, val);
        } else if (source == ChaseGame.BattleBuffConstants.BuffSource.ITEM) {
            RenewItemEffect(type, val);
        } else if (source == ChaseGame.BattleBuffConstants.BuffSource.AREA) {
            RenewAreaEffect(type, val);
        }

        RenewInvisibleEffect();
    }

    void RenewInvisibleEffect() { 
        // Enemies are hidden outright by any hide or distance rule. For others, only unconditional
        // hides apply, shown as the invincible mark.
        if (gameMainDataStores.BattleTeamStore.IsEnemy(entryNumber)) {
            playerCharaName.RenderEnable = !IsHideEffectEnable() && !IsConditionalHideEffectEnable();
        }
        else {
            _isInvincible = IsHideEffectEnable();
            changeVisible();
        }
    }

    bool IsHideEffectEnable() {
        if (skillBuffValue.Stealth || itemBuffValue.Stealth || abilityBuffValue.Stealth || areaBuffValue.Stealth) {
            return true;
        }
        if (skillBuffValue.HideNamePlate || itemBuffValue.HideNamePlate || abilityBuffValue.HideNamePlate || areaBuffValue.HideNamePlate) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Example: a skill in-range of 3 with distance 2.5 hides; an item out-range of 20 with
    /// distance 25 hides; distance 10 with no range buffs set does not.
    /// </summary>
    bool IsConditionalHideEffectEnable() {
        if( _distance < 0.0f )
        {
            return false;
        }
        if (_distance <= skillBuffValue.EfectiveDistanceInRange 
        ||  _distance <= itemBuffValue.EfectiveDistanceInRange 
        ||  _distance <= abilityBuffValue.EfectiveDistanceInRange
        ||  _distance <= areaBuffValue.EfectiveDistanceInRange ) {
            return true;
        }
        if (_distance >= skillBuffValue.EffectiveDistanceOutRange 
        ||  _distance >= itemBuffValue.EffectiveDistanceOutRange 
        ||  _distance >= abilityBuffValue.EffectiveDistanceOutRange
        ||  _distance >= areaBuffValue.EffectiveDistanceOutRange ) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A value of zero or less turns an effect off. In-range is reset to -1, which the
    /// negative-distance guard already makes moot, and out-range is reset to MaxValue. Revive time
    /// is stored as given. The next three methods apply the same mapping to their own source.
    /// </summary>
    void RenewSkillEffect(ChaseGame.BattleBuffConstants.EffectHideType type, float val) {
        if (type == ChaseGame.BattleBuffConstants.EffectHideType.ALL_STEALTH) {
            skillBuffValue.Stealth = val > 0f;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.HIDE_NAME_PLATE) {
            skillBuffValue.HideNamePlate = val > 0f;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.HIDE_NAME_PLATE_INRANGE) {
            skillBuffValue.EfectiveDistanceInRange = val > 0f ? val : -1f;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.HIDE_NAME_PLATE_OUTRANGE) {
            skillBuffValue.EffectiveDistanceOutRange = val > 0f ? val : float.MaxValue;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.REVIVE_STEALTH_TIME) {
            skillBuffValue.ExtraReviveStealthTime = val;
        }
    }

    void RenewAbilityEffect(ChaseGame.BattleBuffConstants.EffectHideType type, float val) {
        if (type == ChaseGame.BattleBuffConstants.EffectHideType.ALL_STEALTH) {
            abilityBuffValue.Stealth = val > 0f;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.HIDE_NAME_PLATE) {
            abilityBuffValue.HideNamePlate = val > 0f;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.HIDE_NAME_PLATE_INRANGE) {
            abilityBuffValue.EfectiveDistanceInRange = val > 0f ? val : -1f;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.HIDE_NAME_PLATE_OUTRANGE) {
            abilityBuffValue.EffectiveDistanceOutRange = val > 0f ? val : float.MaxValue;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.REVIVE_STEALTH_TIME) {
            abilityBuffValue.ExtraReviveStealthTime = val;
        }
    }

    void RenewItemEffect(ChaseGame.BattleBuffConstants.EffectHideType type, float val) {
        if (type == ChaseGame.BattleBuffConstants.EffectHideType.ALL_STEALTH) {
            itemBuffValue.Stealth = val > 0f;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.HIDE_NAME_PLATE) {
            itemBuffValue.HideNamePlate = val > 0f;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.HIDE_NAME_PLATE_INRANGE) {
            itemBuffValue.EfectiveDistanceInRange = val > 0f ? val : -1f;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.HIDE_NAME_PLATE_OUTRANGE) {
            itemBuffValue.EffectiveDistanceOutRange = val > 0f ? val : float.MaxValue;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.REVIVE_STEALTH_TIME) {
            itemBuffValue.ExtraReviveStealthTime = val;
        }
    }

    void RenewAreaEffect(ChaseGame.BattleBuffConstants.EffectHideType type, float val) {
        if (type == ChaseGame.BattleBuffConstants.EffectHideType.ALL_STEALTH) {
            areaBuffValue.Stealth = val > 0f;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.HIDE_NAME_PLATE) {
            areaBuffValue.HideNamePlate = val > 0;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.HIDE_NAME_PLATE_INRANGE) {
            areaBuffValue.EfectiveDistanceInRange = val > 0f ? val : -1f;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.HIDE_NAME_PLATE_OUTRANGE) {
            areaBuffValue.EffectiveDistanceOutRange = val > 0f ? val : float.MaxValue;
        }
        else if (type == ChaseGame.BattleBuffConstants.EffectHideType.REVIVE_STEALTH_TIME) {
            areaBuffValue.ExtraReviveStealthTime = val;
        }
    }
}
