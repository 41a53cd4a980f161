/*
 * Runs the full idle update, then fires the idle trigger whenever the resulting horizontal
 * velocity is non-zero, so any movement leaves this start state.
 */
using UnityEngine;

/// <summary>
/// スタート時の待機 IdleRun, IdleWalk
/// </summary>
public class PlayerCharaStateStart : PlayerCharaStateIdle
{
    /// <summary>
    /// ステート毎更新
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="animationStateInfo"></param>
    public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
    {
        // 一度でも移動したらすぐ待機ステートに遷移する
        base.OnUpdate(animator, animationStateInfo, updateTime);

        // Only x and z count; vertical velocity is ignored.
        Vector2 inputTry = new Vector2(this.output.velocity.x, this.output.velocity.z);
        if (inputTry.sqrMagnitude > 0.0f)
        {
            animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_IDLE);
        }
    }
}
