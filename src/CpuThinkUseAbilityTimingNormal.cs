/*
 * Decides, for the normal-level CPU, whether to press the jump button during a big jump to trigger
 * the Chiamo ability. IsTryPushingJumpBotton walks the target's ability data sets, keeps those
 * whose required role matches the target's role or is NONE, and ORs in checkTryUsingChiamoAbility
 * for the entry with the Chiamo ID. That check needs ability points, the big-jump animation state,
 * enough horizontal speed and enough horizontal distance left to the destination. RenewTarget
 * ignores its inputs.
 */
using static ChaseGame.GameConstants;
using static PlayerCharaStateKey;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アビリティ使用を考える CPUのアビリティ使用判断（ノーマル）
/// </summary>
public class CpuThinkUseAbilityTimingNormal : ACpuThinkUseAbilityTiming
{
    /// <summary>
    /// ジャンプボタンを押すか否か
    /// </summary>
    /// <param name="target">ターゲット</param>
    /// <param name="distination">目的地</param>
    /// <returns>true：プッシュ false:プッシュしない</returns>
    public override bool IsTryPushingJumpBotton(IBattlePlayerUnit target, Vector3 distination)
    {
        // Starts false, so the button is not pressed when no listed ability qualifies; results are
        // ORed, so one qualifying entry is enough.
        var useAbilityState = false;
        foreach (var ab in situationData.GetAbilityDataSets(target.EntryNumber))
        {
            if (ab.Parameter.requirementRole == target.TeamMember.Role
                || ab.Parameter.requirementRole == Role.NONE)
            {
                
                // チアモアップ(10)
                if (ab.ID == (int)AbilityType.ChiamoUnique)
                {
                    useAbilityState |= checkTryUsingChiamoAbility(target, distination, ab);
                }
                
            }
        }
        return useAbilityState;
    }

    /// <summary>
    /// チアモアップアビリティ
    /// </summary>
    private bool checkTryUsingChiamoAbility(IBattlePlayerUnit target, Vector3 distination, IAbilityDataSet abilityDataSet)
    {
        // アビリティポイントがなかったら実施しない
        if (abilityDataSet.AbilityPoint <= 0)
        {
            return false;
        }

        // ステートがジャンプ中じゃなかったら使用しない
        if (target.Player.StateBehaviour.Output.animationState != STATE_HASH_BIGJUMP)
        {
            return false;
        }

        // 移動速度が足りなかったら押さない
        var rb = target.Rigidbody;
        // Vertical speed is zeroed so that only horizontal movement counts; falling or rising fast
        // alone does not pass.
        var velocity = rb.velocity;
        velocity.y = 0.0f;
        // Squared values avoid a square root: velocity (0.3, 5, 0.3) flattens to a squared
        // magnitude of 0.18, which is at most 0.25, so the button is not pressed.
        if (velocity.sqrMagnitude <= 0.5f * 0.5f)
        {
            return false;
        }

        // 目的地までの距離が足りなかったら押さない
        var vec = (distination - rb.position);
        vec.y = 0.0f;
        // The flattened distance must exceed 3; a destination 2 units away gives 4, at most 9, so
        // the ability is held back.
        if (vec.sqrMagnitude <= 3 * 3)
        {
            return false;
        }
        
        return true;
    }

    /// <summary>
    /// ターゲット変更
    /// </summary>
    /// <param name="cpuTargetAction">ターゲット</param>
    /// <param name="inSightEnemyList">視界にいるターゲットリスト</param>
    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction,
        List<IBattlePlayerUnit> inSightEnemyList)
    {
        // Always returns the same action, whatever target or enemies are passed.
        return CpuTargetAction.TO_HITO_COLLECT_CHECK;
    }
}
