using System;
using static ChaseGame.GameConstants;
using static PlayerCharaStateKey;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// アイテム使用を考える タイミング
/// </summary>
public abstract class ACpuThinkUseItemTiming : ACpuThinkAction
{
    /// <summary>
    /// アイテムを使うかどうかの判定
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <param name="targetAction">ターゲットの状態</param>
    /// <param name="targetPosition">移動ターゲット</param>
    public abstract bool IsTryUsingItem(IBattlePlayerUnit target, CpuTargetAction targetAction,Vector3 targetPosition);
}
