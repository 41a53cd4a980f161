using UnityEngine;
using static ChaseGame.GameConstants;

/// </summary>
/// CpuOni以外でジャンプを使うタイミングを決定する
/// <summary>
public abstract class ACpuThinkUseAbilityTiming : ACpuThinkAction {
    /// <summary>足場を飛び移る判断</summary>
    public abstract bool IsTryPushingJumpBotton(IBattlePlayerUnit target, Vector3 distination);
}
