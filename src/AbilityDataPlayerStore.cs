/*
 * Holds one player's abilities: a unique ability and two common abilities built by SetAbility,
 * plus the relative abilities derived for each of them from master data, all gathered in
 * AbilityDataSetList. Once the shared data stores raise OnSetup, the store subscribes to battle,
 * phase, shutter, charge point, warp, key power, item and skill events. Each handler sets
 * CorrectRequirement on abilities whose requirement matches the event, usually only when this
 * player's entry number is the actor. Ability points are raised, scaled, spent or reset through
 * FluctuateAbilityPoint, applyAbilityEffect, ConsumeCostAbilityPoint and
 * RenewAbilityPointByActivateRelativeAbilityIndex, and fluctuation can be locked for a few
 * seconds. SetAbility must run before events arrive, because the handlers walk AbilityDataSetList.
 * AbilityDataSet keeps the state of each ability, its level-indexed value lookups and its point
 * arithmetic.
 */
using System;
using System.Collections.Generic;

using System.Threading.Tasks;
using System.Linq;

using UnityEngine;

using ChaseGame;

/// <summary>
/// プレイヤーの個人データの参照を集中するクラス群。
/// </summary>
public class AbilityDataPlayerStore
{
    /// <summary>
    /// Default lock length in seconds, used when LockFluctuateAbilityPoint is called without a
    /// duration.
    /// </summary>
    public const float LockFluctuateAbilityPointTime = 3.0f;
    /// <summary>
    /// Sentinel meaning no player slot has been assigned; SearchBPU returns null for it because -1
    /// fails its range check.
    /// </summary>
    public const int NonPlayerEntryNumber = -1;

    public int EntryNumber { get; private set; } = NonPlayerEntryNumber;
    public AbilityDataSet UniqueAbility { get; private set; }
    public AbilityDataSet CommonAbility1 { get; private set; }
    public AbilityDataSet CommonAbility2 { get; private set; }
    public List<AbilityDataSet> RelativeAbilityList { get; private set; }   // ユニーク/コモン能力から派生している関連能力
    /// <summary>
    /// After SetAbility the base abilities sit at indices 0, 1 and 2, followed by every relative
    /// ability in the order it was derived.
    /// </summary>
    public List<AbilityDataSet> AbilityDataSetList { get; private set; }   // 3つの基礎能力を含む全ての能力


    /// <summary>
    /// Source of every sub-store and rule judgement this class reads; the constructor subscribes to
    /// its OnSetup at once, so it must not be null.
    /// </summary>
    IGameMainDataStores gameMainDataStores;

    /// <summary>
    /// Set once the store events are attached, so unregistering only detaches handlers that were
    /// actually added.
    /// </summary>
    bool isSetUpGMDS = false;

    /// <summary>
    /// While true, FluctuateAbilityPoint returns without changing any point;
    /// LockFluctuateAbilityPoint sets it and its delayed task clears it.
    /// </summary>
    bool isLockFluctureAPByTimeErapsed = false;


    /// <summary>
    /// Only OnSetup is subscribed here; subscribing to the individual stores waits until the data
    /// stores raise that event.
    /// </summary>
    public AbilityDataPlayerStore(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        gameMainDataStores.OnSetup += RegisterEventAbilityRequiremet;
    }

    /// <summary>
    /// Rebuilds all abilities from scratch on each call. The three base abilities keep the default
    /// parent position None, and only relatives carry a parent slot, which decides how
    /// FluctuateAbilityPoint treats them.
    /// </summary>
    public void SetAbility(int entryNumber, int uAId, int cA1Id, int cA2Id, int uALv, int cA1Lv, int cA2Lv, AbilityParam uAParam, AbilityParam cA1Param, AbilityParam cA2Param)
    {
        EntryNumber = entryNumber;

        var iAJ = gameMainDataStores.RuleJudgements.AbilityJudgement;
        UniqueAbility = new AbilityDataSet(uAId, uALv, uAParam, GameConstants.AbilitySetPosition.Unique, iAJ);
        CommonAbility1 = new AbilityDataSet(cA1Id, cA1Lv, cA1Param, GameConstants.AbilitySetPosition.Common1, iAJ, GameConstants.AbilitySetPosition.None);
        CommonAbility2 = new AbilityDataSet(cA2Id, cA2Lv, cA2Param, GameConstants.AbilitySetPosition.Common2, iAJ, GameConstants.AbilitySetPosition.None);
        AbilityDataSetList = new List<AbilityDataSet>();
        AbilityDataSetList.Add(UniqueAbility);
        AbilityDataSetList.Add(CommonAbility1);
        AbilityDataSetList.Add(CommonAbility2);
        // Relatives are collected in their own list and appended afterwards, since adding to
        // AbilityDataSetList while the foreach enumerates it would throw. Derivation goes only one
        // level deep: relatives of relatives are not expanded.
        RelativeAbilityList = new List<AbilityDataSet>(); 
        foreach (var item in AbilityDataSetList)
        {
            setRelativeAbility(item);
        }
        foreach (var item in RelativeAbilityList)
        {
            AbilityDataSetList.Add(item);
        }
    }

