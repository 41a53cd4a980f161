using static ChaseGame.GameConstants;
using static PlayerCharaStateKey;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アイテム使用を考える タイミング チュートリアル
/// </summary>
public class CpuThinkUseItemTimingTutorial : ACpuThinkUseItemTiming
{
    /// <summary>
    /// アイテムを使うかどうかの判定
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <param name="targetAction">ターゲットの状態</param>
    /// <param name="targetPosition">移動ターゲット</param>
    public override bool IsTryUsingItem(IBattlePlayerUnit target, CpuTargetAction targetAction,Vector3 targetPosition)
    {
        // The tutorial CPU never uses items.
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
        // Same fixed target action as the normal item logic.
        return CpuTargetAction.TO_HITO_COLLECT_CHECK;
    }
    
}
