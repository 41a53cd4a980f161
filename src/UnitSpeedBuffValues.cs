/*
 * Holds the separate speed components of one player and turns buff events into ability and item
 * rates. RenewRate routes ability events by speed type into the common, non-additive or dash
 * fields, and routes item events into the item field. The owning judgement writes the other fields
 * directly on each fixed update. Clone gives a member-wise snapshot.
 */
using System;
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

public class UnitSpeedBuffValues : ICloneable<UnitSpeedBuffValues>, IDisposable
{
    /// <summary>
    /// The combined ability offset is limited to plus or minus 0.3, which gives an ability rate
    /// from 0.7 to 1.3.
    /// </summary>
    private const float ADD_ABILITY_SPEED_RATE_MAX = +0.3f;
    private const float ADD_ABILITY_SPEED_RATE_MIN = -0.3f;
    
    private const float DefaultRate = 1f;
    private const float DefaultVal = 0f;

    //1～
    /// <summary>
    /// ダッシュ値(通常移動の1.3倍)
    /// </summary>
    public float DashValue = 1f;
    /// <summary>
    /// 召喚士速度A(0.15～)
    /// </summary>
    public float AbilityAddDashSpeed;
    /// <summary>
    /// 襲う人速度A(襲う人は1.15) <= 他のアビは1
    /// </summary>
    public float CharaModelValue = 1f;
    /// <summary>
    /// 履物バフ(1つ目1.125、2つ目1.100、村で+0.01(いん+0.02)) <= オフライン時のみ
    /// </summary>
    public float SpeedShoseValue = 1f;
    /// <summary>
    /// 近接バフ(1人近くに通常移動の1.1倍、2人近くだと1.15倍) <= 他人との距離で求める
    /// </summary>
    public float NearBuffValue = 1f;

    public float SakasamaRuleBuffRate = 1f;

    /// <summary>
    /// アビリティの移動速度レート(0.7～1.3)
    /// </summary>
    public float AbilityBuffSpeedRate
    {
        // Both ability offsets are summed before clamping, so 0.2 and 0.2 give 0.4, which is
        // clamped to 0.3 for a rate of 1.3.
        get
        {
            //アビリティ効果の重複は最大値を返す：やかん２重（最大値）
            return DefaultRate
                + Mathf.Clamp(abilityBuffSpeed + abilityBuffSpeedNonAdditive
                ,ADD_ABILITY_SPEED_RATE_MIN
                ,ADD_ABILITY_SPEED_RATE_MAX
                );
        }
    }
    private float abilityBuffSpeed;
    private float abilityBuffSpeedNonAdditive;

    /// <summary>
    /// アイテムの移動速度レート(0.8～1.2)
    /// </summary>
    public float ItemBuffValue
    {
        get
        {
            // The item offset is not clamped, and an offset of -0.2 gives 0.8.
            return DefaultRate + itemBuffSpeed;
        }
    }
    private float itemBuffSpeed;


    private List<IAbilityDataSet> activeAbilities;


    public UnitSpeedBuffValues()
    {
        this.activeAbilities = new List<IAbilityDataSet>();
    }

    public void Dispose()
    {
        this.activeAbilities.Clear();
        this.activeAbilities = null;
    }

    /// <summary>
    /// Sources other than ABILITY and ITEM are ignored.
    /// </summary>
    public void RenewRate(BattleBuffConstants.BuffSource source, BattleBuffConstants.EffectSpeedUpType type, float val)
    {
        switch (source)
        {
            case BattleBuffConstants.BuffSource.ABILITY:
                RenewAbilityEffect(type, val);
                break;
            case BattleBuffConstants.BuffSource.ITEM:
                RenewItemEffect(type, val);
                break;
        }
    }

    private void RenewAbilityEffect(BattleBuffConstants.EffectSpeedUpType type, float val)
    {
        switch (type)
        {
            case BattleBuffConstants.EffectSpeedUpType.COMMON_SPEED: 
                // Each event overwrites its field, so a new value replaces the last one instead of
                // stacking.
                this.abilityBuffSpeed = val;
                break;
            case BattleBuffConstants.EffectSpeedUpType.COMMON_SPEED_NON_ADD:
                this.abilityBuffSpeedNonAdditive = val;
                break;
            case BattleBuffConstants.EffectSpeedUpType.DASH_SPEED: 
                this.AbilityAddDashSpeed = val;
                break;
        }
    }

    private void RenewItemEffect(BattleBuffConstants.EffectSpeedUpType type, float val)
    {
        // Items only affect common speed, and other types are dropped.
        if (type == BattleBuffConstants.EffectSpeedUpType.COMMON_SPEED)
        {
            this.itemBuffSpeed = val;
        }


    }
    public UnitSpeedBuffValues Clone()
    {
        // This is a shallow copy. The float fields are copied by value, while the ability list
        // reference is shared with the original.
        return (UnitSpeedBuffValues) MemberwiseClone();
    }
}