    /// <summary>
    /// IDs of zero or below are empty slots, and IDs missing from master data are skipped. A
    /// duplicated ID yields two separate data sets.
    /// </summary>
    void setRelativeAbility(AbilityDataSet parentDataSet)
    {
        var iAJ = gameMainDataStores.RuleJudgements.AbilityJudgement;
        var abilityList = MasterDataManager.GetInstance().AbilityData.param;
        for (int i = 0; i < parentDataSet.Parameter.relativeAbilityId.Length; i++)
        {
            int abId = parentDataSet.Parameter.relativeAbilityId[i];
            if (abId > 0)
            {
                var param = abilityList.FirstOrDefault(x => x.abilityID == abId);
                if (param != null)
                {
                    // For example, a level 4 parent gives a level 4 relative when
                    // isSameParentLevel is set, and level 1 otherwise.
                    int level = param.isSameParentLevel ? parentDataSet.Level : 1;
                    var dataSet =
                        new AbilityDataSet(param.abilityID, level, param, GameConstants.AbilitySetPosition.Relative, iAJ, parentDataSet.AbilitySetPos);

                    parentDataSet.RelativeAbilities.Add(dataSet);
                    RelativeAbilityList.Add(dataSet);
                }
            }
        }
    }

    /// <summary>
    /// Calling this twice would subscribe every handler twice, so each event would then be handled
    /// twice.
    /// </summary>
    public void RegisterEventAbilityRequiremet()
    {
        var iBT = gameMainDataStores.BattleTeamStore;
        iBT.OnDown += OnDefeat;
        iBT.OnResetDown += OnRevive;

        var iMK = gameMainDataStores.MasterKeyStore;
        iMK.OnTeamIsFull += OnTeamIsFullKeyPower;

        var iPS = gameMainDataStores.PhaseStore;
        iPS.OnChange += OnChangePhase;

        var iS = gameMainDataStores.RuleJudgements.Shutter;
        iS.OnCloseShutter += OnCloseShutter;
        iS.OnCrushShutter += OnCrushShutter;

        var iCP = gameMainDataStores.RuleJudgements.ChargePoint;
        iCP.OnEnter += OnEnterChargePoint;
        iCP.OnLeave += OnLeaveChargePoint;

        var iWMS = gameMainDataStores.WarpPointMlapiStore;
        iWMS.ExecWarp += OnExecWarp;
		
        var iPKPS = gameMainDataStores.PlayerKeyPowerStore;
        iPKPS.OnGetKeyPower += OnGetKeyPower;
		
		var iB = gameMainDataStores.ItemDataStore;
		iB.OnChangeEffect += OnUseBattleItem;

        var iSD = gameMainDataStores.SkillDataStore;
        iSD.OnChange += OnPlaySkill;

        isSetUpGMDS = true;
    }

