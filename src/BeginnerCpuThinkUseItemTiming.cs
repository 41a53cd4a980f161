/*
 * Beginner item timing that never uses items: IsTryUsingItem always returns false and RenewTarget
 * always returns NONE, whatever the arguments.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary> アイテムを使うかどうかを考えて入力を行うタイミング取り </summary>
public class BeginnerCpuThinkUseItemTiming : ACpuThinkUseItemTiming
{
    public override bool IsTryUsingItem(IBattlePlayerUnit target, CpuTargetAction targetAction, Vector3 targetPosition)
    {
        return false;
    }

    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList)
    {
        return CpuTargetAction.NONE;
    }
}
