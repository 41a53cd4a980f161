/*
 * Computes a multiplicative speed rate for each player on every fixed update. The constructor
 * creates one UnitSpeedBuffValues and one cached rate per team member, starting each rate at 1. It
 * then waits for the data stores' setup before subscribing to speed-buff and phase changes. Buff
 * events write into the per-unit values, and phase changes switch the proximity team buff on or
 * off. OnFixedUpdate multiplies the components into values, and Value reads the result.
 */
using System;
using ChaseGame;
using UnityEngine;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

/// <summary>
/// 求めるスピードレートを加算して返す
/// </summary>
public class SpeedrateMultiplayUpJudgement : ISpeedrateMultiplayUpJudgement
{
    private IGameMainDataStores gameMainDataStores;

    public System.Action<int, float> OnChangeTeamBuffEffect { get; set; }

    /// <summary>
    /// Per-entry buff components, indexed by entry number.
    /// </summary>
    private UnitSpeedBuffValues[] units;
    /// <summary>
    /// Cached combined rates, written by OnFixedUpdate and read by Value.
    /// </summary>
    private float[] values;
    /// <summary>
    /// Set by phase changes, and while it is false the proximity buff is held at 1.
    /// </summary>
    private bool isEnableTeamBuff = false;
    private bool isSetUpGMDS = false;
    /// <summary>
    /// デバッグビルド限定のダッシュミニゲームかどうか
    /// </summary>
    private bool isDebugSpeedUpMode = false;
 

    public SpeedrateMultiplayUpJudgement(IGameMainDataStores iGMDS)
    {
        this.gameMainDataStores = iGMDS;
        int memberNum = gameMainDataStores.BattleTeamStore.Members.Length;
        units = new UnitSpeedBuffValues[memberNum];
        values = new float[memberNum];

        for (int i = 0; i < units.Length; i++)
        {
            units[i] = new UnitSpeedBuffValues();
            //初期値は1f
            values[i] = 1f;

        }
        this.gameMainDataStores.OnSetup += onSetUpGameMainDataStore; 
    }

    public void Dispose()
    {
        // The buff and phase handlers are only added during setup, so they are removed only when
        // setup has run.
        if (isSetUpGMDS)
        {
            gameMainDataStores.OnSetup -= onSetUpGameMainDataStore;
            gameMainDataStores.BattleBuffEffectStore.OnChangeSpeedUpBuff -= OnChangeSpeedUpBuff;
            gameMainDataStores.PhaseStore.OnChange -= onChangePhase;
        }
        if (units != null)
        {
            foreach (UnitSpeedBuffValues unit in units)
            {
                unit.Dispose();
            }
            units = null;
        }
        gameMainDataStores = null;
    }

    public void OnFixedUpdate(IDashGauge iDG, IBattleTeamStore iBTS)
    {
        if (gameMainDataStores.BattlePlayerUnitRoot == null) { return; }
        IBattlePlayerUnit[] bpuArr = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        for (int i = 0; i < this.units.Length; i++)
        {
            UnitSpeedBuffValues unit = units[i];
            //ダッシュ
            if (iDG.IsActivating(i))
            {
                // The dash rate is 1.3 plus any ability dash bonus, so 0.15 gives 1.45, and not
                // dashing resets it to 1.
                float speedupDistValue = units[i].AbilityAddDashSpeed;
                //パートバフ(+0.3)
                unit.DashValue = 1.3f + speedupDistValue;
            }
            else
            {
                unit.DashValue = 1f;
            }

            //固体バフ（襲う側+15%）
            if (iBTS.Members[i].Role == GameConstants.Role.Chaser/*追う役割か*/)
            {
                unit.CharaModelValue = 1.15f;
            }
            else
            {
                unit.CharaModelValue = 1f;
            }

            //近くにプレイヤーがいる補正の判定を行う
            IBattlePlayerUnit iBpu = bpuArr[i];
            if (iBpu != null)
            {
                //判定距離
                const float JUDGE_DIST = 9f;
                float judgeDistPow = 0f;
                // Squared distances are compared against 9 squared, which is 81, so no square root
                // is needed.
                judgeDistPow = JUDGE_DIST * JUDGE_DIST;//比較判定は^2で行う

                IBattleTeamMember[] members = this.gameMainDataStores.BattleTeamStore.Members;
                BattleTeamDefs.EntryTeam team = members[i].Team;

                // Counts same-team units within a distance of 9, leaving out this unit and any
                // absent units.
                int sameCount = 0;
                //別のプレイヤーとの距離を測る
                for (int j = 0; j < units.Length; j++)
                {
                    if (bpuArr[j] != null && j != i)
                    {
                        IBattleTeamMember otherMem = members[j];
                        if (team == otherMem.Team)
                        {
                            float dist = (bpuArr[j].Rigidbody.position - iBpu.Rigidbody.position).sqrMagnitude;
                            if (dist <= judgeDistPow) { sameCount++; }
                        }

                    }
                }
                // No nearby teammate or a disabled phase gives 1. Otherwise one teammate gives
                // 1.1, two give 1.15, and three or more give 1.2.
                float oldRate = unit.NearBuffValue;
                //近接状態の取得
                if (sameCount == 0 || !(isEnableTeamBuff)/*フェーズが対象でない場合は、適応しない*/)
                {
                    unit.NearBuffValue = 1f;
                }
                else if (sameCount == 1)
                {
                    unit.NearBuffValue = 1.1f;
                }
                else if (sameCount == 2)
                {
                    unit.NearBuffValue = 1.15f;
                }
                else
                {
                    unit.NearBuffValue = 1.2f;
                }
                // Listeners are told only when the proximity rate moves by at least 0.001, so a
                // steady state raises no event on each fixed update.
                if (Mathf.Abs(oldRate - unit.NearBuffValue) >= 0.001f)
                {
                    OnChangeTeamBuffEffect?.Invoke(i, unit.NearBuffValue);
                }
            }


            //アビリティバフ
            float abilityBuffSpeedRate = unit.AbilityBuffSpeedRate;
            float itemBuffSpeedRate =  unit.ItemBuffValue;
            float BuffRate = ChoiseAbilityOrItemSpeedRate(abilityBuffSpeedRate, itemBuffSpeedRate);
            // The final rate is the product of all components. A dashing chaser with no other
            // buffs and one teammate nearby gets 1.3 * 1.15 * 1.1 = 1.6445.
            values[i] = unit.DashValue
                        * unit.CharaModelValue
                        * unit.SpeedShoseValue
                        * unit.NearBuffValue
                        * BuffRate*unit.SakasamaRuleBuffRate;

            //デバック用
            if (Debug.isDebugBuild)
            {
                // This applies only in debug builds with debug speed-up on, and only the client
                // player's rate is doubled.
                values[i] *= DebugSpeedRate((float)i);
            }
        }
    }