    /// <summary>
    /// Detaches from OnSetup even when setup never ran, so a later OnSetup no longer triggers
    /// registration.
    /// </summary>
    public void UnregisterEventAbilityRequiremet()
    {
        if (isSetUpGMDS)
        {
            var iBT = gameMainDataStores.BattleTeamStore;
            iBT.OnDown -= OnDefeat;
            iBT.OnResetDown -= OnRevive;

            var iMK = gameMainDataStores.MasterKeyStore;
            iMK.OnTeamIsFull -= OnTeamIsFullKeyPower;

            var iPS = gameMainDataStores.PhaseStore;
            iPS.OnChange -= OnChangePhase;

            var iS = gameMainDataStores.RuleJudgements.Shutter;
            iS.OnCloseShutter -= OnCloseShutter;
            iS.OnCrushShutter -= OnCrushShutter;

            var iCP = gameMainDataStores.RuleJudgements.ChargePoint;
            iCP.OnEnter -= OnEnterChargePoint;
            iCP.OnLeave -= OnLeaveChargePoint;

            var iWMS = gameMainDataStores.WarpPointMlapiStore;
            iWMS.ExecWarp -= OnExecWarp;
			
			var iPKPS = gameMainDataStores.PlayerKeyPowerStore;
			iPKPS.OnGetKeyPower -= OnGetKeyPower;
			
			var iB = gameMainDataStores.ItemDataStore;
			iB.OnChangeEffect -= OnUseBattleItem;
			
            var iSD = gameMainDataStores.SkillDataStore;
            iSD.OnChange -= OnPlaySkill;
        }

        var iGMDS = gameMainDataStores;
        iGMDS.OnSetup -= RegisterEventAbilityRequiremet;
    }


    /// <summary>
    /// 能力発動時の効果。発動後に能力ポイントのリセットが必要なものはtrueを返す。
    /// </summary>
    public bool applyAbilityEffect(GameConstants.AbilityEffectTargetParam param, AbilityDataSet dataSet)
    {
        // Every case except the relative-ability one reports true, including target parameters not
        // listed here.
        var result = true;
        switch (param)
        {
            case GameConstants.AbilityEffectTargetParam.AbilityPointAdditive:
            case GameConstants.AbilityEffectTargetParam.AbilityPointAdditivePerSecond:
                FluctuateAbilityPoint(dataSet);
                break;
            case GameConstants.AbilityEffectTargetParam.AbilityPointMultiple:
                FluctuateAbilityPoint(dataSet, true);
                break;
            case GameConstants.AbilityEffectTargetParam.ChangeAbilityPointByRelativeAbilities:
                // Here the result is whether the parent's point actually changed.
                result = RenewAbilityPointByActivateRelativeAbilityIndex(dataSet.AbilitySetPos);
                break;
        }
        return result;
    }



    /// <summary>
    /// サーバー側の能力データのトリガーを、カウントします。
    /// </summary>
    public void OnSeverUpdate()
    {
        // The list is null until SetAbility runs, so server ticks before then do nothing.
        if (AbilityDataSetList != null)
        {
            foreach (var it in AbilityDataSetList)
            {
                it?.FixedUpdateRemainTime();
            }
        }
    }

    /// <summary>
    /// 能力ポイントを増減させます。
    /// </summary>
    public void FluctuateAbilityPoint(AbilityDataSet dataSet, bool isMultiple = false)
    {
        if (isLockFluctureAPByTimeErapsed)
        {
            return;
        }
        // The target is chosen by the parent slot. Base abilities have parent None and hit the
        // default case, so only relative abilities move their parent's points.
        var ap = UniqueAbility;
        switch (dataSet.ParentAbilitySetPos)
        {
            case GameConstants.AbilitySetPosition.Unique:
                ap = UniqueAbility;
                break;
            case GameConstants.AbilitySetPosition.Common1:
                ap = CommonAbility1;
                break;
            case GameConstants.AbilitySetPosition.Common2:
                ap = CommonAbility2;
                break;
            default:
                return;
        }
        var effectVal = dataSet.GetEffectVal();
        if (dataSet.Parameter.targetParam == GameConstants.AbilityEffectTargetParam.AbilityPointAdditivePerSecond)
        {
            // Scales a per-second effect to this frame; an effect of 6 at a deltaTime of 0.02 adds
            // 0.12, which is about 6 per second over per-frame calls.
            effectVal *= Time.deltaTime;
        }
        if (isMultiple)
        {
            // For example, 40 points with an effect of 0.5 become 20. The result is always clamped
            // to the range from 0 to the parent's abilityPointMax.
            ap.AbilityPoint = Mathf.Clamp(ap.AbilityPoint * effectVal, 0.0f, ap.Parameter.abilityPointMax);
        }
        else
        {
            ap.AbilityPoint = Mathf.Clamp(ap.AbilityPoint + effectVal, 0.0f, ap.Parameter.abilityPointMax);
        }
    }


