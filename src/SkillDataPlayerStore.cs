/*
 * Tracks one player's two special-skill gauges, unique and common, each held between 0 and 100,
 * together with the skill activations that spent them, keyed by activation id. The server changes
 * gauges through OnRecoverEnergy, OnConsumeEnergy and GaugeUse and writes the state into a sync
 * message with CollectActiveSkills. Clients overwrite their gauges from that message with
 * ClientApplyGauges and end activations missing from it through ClientDeactiveId. Recovery,
 * consumption, server-side use and client sync each record whether every gauge could pay for its
 * skill before the change and compare afterwards; only a flip updates CanUse and calls
 * onChangeEnough. SetSkill must run before gauges mean anything: until then no skill data is set,
 * no gauge counts as enough and the current skill cannot be switched. An activation is recorded by
 * GaugeUse, started by Activate and removed by Finish or ForceFinish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ChaseGame;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

/// <summary>
/// プレイヤーの必殺技情報管理
/// </summary>
public class SkillDataPlayerStore : IDisposable
{
    /// <summary>
    /// Holds one gauge: its skill kind, the skill data and level it is paired with, the energy that
    /// Recover and Consume keep within 0 to 100, a cost multiplier, and the CanUse flag the outer
    /// class maintains.
    /// </summary>
    private class SkillGaugeSet
    {

        private float _energy = 0.0f;

        public SkillGaugeSet(GameConstants.Skill skill)
        {
            Skill = skill;
        }

        public GameConstants.Skill Skill
        {
            get; protected set;
        }

        public SkillDataParam SkillParam
        {
            get; set;
        }

        public int SkillLevel
        {
            get; set;
        }

        public float Energy
        {
            get
            {
                return this._energy;
            }

            private set
            {
                this._energy = value;
            }
        }

        /// <summary>
        /// Adds dt while energy is below 100 and caps at 100; onMax runs before onChange and only
        /// on the call that reaches the cap. For example, 99.5 plus 1 gives 100 and fires both,
        /// while a full gauge returns with neither. dt is added unchanged.
        /// </summary>
        public void Recover(float dt, Action onChange, Action onMax)
        {
            if (this.Energy < 100.0f)
            {
                this.Energy += dt;
                if (100.0f <= this.Energy)
                {
                    this.Energy = 100.0f;
                    if (onMax != null)
                    {
                        onMax();
                    }
                }

                if (onChange != null)
                {
                    onChange();
                }
            }
        }

        /// <summary>
        /// Subtracts dt while energy is above 0 and floors at 0, so 0.3 minus 1 gives 0; onChange
        /// fires whenever a subtraction happened, and an empty gauge is left alone with no
        /// callback.
        /// </summary>
        public void Consume(float dt, Action onChange)
        {
            if (this.Energy > 0.0f)
            {
                this.Energy -= dt;
                if (this.Energy <= 0.0f)
                {
                    this.Energy = 0.0f;
                }
                if (onChange != null)
                {
                    onChange();
                }
            }
        }
        /// <summary>
        /// Multiplier on the skill cost, used both by Use and by the outer enough check;
        /// RenewAbilityBuff keeps it between 0.8 and 2.0.
        /// </summary>
        public float ConsumeRate
        {
            get; set;
        } = 1.0f;
        /// <summary>
        /// Written only by the outer setGaugeUseEnabled when an enough-state flip is detected, so a
        /// new set starts with false.
        /// </summary>
        public bool CanUse
        {
            get; set;
        }

        /// <summary>
        /// Deducts cost times ConsumeRate with no clamp and no callbacks; for example, cost 50 at
        /// rate 0.8 removes 40. Callers report the change themselves. SkillParam must be set.
        /// </summary>
        public void Use()
        {
            float consumeVal = this.SkillParam.GetCost(this.SkillLevel) * this.ConsumeRate;
            this.Energy -= consumeVal;
        }

        /// <summary>
        /// Client-side overwrite with a synced value. A value approximately equal to the current
        /// one is ignored; otherwise onMax fires when the new value is about 100, then onChange, so
        /// going from 95 to 100 fires both.
        /// </summary>
        public void ClientApply(float val, Action onChange, Action onMax)
        {
            if (!Mathf.Approximately(this.Energy, val))
            {
                this.Energy = val;
                if (Mathf.Approximately(this.Energy, 100.0f))
                {
                    if (onMax != null)
                    {
                        onMax();
                    }
                }

                if (onChange != null)
                {
                    onChange();
                }
            }
        }
    }

    private SkillGaugeSet commonSkillSet
    {
        get; set;
    }

    private SkillGaugeSet uniqueSkillSet
    {
        get; set;
    }

    /// <summary>
    /// Always points at one of the two sets above, so it has to be reassigned whenever SetSkill
    /// replaces them.
    /// </summary>
    private SkillGaugeSet currentSkillSet
    {
        get; set;
    }

    public GameConstants.Skill CurrentSkill
    {
        get
        {
            return this.currentSkillSet.Skill;
        }
    }
    public SkillDataParam CurrentSkillParam
    {
        get
        {
            return this.currentSkillSet.SkillParam;
        }
    }
    public SkillDataParam CommonSkillParam
    {
        get
        {
            return this.commonSkillSet.SkillParam;
        }
    }
    public SkillDataParam UniqueSkillParam
    {
        get
        {
            return this.uniqueSkillSet.SkillParam;
        }
    }

    public int CurrentSkillLevel
    {
        get
        {
            return this.currentSkillSet.SkillLevel;
        }
    }
    public int CommonSkillLevel
    {
        get
        {
            return this.commonSkillSet.SkillLevel;
        }
    }
    public int UniqueSkillLevel
    {
        get
        {
            return this.uniqueSkillSet.SkillLevel;
        }
    }

    public float RecoveryRate
    {
        get; set;
    }=1f;

    public float SakasamaRuleRecoveryRate
    {
        get; set;
    } = 1.0f;

    public float SakasamaRuleConsumeRate
    {
        get; set;
    } = 1.0f;

    public float StealSkillGaugeVal
    {
        get; set;
    }

    /// <summary>
    /// Activations keyed by activation id; GaugeUse adds entries and Finish and ForceFinish remove
    /// them.
    /// </summary>
    private Dictionary<int, IPlayerSkill> activateDict = new Dictionary<int, IPlayerSkill>();

    private int[] collectGauges = new int[2];

    /// <summary>
    /// Passed as the first argument to the energy, enough and skill-change callbacks so that
    /// listeners can tell players apart.
    /// </summary>
    private int entryNumber;


    /// <summary>
    /// Written by the cached delegates below during OnRecoverEnergy and reset at the start of each
    /// pass.
    /// </summary>
    private bool changeEnergy;
    private bool maxTrigger;

    /// <summary>
    /// Created on the first OnRecoverEnergy and reused afterwards, so repeated recovery calls do
    /// not build new closures; Dispose clears them.
    /// </summary>
    private Action onChangeEnagy;
    private Action onMaxTrigger;


    const float DEFAULT_RATE = 1f;
    /// <summary>
    /// Both gauges start empty with no skill data, so nothing counts as enough and SetCurrentSkill
    /// does nothing until SetSkill is called.
    /// </summary>
    public SkillDataPlayerStore(int entryNumber)
    {
        this.entryNumber = entryNumber;
        this.uniqueSkillSet = new SkillGaugeSet(GameConstants.Skill.Unique);
        this.commonSkillSet = new SkillGaugeSet(GameConstants.Skill.Common);
        this.currentSkillSet = this.uniqueSkillSet;
    }

    /// <summary>
    /// Fills a sync message with the current skill, both gauges truncated to int (57.9 becomes 57),
    /// and one slot per activation in dictionary enumeration order.
    /// </summary>
    public void CollectActiveSkills(SkillSyncActives wsSkillSyncActives)
    {
        wsSkillSyncActives.CurrentSkill = this.currentSkillSet.Skill;
        wsSkillSyncActives.SkillGauges[0] = (int)this.uniqueSkillSet.Energy;
        wsSkillSyncActives.SkillGauges[1] = (int)this.commonSkillSet.Energy;

        // Only the enable flags are cleared; the other arrays keep old values in unused slots, so
        // readers should check SkillEnableIds first. Activations beyond the array length are
        // dropped.
        Array.Clear(wsSkillSyncActives.SkillEnableIds, 0, wsSkillSyncActives.SkillEnableIds.Length);
        if (0 < this.activateDict.Count)
        {
            foreach (var pair in this.activateDict.Select((item, index) => (item, index)))
            {
                var item = pair.item;
                var index = pair.index;

                if (index >= 0 && wsSkillSyncActives.SkillEnableIds.Length > index)
                {
                    wsSkillSyncActives.SkillEnableIds[index] = true;
                    wsSkillSyncActives.SkillActiveIds[index] = item.Key;
                    wsSkillSyncActives.SkillStates[index] = item.Value.ActiveState;
                    // An activation counts as Unique when its skill data equals the unique set's
                    // data, and as Common otherwise.
                    wsSkillSyncActives.ActiveSkills[index] = (item.Value.SkillParam == this.UniqueSkillParam) ? (GameConstants.Skill.Unique) : (GameConstants.Skill.Common);
                }
            }
        }
    }

    public float CurrentSkillEnergy
    {
        get
        {
            return this.currentSkillSet.Energy;
        }
    }

    /// <summary>
    /// Disposes each tracked activation and drops the cached recovery delegates.
    /// </summary>
    public void Dispose()
    {
        foreach (var item in this.activateDict)
        {
            item.Value.Dispose();
        }

        this.onChangeEnagy = null;
        this.onMaxTrigger = null;
    }

    /// <summary>
    /// Replaces both gauge sets, so energy returns to 0, ConsumeRate to 1 and CanUse to false. A
    /// consume-rate buff applied earlier is lost and must be renewed after this call. Tracked
    /// activations are kept.
    /// </summary>
    public void SetSkill(SkillDataParam uniqueSkill, int uniqueSkillLevel,
        SkillDataParam commonSkill, int commonSkillLevel)
    {
        Debug.Log(string.Format("{0} en:{1} us:{2}/{3} cs:{4}/{5}",
            this.GetType(),
            this.entryNumber,
            uniqueSkill.name, uniqueSkillLevel,
            commonSkill.name, commonSkillLevel));

        this.uniqueSkillSet = new SkillGaugeSet(GameConstants.Skill.Unique)
        {
            SkillParam = uniqueSkill,
            SkillLevel = uniqueSkillLevel
        };

        this.commonSkillSet = new SkillGaugeSet(GameConstants.Skill.Common)
        {
            SkillParam = commonSkill,
            SkillLevel = commonSkillLevel
        };

        this.currentSkillSet = this.uniqueSkillSet;

        this.SetCurrentSkill(GameConstants.Skill.Unique, null);
    }

    public void ResetCurrentSkill()
    {
        this.currentSkillSet = this.uniqueSkillSet;
        this.SetCurrentSkill(GameConstants.Skill.Unique, null);
    }

    /// <summary>
    /// Recovers dt on the selected gauges. Only if some gauge actually changed does it report both
    /// energies with a flag for reaching 100, then re-check the enough states against those taken
    /// before recovery.
    /// </summary>
    public void OnRecoverEnergy(float dt, Action<int, float, float, bool> onChangeEnergy,
        Action<int, bool, bool> onChangeEnough,
        bool targetUniqueSkillGauge = true, bool targetCommonSkillGauge = true)
    {
        bool uEnoughOrg = this.isEnergyEnough(GameConstants.Skill.Unique);
        bool cEnoughOrg = this.isEnergyEnough(GameConstants.Skill.Common);

        // The delegates are cached in fields, so the flags they set are reset just below before
        // each pass.
        if (this.onChangeEnagy == null)
        {
            this.onChangeEnagy = () => { this.changeEnergy = true; };
        }
        if (this.onMaxTrigger == null)
        {
            this.onMaxTrigger = () => { this.maxTrigger = true; };
        }

        this.changeEnergy = false;
        this.maxTrigger = false;
        if (targetUniqueSkillGauge)
        {
            this.uniqueSkillSet.Recover(dt, this.onChangeEnagy, this.onMaxTrigger);
        }
        if (targetCommonSkillGauge)
        {
            this.commonSkillSet.Recover(dt, this.onChangeEnagy, this.onMaxTrigger);
        }

        if (this.changeEnergy)
        {
            if (onChangeEnergy != null)
            {
                onChangeEnergy(this.entryNumber, this.uniqueSkillSet.Energy, this.commonSkillSet.Energy, this.maxTrigger);
            }

            this.checkEnergyGauge(uEnoughOrg, cEnoughOrg, onChangeEnough);
        }
    }

    /// <summary>
    /// Works like OnRecoverEnergy but for decreases. The max flag passed on is always false, and a
    /// change is recorded only when a selected gauge had energy above 0.
    /// </summary>
    public void OnConsumeEnergy(float dt, Action<int, float, float, bool> onChangeEnergy, Action<int, bool, bool> onChangeEnough,
        bool targetUniqueSkillGauge = true, bool targetCommonSkillGauge = true)
    {
        bool tmpMaxTrigger;
        bool uEnoughOrg = this.isEnergyEnough(GameConstants.Skill.Unique);
        bool cEnoughOrg = this.isEnergyEnough(GameConstants.Skill.Common);

        bool changeEnergy = false;
        tmpMaxTrigger = false;
        if (targetUniqueSkillGauge)
        {
            // The closure sets the local changeEnergy flag, which is read only after both gauges
            // have been processed.
            this.uniqueSkillSet.Consume(dt, () =>
           {
               bool b = true;
               changeEnergy |= b;
               return;
           });
        }
        if (targetCommonSkillGauge)
        {
            this.commonSkillSet.Consume(dt, () =>
           {
               bool b = true;
               changeEnergy |= b;
               return;
           });
        }

        if (changeEnergy)
        {
            if (onChangeEnergy != null)
            {
                onChangeEnergy(this.entryNumber, this.uniqueSkillSet.Energy, this.commonSkillSet.Energy, tmpMaxTrigger);
            }

            this.checkEnergyGauge(uEnoughOrg, cEnoughOrg, onChangeEnough);
        }
    }
    /// <summary>
    /// サーバーの経過時間処理
    /// </summary>
    /// <param name="dt"></param>
    public void OnServerFixedUpdate(float dt)
    {
        foreach (var item in this.activateDict)
        {
            item.Value.OnUpdateTime(dt);
        }
    }

    /// <summary>
    /// Calls ForceFinishTime on every activation but removes only those in the GaugeUsed state.
    /// Keys are gathered first because removing from a Dictionary while enumerating it throws.
    /// </summary>
    public void ForceFinish()
    {
        List<int> finishKeyList = new List<int>();
        foreach (var activateSkill in this.activateDict)
        {
            IPlayerSkill skill = activateSkill.Value;
            if (skill.ActiveState == PlayerSkillState.State.GaugeUsed)
            {
                // The removal key is the skill's own ActivatedId; if no entry has that key, the id
                // is logged and the entry stays.
                if (activateDict.ContainsKey(skill.ActivatedId))
                {
                    finishKeyList.Add(skill.ActivatedId);
                }
                else
                {
                    Debug.LogError(skill.ActivatedId);
                }
            }
            skill.ForceFinishTime();
        }

        foreach (var item in finishKeyList)
        {
            if (activateDict.ContainsKey(item))
            {
                activateDict.Remove(item);
            }
        }
    }

    /// <summary>
    /// Overwrites both gauges with server values: gauges[0] is unique and gauges[1] is common, the
    /// same order CollectActiveSkills writes. When neither differs, nothing is reported.
    /// </summary>
    public void ClientApplyGauges(int[] gauges,
        Action<int, float, float, bool> onChangeEnergy, Action<int, bool, bool> onChangeEnough)
    {
        bool uEnoughOrg = this.isEnergyEnough(GameConstants.Skill.Unique);
        bool cEnoughOrg = this.isEnergyEnough(GameConstants.Skill.Common);

        // This is an exact float comparison; ClientApply then skips any gauge that is within
        // Approximately tolerance.
        if ((this.uniqueSkillSet.Energy != gauges[0]) ||
            (this.commonSkillSet.Energy != gauges[1]))
        {

            bool maxTrigger = false;
            // onChange is null because one combined report follows; maxTrigger becomes true if
            // either gauge lands at about 100.
            this.uniqueSkillSet.ClientApply(gauges[0], null, ()=>{bool b = true;maxTrigger|=b; return;});
            this.commonSkillSet.ClientApply(gauges[1], null, ()=>{bool b = true;maxTrigger|=b; return;});

            if (onChangeEnergy != null)
            {
                onChangeEnergy(this.entryNumber, this.uniqueSkillSet.Energy, this.commonSkillSet.Energy, maxTrigger);
            }

            this.checkEnergyGauge(uEnoughOrg, cEnoughOrg, onChangeEnough);
        }
    }

    /// <summary>
    /// Finds local activations whose key is absent from the enabled entries of the synced id list,
    /// then calls finishCall with each key and its IsActivated flag. enableIds must be at least as
    /// long as aIds.
    /// </summary>
    public void ClientDeactiveId(int[] aIds, bool[] enableIds, Action<int, bool> finishCall
    )
    {
        if (0 < this.activateDict.Count)
        {
            // Keys are collected before any callback runs, so finishCall may remove entries from
            // activateDict without breaking the enumeration.
            var finishDatas = new List<(int, bool)>(this.activateDict.Count);
            foreach (var activateData in this.activateDict)
            {
                var finish = false;
                for (var i = 0; i < aIds.Length; i++)
                {
                    if (enableIds[i] && aIds[i] == activateData.Key)
                    {
                        finish = true;
                        break;
                    }
                }
                if (finish == false)
                {
                    finishDatas.Add((activateData.Key, activateData.Value.IsActivated));
                }
            }

            foreach (var finishData in finishDatas)
            {
                //時間満了時の終了
                if (finishCall != null)
                {
                    finishCall(finishData.Item1, finishData.Item2);
                }
            }
        }
    }

    /// <summary>
    /// 現在の必殺技を変更
    /// </summary>
    /// <param name="skill"></param>
    public void SetCurrentSkill(GameConstants.Skill skill, Action<int, GameConstants.Skill> onChange)
    {
        // While no skill data is assigned, the selection stays as it is and no callback runs.
        if (this.currentSkillSet.SkillParam == null)
        {
            return;
        }

        if (this.currentSkillSet == null)
        {
            this.currentSkillSet = this.uniqueSkillSet;
            if (onChange != null)
            {
                onChange(this.entryNumber, skill);
            }
        }
        else
        {
            // onChange fires only when the requested kind differs from the current one; requesting
            // the current kind does nothing.
            if (skill != this.currentSkillSet.Skill)
            {
                if (skill == GameConstants.Skill.Unique)
                {
                    this.currentSkillSet = this.uniqueSkillSet;
                }
                else if (skill == GameConstants.Skill.Common)
                {
                    this.currentSkillSet = this.commonSkillSet;
                }
                if (onChange != null)
                {
                    onChange(this.entryNumber, skill);
                }
            }
        }
    }

    /// <summary>
    /// Returns false for a kind other than Unique or Common.
    /// </summary>
    public bool CanGaugeUse(GameConstants.Skill skill)
    {
        return this.skillGaugeSet(skill)?.CanUse ?? false;
    }

    public bool ClientIsActivated(int aId, out IPlayerSkill activatedSkill)
    {
        return this.activateDict.TryGetValue(aId, out activatedSkill);
    }

    public bool ActivatedSkill(int aId, out IPlayerSkill playerSkill)
    {
        return this.activateDict.TryGetValue(aId, out playerSkill);
    }

    /// <summary>
    /// skill must be Unique or Common; any other value yields a null set.
    /// </summary>
    public float GaugeValue(GameConstants.Skill skill)
    {
        return this.skillGaugeSet(skill).Energy;
    }

    /// <summary>
    /// On the server, deducts the current skill's cost from the current gauge and reports both
    /// energies with a false max flag; CanUse and onChangeEnough are updated only if an enough
    /// state flipped. On both server and client it then records a new activation for aId from the
    /// current skill data and level. Add throws if aId is already tracked.
    /// </summary>
    public void GaugeUse(int aId, bool isServer,
        Action<int, float, float, bool> onChangeEnergy, Action<int, bool, bool> onChangeEnough)
    {
        if (isServer)
        {
            Debug.Log(string.Format("{0} {1} - {2}", this.GetType(), this.currentSkillSet.Energy, this.currentSkillSet.SkillParam.skillEnergy));

            bool uEnoughOrg = this.isEnergyEnough(GameConstants.Skill.Unique);
            bool cEnoughOrg = this.isEnergyEnough(GameConstants.Skill.Common);

            this.currentSkillSet.Use();
            if (onChangeEnergy != null)
            {
                onChangeEnergy(this.entryNumber,
                    this.uniqueSkillSet.Energy,
                    this.commonSkillSet.Energy,
                    false);
            }

            bool uEnough = this.isEnergyEnough(GameConstants.Skill.Unique);
            bool cEnough = this.isEnergyEnough(GameConstants.Skill.Common);
            Debug.Log(string.Format("{0} {1}->{2} {3}->{4}", this.GetType(), uEnoughOrg, uEnough, cEnoughOrg, cEnough));

            if ((uEnoughOrg != uEnough) ||
                (cEnoughOrg != cEnough))
            {
                this.setGaugeUseEnabled(uEnough, cEnough);

                if (onChangeEnough != null)
                {
                    onChangeEnough(this.entryNumber, uEnough, cEnough);
                }
            }
        }

        PlayerSkill skill = new PlayerSkill(this.CurrentSkillParam, this.CurrentSkillLevel, aId);
        this.activateDict.Add(aId, skill);
        Debug.Log(string.Format("{0} en:{1} GaugeUse aId:{2} dictCount:{3} {4}", this.GetType(), this.entryNumber,
            aId, activateDict.Count, skill.SkillParam.name));
    }

    /// <summary>
    /// aId must already be tracked through GaugeUse; endCall is passed on to the activation.
    /// </summary>
    public void Activate(int aId, Action endCall)
    {
        IPlayerSkill ipSkill;
        this.ActivatedSkill(aId, out ipSkill);
        ipSkill.Activate(endCall);
    }

    /// <summary>
    /// The entry is removed before Cancel runs, so the activation can no longer be looked up while
    /// it cancels.
    /// </summary>
    public void Finish(int aId, bool cancel)
    {
        Debug.Log(String.Format("{0} enter Finish aId:{1}", this.GetType(), aId));
        IPlayerSkill ipSkill;
        this.ActivatedSkill(aId, out ipSkill);
        activateDict.Remove(aId);
        ipSkill.Cancel();

        Debug.Log(String.Format("{0} leave Finish aId:{1} cancel:{2}", this.GetType(), aId, cancel));
    }

    private SkillGaugeSet skillGaugeSet(GameConstants.Skill skill)
    {
        SkillGaugeSet skillGaugeSet = null;
        if (skill == GameConstants.Skill.Unique)
        {
            skillGaugeSet = this.uniqueSkillSet;
        }
        else if (skill == GameConstants.Skill.Common)
        {
            skillGaugeSet = this.commonSkillSet;
        }
        return skillGaugeSet;
    }

    /// <summary>
    /// True when energy covers cost times ConsumeRate, so cost 50 at rate 1.2 needs 60. False while
    /// no skill data is assigned.
    /// </summary>
    private bool isEnergyEnough(GameConstants.Skill skill)
    {
        var gaugePerSkill = skillGaugeSet(skill);
        var skillParam = gaugePerSkill.SkillParam;
        return (skillParam != null) && (skillParam.GetCost(gaugePerSkill.SkillLevel) * gaugePerSkill.ConsumeRate <= gaugePerSkill.Energy);
    }

    /// <summary>
    /// Compares the enough states taken before a change with the current ones; only a flip updates
    /// CanUse and notifies.
    /// </summary>
    private void checkEnergyGauge(bool uEnoughOrg, bool cEnoughOrg, Action<int, bool, bool> onChangeEnough)
    {
        bool uEnough = this.isEnergyEnough(GameConstants.Skill.Unique);
        bool cEnough = this.isEnergyEnough(GameConstants.Skill.Common);

        if ((uEnoughOrg != uEnough) ||
            (cEnoughOrg != cEnough))
        {
            Debug.Log(string.Format("{0} change Enough uEnough:{1} cEnough:{2}", this.GetType(), uEnough, cEnough));
            this.setGaugeUseEnabled(uEnough, cEnough);

            if (onChangeEnough != null)
            {
                onChangeEnough(this.entryNumber, uEnough, cEnough);
            }
        }
    }

    /// <summary>
    /// Writes both CanUse flags and logs only when either one changed.
    /// </summary>
    private void setGaugeUseEnabled(bool uEnable, bool cEnable)
    {
        bool uEnableOrg = this.uniqueSkillSet.CanUse;
        bool cEnableOrg = this.commonSkillSet.CanUse;

        this.uniqueSkillSet.CanUse = uEnable;
        this.commonSkillSet.CanUse = cEnable;

        if ((uEnableOrg != uEnable) || (cEnableOrg != cEnable))
        {
            Debug.Log(string.Format("{0} Enabled en:{1} {2}->{3}:{4} {5}->{6}:{7}",
                this.GetType(),
                this.entryNumber,
                uEnableOrg, uEnable, this.uniqueSkillSet.Energy,
                cEnableOrg, cEnable, this.commonSkillSet.Energy));
        }
    }

    /// <summary>
    /// Routes a gauge buff by its source; sources not listed are ignored.
    /// </summary>
    public void RenewBuff(BattleBuffConstants.BuffSource source, BattleBuffConstants.EffectSkillGaugeType type, float val)
    {
        switch (source)
        {
            case BattleBuffConstants.BuffSource.ABILITY: RenewAbilityBuff(type, val); break;
            case BattleBuffConstants.BuffSource.SKILL: RenewSkillBuff(type, val); break;
            case BattleBuffConstants.BuffSource.ITEM: RenewItemBuff(type, val); break;
        }
    }

    public void RenewAbilityBuff(BattleBuffConstants.EffectSkillGaugeType type, float val)
    {
        switch (type)
        {
            case BattleBuffConstants.EffectSkillGaugeType.CONSUME_RATE:
                {
                    // Both gauges get 1 plus val clamped to -0.2..1, a range of 0.8 to 2.0: val
                    // -0.5 gives 0.8 and val 0.3 gives 1.3. The new value replaces the previous
                    // rate rather than stacking on it.
                    commonSkillSet.ConsumeRate = 1f + UnityEngine.Mathf.Clamp(val, -0.2f, 1f);
                    uniqueSkillSet.ConsumeRate = 1f + UnityEngine.Mathf.Clamp(val, -0.2f, 1f);
                }
                break;
            case BattleBuffConstants.EffectSkillGaugeType.RECOVERY_RATE:
                {
                    // 1 plus val clamped to -0.5..1, a range of 0.5 to 2.0; val -0.8 gives 0.5.
                    RecoveryRate = 1f+ UnityEngine.Mathf.Clamp(val, -0.5f, 1f);
                }
                break;
            case BattleBuffConstants.EffectSkillGaugeType.STEAL_FIXED_VAL:
                {
                    // Clamped to 0..20, replacing the previous value.
                    StealSkillGaugeVal = UnityEngine.Mathf.Clamp(val, 0f, 20f);
                }
                break;
        }
    }

    public void RenewSkillBuff(BattleBuffConstants.EffectSkillGaugeType type, float val)
    {
        switch (type)
        {
            case BattleBuffConstants.EffectSkillGaugeType.CONSUME_RATE:
                Debug.LogError($"SkillGaugeへの{type}効果が適用されていません");
                break;
            case BattleBuffConstants.EffectSkillGaugeType.RECOVERY_RATE:
                Debug.LogError($"SkillGaugeへの{type}効果が適用されていません");
                break;
            case BattleBuffConstants.EffectSkillGaugeType.STEAL_FIXED_VAL:
                Debug.LogError($"SkillGaugeへの{type}効果が適用されていません");
                break;
        }
    }

    public void RenewItemBuff(BattleBuffConstants.EffectSkillGaugeType type, float val)
    {
        switch (type)
        {
            case BattleBuffConstants.EffectSkillGaugeType.CONSUME_RATE:
                Debug.LogError($"SkillGaugeへの{type}効果が適用されていません");
                break;
            case BattleBuffConstants.EffectSkillGaugeType.RECOVERY_RATE:
                Debug.LogError($"SkillGaugeへの{type}効果が適用されていません");
                break;
            case BattleBuffConstants.EffectSkillGaugeType.STEAL_FIXED_VAL:
                Debug.LogError($"SkillGaugeへの{type}効果が適用されていません");
                break;
        }
    }

}
