using static ChaseGame.GameConstants;
using static PlayerCharaStateKey;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アビリティ使用を考える CPUのアビリティ使用判断（チュートリアル）
/// </summary>
public class CpuThinkUseAbilityTimingTutorial : ACpuThinkUseAbilityTiming
{
    /// <summary>
    /// ジャンプボタンを押すか否か
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <param name="distination">目的地</param>
    /// <returns>true：プッシュ false:プッシュしない</returns>
    public override bool IsTryPushingJumpBotton(IBattlePlayerUnit target, Vector3 distination)
    {
        // The tutorial CPU never presses jump, whatever the target or destination.
        return false;
    }

    /// <summary>
    /// ターゲット変更
    /// </summary>
    /// <param name="cpuTargetAction">ターゲット</param>
    /// <param name="inSightEnemyList">視界にいるターゲットリスト</param>
    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction,
        List<IBattlePlayerUnit> inSightEnemyList)
    {
        // Same fixed result as the other think classes; the passed action and the in-sight list
        // are ignored.
        return CpuTargetAction.TO_HITO_COLLECT_CHECK;
    }
}