    /// <summary>
    /// 能力ポイントからコストを消費します。trueが返却されるときだけ、引数の能力が効果発動します。
    /// </summary>
    public bool ConsumeCostAbilityPoint(AbilityDataSet dataSet)
    {
        // The data set runs its own all-or-nothing cost check and deduction.
        return dataSet.ConsumeCostAbilityPoint();
    }


    public void LockFluctuateAbilityPoint(float duration = LockFluctuateAbilityPointTime)
    {
        // A call made while already locked is ignored, so it does not extend the running lock.
        if (!isLockFluctureAPByTimeErapsed)
        {
            isLockFluctureAPByTimeErapsed = true;
            // The task is not awaited, so this returns at once and the flag clears later on the
            // task's continuation.
            autoUnlockFluctuateAbilityPoint(duration);
        }
    }


    async Task autoUnlockFluctuateAbilityPoint(float durationSec)
    {
        // The duration is cast to int before multiplying, so fractions are dropped: 3.0 gives 3000
        // ms and 2.5 gives 2000 ms.
        await Task.Delay((int)durationSec * 1000);
        isLockFluctureAPByTimeErapsed = false;
    }


    /// <summary>
    /// 引数の順に対応した、プレーヤー能力を返す。
    /// </summary>
    /// <param name="abilityPos"></param>
    public AbilityDataSet GetAbilityDataSet(int abilityPos)
    {
        // Indices 0 to 2 follow the base abilities' order in AbilityDataSetList; any other index,
        // relative ones included, yields null.
        switch (abilityPos)
        {
            case 0:
                return UniqueAbility;
            case 1:
                return CommonAbility1;
            case 2:
                return CommonAbility2;
            default:
                return null;;
        }
    }
    /// <summary>
    /// 引数の配置位置に対応した、プレーヤー能力を返す。
    /// </summary>
    public AbilityDataSet GetAbilityDataSet(GameConstants.AbilitySetPosition setPos)
    {
        // Relative and None have no single data set and yield null.
        switch (setPos)
        {
            case GameConstants.AbilitySetPosition.Unique:
                return UniqueAbility;
            case GameConstants.AbilitySetPosition.Common1:
                return CommonAbility1;
            case GameConstants.AbilitySetPosition.Common2:
                return CommonAbility2;
            default:
                return null; ;
        }
    }


    //以下、能力達成条件を判定するイベント
    /// <summary>
    /// チーム撃破記録で、条件に合えば能力達成条件を判定する。
    /// </summary>
    void OnDefeat(int killer, int target, int remain)
    {
        // Units are resolved by entry number; self is used only for the team comparison.
        var self = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(this.EntryNumber);
        var kill = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(killer);
        var death = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(target);
        // Every matching requirement is overwritten with true or false on each defeat, so an
        // earlier true can be cleared by a later defeat that involves someone else.
        foreach (var item in AbilityDataSetList)
        {
            switch (item.Parameter.requirement)
            {
                case GameConstants.AbilityRequirement.DefeatEnemy:
                    item.CorrectRequirement = (kill.EntryNumber == this.EntryNumber);
                    break;
                case GameConstants.AbilityRequirement.Defeated:
                    item.CorrectRequirement = (death.EntryNumber == this.EntryNumber);
                    break;
                case GameConstants.AbilityRequirement.DefeatFriend:
                    // True when the victim is another player on this player's team.
                    item.CorrectRequirement = (death.EntryNumber != this.EntryNumber && death.TeamMember.Team == self.TeamMember.Team);
                    break;
                case GameConstants.AbilityRequirement.DefeatHito:
                    // True when the victim is another player whose role is Getter, whichever team
                    // that player is on.
                    item.CorrectRequirement = (death.EntryNumber != this.EntryNumber && death.TeamMember.Role == GameConstants.Role.Getter);
                    break;
            }
        }
    }

