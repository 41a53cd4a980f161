/*
 * Beginner ability timing that never acts: the jump button is never tried and target renewal
 * always returns NONE.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary> アビリティを使うかどうかを考えて入力を行うタイミング取り </summary>
public class BeginnerCpuThinkUseAbilityTiming : ACpuThinkUseAbilityTiming
{
    public override bool IsTryPushingJumpBotton(IBattlePlayerUnit target, Vector3 distination)
    {
        return false;
    }

    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList)
    {
        return CpuTargetAction.NONE;
    }
}
