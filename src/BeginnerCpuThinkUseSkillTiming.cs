/*
 * Beginner skill timing with no skill logic: it never changes skill, RenewTarget always returns
 * NONE, renewUseSkillState does nothing, and TurningPos always returns the zero vector regardless
 * of the units passed.
 */
using System.Collections.Generic;
using UnityEngine;

public class BeginnerCpuThinkUseSkillTiming : ACpuThinkUseSkillTiming
{
    public override bool isChangeCurrentSkill()
    {
        return false;
    }

    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList)
    {
        return CpuTargetAction.NONE;
    }

    public override void renewUseSkillState(IBattlePlayerUnit target, List<IBattlePlayerUnit> enemyInSightList, float activateTime)
    {
    }

    public override Vector3 TurningPos(IBattlePlayerUnit playerUnit, IBattlePlayerUnit targetBPU)
    {
        return Vector3.zero;
    }
}
