/*
 * Holds a looping victory pose until input ends it, with the same flow as the one-shot emote but
 * fewer conditions. Jump input fires jump without any ground or wall check, sliding fires slide,
 * and stick movement after a neutral stick fires idle with move output. There is no clip-end exit,
 * and other triggers are not reset before the chosen one is set.
 */
using UnityEngine;

/// <summary>
/// キャラの勝利してポーズ中の状態
/// </summary>
public class PlayerCharaStateEmoteLoop : ChaseGamePlayerCharaState
{
    static readonly PlayerFastInput.Key[] fastKeyList = new PlayerFastInput.Key[] {
        PlayerFastInput.Key.Jump,
        PlayerFastInput.Key.Sliding,
        PlayerFastInput.Key.Action
    };

    /// <summary>
    /// Set once a trigger is fired; later updates return immediately until OnEnter clears it.
    /// </summary>
    bool end;
    /// <summary>
    /// 一度スティックがニュートラルになったかどうか
    /// </summary>
    bool stickNeutral;

    /// <summary>
    /// ステート開始
    /// </summary>
    /// <param name="animator"></param>
    public override void OnEnter(Animator animator)
    {
        this.end = false;
        // The stick must read neutral at least once in this state before movement can end the
        // pose.
        this.stickNeutral = false;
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
        if (this.end)
        {
            return;
        }

        var now = System.DateTime.UtcNow;
        this.shareData.fastInput.Update(this.BattleInput, now, fastKeyList);

        // ジャンプ
        int toState = 0;
        // Jump is accepted on button press or from the buffer, with no grounded or wall condition.
        if (this.BattleInput.IsJumpButtonOn() || this.shareData.fastInput.IsKeyExists(PlayerFastInput.Key.Jump, now) )
        {
            toState = PlayerCharaStateKey.TRIGGER_HASH_JUMP;
        }
        else if ( this.BattleInput.IsSlideButtonOn() ||
            this.shareData.fastInput.IsKeyExists(PlayerFastInput.Key.Sliding, now) )
        {
            toState = PlayerCharaStateKey.TRIGGER_HASH_SLIDING;
        }
        else
        {
            Vector3 inputStick = new Vector3(this.BattleInput.GetHorizontal(), 0, this.BattleInput.GetVertical());
            // Neutral is within float.Epsilon of zero on both axes.
            if (inputStick.sqrMagnitude <= float.Epsilon)
            {
                this.stickNeutral = true;
            } 
            else if (this.stickNeutral)
            {
                toState = PlayerCharaStateKey.TRIGGER_HASH_IDLE;
                output.velocity = this.CalculateMove(1, inputStick.x, inputStick.z);
                output.rotation = this.CalculateRotation(output.velocity);
                this.Logger?.Log("emote to idle 1");
            }
        }

        if (toState != 0)
        {
            // Only the chosen trigger is set; any other pending triggers remain on the animator.
            animator.SetTrigger(toState);

            this.end = true;
        }
    }
}