    /// <summary>
    /// 復帰記録で、条件に合えば能力達成条件を判定する。
    /// </summary>
    void OnRevive(int targetEntryNumber)
    {
        var self = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(EntryNumber);
        foreach (var item in AbilityDataSetList)
        {
            if (item.Parameter.requirement == GameConstants.AbilityRequirement.Revive)
            {
                // Any revive overwrites the flag, so it is true only when the revived entry is
                // this player.
                item.CorrectRequirement = (self.EntryNumber == targetEntryNumber);
            }
        }
    }

    /// <summary>
    /// フェイズの遷移情報で、条件に合えば能力達成条件を判定する。
    /// </summary>
    /// <param name="fromP"></param>
    /// <param name="toP"></param>
    void OnChangePhase(GameMainPhaseDefine.Phase fromP, GameMainPhaseDefine.Phase toP)
    {
        if (AbilityDataSetList != null && 0 < AbilityDataSetList.Count())
        {
            foreach (var item in AbilityDataSetList)
            {
                switch (item.Parameter.requirement)
                {
                    case GameConstants.AbilityRequirement.GameStart:
                        // True only on entering EntryDemoExit; any other transition sets it to
                        // false.
                        item.CorrectRequirement = (toP == GameMainPhaseDefine.Phase.EntryDemoExit);
                        break;
                    case GameConstants.AbilityRequirement.RoleChange:
                        item.CorrectRequirement = (toP == GameMainPhaseDefine.Phase.EntryDemoExit || toP == GameMainPhaseDefine.Phase.RoleChangeExit);
                        break;
                    case GameConstants.AbilityRequirement.RoleChangeProbability:
                        if (toP == GameMainPhaseDefine.Phase.EntryDemoExit ||
                            toP == GameMainPhaseDefine.Phase.RoleChangeExit)
                        {
                            // Random.Range with int arguments excludes the maximum, so the roll is
                            // 0 to 99. A requirement value of 30 succeeds on rolls 0 to 30, which
                            // is 31 out of 100.
                            item.CorrectRequirement = item.GetRequirementVal() >= UnityEngine.Random.Range(0, 100);
                        }
                        else
                        {
                            item.CorrectRequirement = false;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    void OnTeamIsFullKeyPower(BattleTeamDefs.EntryTeam team)
    {
        // Unlike the defeat, revive and phase handlers, this one and the handlers below only ever
        // set flags to true.
        var bpu = SearchBPU();
        // OpenGoal is met when a team other than this player's own team fills up.
        if (bpu != null && bpu.TeamMember.Team != team)
        {
            foreach (var item in AbilityDataSetList)
            {
                if (item.Parameter.requirement == GameConstants.AbilityRequirement.OpenGoal)
                {
                    item.CorrectRequirement = true;
                }
            }
        }
    }

    void OnCloseShutter(int actEntryNumber, ISwitchedShutter shutter)
    {
        var bpu = SearchBPU();
        if (bpu != null && bpu.EntryNumber == actEntryNumber)
        {
            foreach (var item in AbilityDataSetList)
            {
                // ExecGimmik is met both by closing a shutter and by a warp.
                if (item.Parameter.requirement == GameConstants.AbilityRequirement.CloseShutter ||
                    item.Parameter.requirement == GameConstants.AbilityRequirement.ExecGimmik)
                {
                    item.CorrectRequirement = true;
                }
            }
        }
    }
    void OnCrushShutter(int actEntryNumber, ISwitchedShutter shutter)
    {
        var bpu = SearchBPU();
        if (bpu != null && bpu.EntryNumber == actEntryNumber)
        {
            foreach (var item in AbilityDataSetList)
            {
                if (item.Parameter.requirement == GameConstants.AbilityRequirement.CrushShutter)
                {
                    item.CorrectRequirement = true;
                }
            }
        }
    }

    void OnEnterChargePoint(int actEntryNumber, int chargePointId)
    {
        var bpu = SearchBPU();
        if (bpu != null && bpu.EntryNumber == actEntryNumber)
        {
            foreach (var item in AbilityDataSetList)
            {
                if (item.Parameter.requirement == GameConstants.AbilityRequirement.EnterChargePoint)
                {
                    item.CorrectRequirement = true;
                }
            }
        }
    }
    void OnLeaveChargePoint(int actEntryNumber)
    {
        var bpu = SearchBPU();
        if (bpu != null && bpu.EntryNumber == actEntryNumber)
        {
            foreach (var item in AbilityDataSetList)
            {
                if (item.Parameter.requirement == GameConstants.AbilityRequirement.LeaveChargePoint)
                {
                    item.CorrectRequirement = true;
                }
            }
        }
    }

    void OnPlaySkill(int aID, int actEntryNumber, SkillDataParam param, int level, bool enable)
    {
        // Disabled skill events are ignored before any lookup.
        if (!enable)
        {
            return;
        }
        var bpu = SearchBPU();
        if (bpu != null && bpu.EntryNumber == actEntryNumber)
        {
            foreach (var item in AbilityDataSetList)
            {
                if (item.Parameter.requirement == GameConstants.AbilityRequirement.UseSkill)
                {
                    item.CorrectRequirement = true;
                }
            }
            // A skill whose ID is 14 also meets ExecWarp requirements, on top of UseSkill.
            if (param.skillID == 14)
            {
                foreach (var item in AbilityDataSetList)
                {
                    if (item.Parameter.requirement == GameConstants.AbilityRequirement.ExecWarp)
                    {
                        item.CorrectRequirement = true;
                    }
                }
            }
        }
    }

    void OnUseBattleItem(int entryNumber, int itemId, bool enable)
    {
        var bpu = SearchBPU();
		// Item effect events with enable false do not count.
		if ((bpu != null && bpu.EntryNumber == entryNumber) && enable)
        {
            foreach (var item in AbilityDataSetList)
            {
                if (item.Parameter.requirement == GameConstants.AbilityRequirement.UseBattleItem)
                {
                    item.CorrectRequirement = true;
                }
            }
        }
    }

    void OnExecWarp(int actEntryNumber, Transform transform)
    {
        var bpu = SearchBPU();
        if (bpu != null && bpu.EntryNumber == actEntryNumber)
        {
            foreach (var item in AbilityDataSetList)
            {
                // One warp can meet all three requirement kinds at once.
                if (item.Parameter.requirement == GameConstants.AbilityRequirement.ExecWarp ||
                    item.Parameter.requirement == GameConstants.AbilityRequirement.ExecWarpPoint || 
                    item.Parameter.requirement == GameConstants.AbilityRequirement.ExecGimmik)
                {
                    item.CorrectRequirement = true;
                }
            }
        }
    }

    void OnGetKeyPower(int actEntryNumber)
	{
		var bpu = SearchBPU();
        if (bpu != null && bpu.EntryNumber == actEntryNumber)
        {
            foreach (var item in AbilityDataSetList)
            {
                if (item.Parameter.requirement == GameConstants.AbilityRequirement.GetKeyPower)
                {
                    item.CorrectRequirement = true;
                }
            }
        }
	}


    /// <summary>
    /// ターゲットとなる能力のアイコンのスロット配置位置（Unique, Common1, Common2, 上記ではない値）指定して、
    /// プレイヤーのアバター上のターゲット能力の関連能力について、発動している状態を判定します。
    /// 係数の配分を能力ポイントに反映させ、値に変化があればtrueを返します。
    /// </summary>
    public bool RenewAbilityPointByActivateRelativeAbilityIndex(GameConstants.AbilitySetPosition position)
    {
        // A slot with no base ability returns false and changes nothing.
        var self = GetAbilityDataSet(position);
        if (self == null)
        {
            return false;
        }
        // Only positive IDs are kept, in their original order; the index in this array decides the
        // coefficient.
        var RelativeAbIds = self.Parameter.relativeAbilityId.Where(x => x > 0).ToArray();
        // A deferred query over the data sets whose parent is the given slot, in list order.
        var abiliyList =
            from item in AbilityDataSetList
            where item.ParentAbilitySetPos == position
            select item;
        var currentAP = self.AbilityPoint;
        if (abiliyList == null || abiliyList == null)
        {
            self.SetAbilityPoint(0);
            return currentAP != self.AbilityPoint;
        }
        // The first relative in list order whose timing requirement is met and whose ID is listed
        // wins. With 4 IDs, a match at i = 1 gives 2 / 4 = 0.5, setting the point to half the
        // maximum.
        foreach (var item in abiliyList)
        {
            if (item.IsTimingRequirementCollected)
            {
                for (int i = 0; i < RelativeAbIds.Length; i++)
                {
                    if (RelativeAbIds[i] == item.ID)
                    {
                        var coefficient = (i + 1f) / RelativeAbIds.Length;
                        self.SetAbilityPoint(coefficient);
                        return currentAP != self.AbilityPoint;
                    }
                }
            }
        }
        // No active relative resets the parent's point to zero.
        self.SetAbilityPoint(0);

        return currentAP != self.AbilityPoint;
    }


    /// <summary>
    /// Returns null instead of throwing when the stores or units are missing, or when EntryNumber
    /// is out of range, the -1 sentinel included.
    /// </summary>
    IBattlePlayerUnit SearchBPU()
    {
        if (gameMainDataStores == null || gameMainDataStores.BattlePlayerUnitRoot == null)
        {
            return null;
        }
        var bpus = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        if (bpus == null || !(0 <= EntryNumber && EntryNumber < bpus.Length))
        {
            return null;
        }
        return bpus[EntryNumber];
    }
}



//ローカル側で必要な能力のデータ構成
public class AbilityDataSet : 
    IJudgeAbilityDataSet,
    IAbilityDataSet
{
    /// <summary>
    /// Per-ability state for one base or relative ability; the player store reads its flags and
    /// points and changes them.
    /// </summary>
    public bool Enable { get; set; }
    public int ID { get; set; }
    public int Level { get; set; }
    public List<int> JudgeParamIntList { get; set; }
    public List<float> JudgeParamFloatList { get; set; }
    /// <summary>
    /// The slot this ability occupies: Unique, Common1, Common2 or Relative.
    /// </summary>
    public GameConstants.AbilitySetPosition AbilitySetPos { get; private set; }
    /// <summary>
    /// None for base abilities; for relatives, the slot of the base ability they derive from.
    /// </summary>
    public GameConstants.AbilitySetPosition ParentAbilitySetPos { get; private set; }


    public AbilityParam Parameter { get; set; }
    public float EffectRemainTime { get; set; }      // 残り効果時間。
    public bool[] EffectTarget { get; set; }

    public float AbilityPoint { get; set; }                       // 現在能力が使用できる程度の総量
    /// <summary>
    /// Share of the maximum held, for example 30 of 120 gives 0.25. A maximum of zero or below
    /// reports 1.
    /// </summary>
    public float AbilityPointRate
    {
        get
        {
            if (Parameter.abilityPointMax <= 0)
            {
                return 1f;
            }
            return AbilityPoint / Parameter.abilityPointMax;
        }
    }


    /// <summary>
    /// Written by the player store's event handlers when this ability's requirement is met by an
    /// event.
    /// </summary>
    public bool CorrectRequirement { get; set; }
    /// <summary>
    /// Read by RenewAbilityPointByActivateRelativeAbilityIndex to pick the active relative ability.
    /// </summary>
    public bool IsTimingRequirementCollected { get; set; }

    /// <summary>
    /// 達成条件を判定する処理。
    /// </summary>
    public Func<int, IJudgeAbilityDataSet, bool> JudgeTimingRequirementFunc { get; private set; }

    /// <summary>
    /// Filled by the player store with the data sets derived from this ability.
    /// </summary>
    public List<AbilityDataSet> RelativeAbilities { get; set; }



    public AbilityDataSet(
        int id, 
        int level,
        AbilityParam param, 
        GameConstants.AbilitySetPosition position,
        IAbilityJudgement iAJ = null,
        GameConstants.AbilitySetPosition parentPosition = GameConstants.AbilitySetPosition.None)
    {
        Enable = true;
        ID = id;
        Level = level;
        Parameter = param;
        AbilitySetPos = position;
        ParentAbilitySetPos = parentPosition;
        // -1 means no effect is running; FixedUpdateRemainTime only counts down positive values.
        EffectRemainTime = -1f;
        // Starts at the master default, or -1 when no parameter row is given.
        AbilityPoint = param != null ? param.defaultAbilityPoint : -1f;
        CorrectRequirement = false;
        JudgeParamIntList = new List<int>();
        JudgeParamFloatList = new List<float>();
        // Six effect target flags, all cleared below.
        EffectTarget = new bool[6];
        RelativeAbilities = new List<AbilityDataSet>();
        for (int i = 0; i < EffectTarget.Length; i++)
        {
            EffectTarget[i] = false;
        }
        SetCheckCollectRequirementFunc(iAJ, Parameter.requirement);
    }

    /// <summary>
    /// A null judgement leaves the current function unchanged, which for a new instance means null.
    /// </summary>
    public void SetCheckCollectRequirementFunc(IAbilityJudgement iAJ, GameConstants.AbilityRequirement requirement)
    {
        if (iAJ != null)
        { 
            JudgeTimingRequirementFunc = iAJ.GetJudgeFunc(requirement);
        }
    }


    public float GetEffectVal()
    {
        var val = 0f;
        if (Parameter != null && Parameter.effectVal != null && 0 < Parameter.effectVal.Count())
        {
            // Levels 1 to 6 map to indices 0 to 5, so level 3 reads effectVal[2]; any level
            // outside that range falls back to index 0. An empty or missing array gives 0.
            if (0 < Level && Level <= 6)
            {
                val = Parameter.effectVal[Level - 1];
            }
            else
            {
                val = Parameter.effectVal[0];
            }
        }
        return val;
    }

    /// <summary>
    /// Same level-to-index lookup as GetEffectVal, applied to the requirement values.
    /// </summary>
    public float GetRequirementVal()
    {
        var val = 0f;
        var vals = Parameter.effectRequirementVal;
        if (Parameter != null && vals != null && 0 < vals.Count())
        {
            if (0 < Level && Level <= 6)
            {
                val = vals[Level - 1];
            }
            else
            {
                val = vals[0];
            }
        }
        return val;
    }

    /// <summary>
    /// Same level-to-index lookup, applied to the effective times.
    /// </summary>
    public float GetEffectiveTime()
    {
        var val = 0f;
        var vals = Parameter.effectiveTimes;  
        if (Parameter != null && vals != null && 0 < vals.Count())
        {
            if (0 < Level && Level <= 6)
            {
                val = vals[Level - 1];
            }
            else
            {
                val = vals[0];
            }
        }
        return val;
    }


    public void FixedUpdateRemainTime()
    {
        // Countdown stops once the time reaches zero or below, and the idle value -1 is left as it
        // is.
        if (EffectRemainTime > 0)
        {
            EffectRemainTime -= Time.deltaTime;
        }
    }


    public bool ConsumeCostAbilityPoint() 
    {
        var isSuccess = false;
        // A cost flagged as time-based is scaled by this frame's deltaTime, so a cost of 10 costs
        // about 10 per second over per-frame calls.
        var cost = !Parameter.isCostMultiplyTime
            ? 
            Parameter.cost
            :
            Parameter.cost * Time.deltaTime;

        // All or nothing: with 10 points and a cost of 12 it returns false and the points stay
        // unchanged.
        if (cost <= AbilityPoint)
        {
            isSuccess = true;
            AbilityPoint = Mathf.Clamp(AbilityPoint - cost, 0.0f, Parameter.abilityPointMax);
        }
        return isSuccess;
    }

    /// <summary>
    /// Same check with a caller-supplied cost, scaled by deltaTime when isPerSeconds is set.
    /// </summary>
    public bool ConsumeCostAbilityPoint(float costVal, bool isPerSeconds) 
    {
        var isSuccess = false;
        costVal = isPerSeconds ? costVal * Time.deltaTime : costVal;
        if (costVal <= AbilityPoint)
        {
            isSuccess = true;
            AbilityPoint = Mathf.Clamp(AbilityPoint - costVal, 0.0f, Parameter.abilityPointMax);
        }
        return isSuccess;
    }

    public void SetAbilityPoint(float rate)
    {
        // The rate is clamped first, so 1.5 gives the full maximum and -0.2 gives 0; a rate of
        // 0.25 on a maximum of 200 gives 50.
        var applyRate = Mathf.Clamp(rate, 0f, 1f);
        var applyAP = Parameter.abilityPointMax * applyRate;
        AbilityPoint = Mathf.Clamp(applyAP, 0, Parameter.abilityPointMax);
    }
}
