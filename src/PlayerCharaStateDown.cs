using UnityEngine;

/// <summary>
/// 倒れ状態
/// </summary>
public class PlayerCharaStateDown : ChaseGamePlayerCharaState
{
    /// <summary>
    /// ステート開始
    /// </summary>
    /// <param name="animator"></param>
    public override void OnEnter(Animator animator)
    {
        // Plays the down effect once per entry. This state sets no animator trigger to leave.
        this.Effect.DownEffect();
    }

    /// <summary>
    /// ステート終了
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="hashFrom"></param>
    /// <param name="hashTo"></param>
    public override void OnExit(Animator animator, int hashFrom, int hashTo)
    {
    }

    /// <summary>
    /// ステート毎更新
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="animationStateInfo"></param>
    public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
    {
        // このステートからは復帰しない
        this.output.isPhysicsInvalid = true;
    }
}