    private float ChoiseAbilityOrItemSpeedRate(float abilitySpeedRate,float itemSpeedRate)
    {
        float result;
        // Two boosts keep the larger value, so 1.2 and 1.1 give 1.2. Two slowdowns keep the
        // smaller value, so 0.8 and 0.9 give 0.8.
        if (itemSpeedRate > 1f && abilitySpeedRate > 1f)/*加算バフが重複している場合*/
        {
            //強い方を返す。
            result = Mathf.Max(abilitySpeedRate, itemSpeedRate);
        }
        else if (itemSpeedRate < 1f && abilitySpeedRate < 1f)
        { //デバフが重複している場合
            result = Mathf.Min(abilitySpeedRate, itemSpeedRate);
        }
        else if(1f ==itemSpeedRate)
        { //デバフが片方である場合
            // An item rate of exactly 1 defers to the ability rate, and an ability rate of exactly
            // 1 defers to the item rate.
            result = abilitySpeedRate;
        }
        else if(1f == abilitySpeedRate)
        { //デバフが片方である場合
            result = itemSpeedRate;
        }
        else
        { //特殊な場合
            // One boost with one slowdown are multiplied, so 1.2 and 0.9 give 1.08.
            result = itemSpeedRate * abilitySpeedRate;
        }
        return result;
    }

    public float Value(int entryNumber)
    {
        return values[entryNumber];
    }

    /// <summary>
    /// Returns a copy, so changes to the copy's rate fields do not reach the live values. A
    /// negative entry number falls back to entry 0.
    /// </summary>
    public UnitSpeedBuffValues GetUnitSpeedBuffValues(int entryNumber)
    {
        if (entryNumber < 0)
        {
            return units[0].Clone();
        }
        else
        {
            return units[entryNumber].Clone();
        }
    }

    /// <summary>
    /// This multiplier on the final rate takes effect at the next OnFixedUpdate.
    /// </summary>
    public void SakasamaRuleUnitSpeedBuffRate(int entryNumber, float rate)
    {
        units[entryNumber].SakasamaRuleBuffRate = rate;
    }
    void onSetUpGameMainDataStore()
    {
        var eventStore = gameMainDataStores.BattleBuffEffectStore;
        eventStore.OnChangeSpeedUpBuff += OnChangeSpeedUpBuff;
        var phaseStore = gameMainDataStores.PhaseStore;
        phaseStore.OnChange += onChangePhase;

        isSetUpGMDS = true;
    }
    void OnChangeSpeedUpBuff(BattleBuffConstants.BuffSource source, BattleBuffConstants.EffectSpeedUpType type, int targetEntryNumber, float val)
    {
        if (0 <= targetEntryNumber && targetEntryNumber < this.units.Length)
        {
            units[targetEntryNumber].RenewRate(source, type, val);
        }
    }

    /// <summary>
    /// The team buff is enabled only for Normal, OverTime and SuddenDeath, and every other phase
    /// disables it.
    /// </summary>
    void onChangePhase(GameMainPhaseDefine.Phase fromPhase, GameMainPhaseDefine.Phase toPhase)
    {
        switch (toPhase)
        {
            case GameMainPhaseDefine.Phase.Normal:
            case GameMainPhaseDefine.Phase.OverTime:
            case GameMainPhaseDefine.Phase.SuddenDeath:
                isEnableTeamBuff = true;
                return;
        }
        isEnableTeamBuff = false;
    }

    private float DebugSpeedRate(float entryNumber)
    {
        if (this.gameMainDataStores == null || this.gameMainDataStores.BattlePlayerUnitRoot == null) { return 1f; }
        if (isDebugSpeedUpMode && entryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber && Debug.isDebugBuild)
        {
            return 2f;
        }
        return 1f;
    }


    public void ChangeDebugSpeedUpMyself(bool enable)
    {
        this.isDebugSpeedUpMode = enable;
    }
}
