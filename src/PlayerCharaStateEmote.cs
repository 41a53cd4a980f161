/*
 * Plays a one-shot emote and ends it on the first qualifying input or when the clip finishes. Each
 * frame until end is set, it buffers jump, sliding and action and picks a target trigger. A
 * grounded jump press or buffered jump leads to jump, provided the character is off walls and
 * unjumpable objects or holds the jump-through ability. Sliding leads to slide, and stick movement
 * after the stick has once been neutral leads to idle with move and rotation output. A finished
 * clip outside a transition overrides that choice with idle. Before the chosen trigger is set,
 * every trigger parameter is reset, and end stops further processing until the next OnEnter.
 */
using UnityEngine;

/// <summary>
/// キャラのエモートアニメーション状態
/// </summary>
public class PlayerCharaStateEmote : ChaseGamePlayerCharaState
{
    static readonly PlayerFastInput.Key[] fastKeyList = new PlayerFastInput.Key[] {
        PlayerFastInput.Key.Jump,
        PlayerFastInput.Key.Sliding,
        PlayerFastInput.Key.Action
    };

    /// <summary>
    /// Set after a trigger is fired; all later OnUpdate calls return at once.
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
        // Requires the stick to be released once, so a stick still held when the emote starts does
        // not cancel it on the first frame.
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
        if (this.IsGrounded &&
            ( this.BattleInput.IsJumpButtonOn() || this.shareData.fastInput.IsKeyExists(PlayerFastInput.Key.Jump, now) ))
        {
            // Walls and unjumpable objects block a normal jump; the else branch allows it only via
            // the jump-through ability.
            if (!this.IsOnWall && !this.IsOnNotJumpableObj)
            {
                toState = PlayerCharaStateKey.TRIGGER_HASH_JUMP;
            }
            else
            {
                // 壁を抜けるジャンプアイテムを所持済み
                if (this.IsOnJumpThroughObj && shareData.abilityJumpableOnWall)
                {
                    // Flag is read by the jump state to pick the ability sound; the ability cost
                    // is consumed before the trigger is set.
                    this.shareData.jumpThroughWall = true;
                    this.parameter.events.PlayerAbility.ConsumeCost(ChaseGame.GameConstants.AbilityCostTiming.JumpOnJumpObject);
                    toState = PlayerCharaStateKey.TRIGGER_HASH_JUMP;
                }
            }
        }
        else if ( this.BattleInput.IsSlideButtonOn() ||
            this.shareData.fastInput.IsKeyExists(PlayerFastInput.Key.Sliding, now) )
        {
            toState = PlayerCharaStateKey.TRIGGER_HASH_SLIDING;
        }
        else
        {
            Vector3 inputStick = new Vector3(this.BattleInput.GetHorizontal(), 0, this.BattleInput.GetVertical());
            // A neutral stick arms the idle exit; no trigger is chosen this frame.
            if (inputStick.sqrMagnitude <= float.Epsilon)
            {
                this.stickNeutral = true;
            } 
            else if (this.stickNeutral)
            {
                // Velocity and rotation are output on this frame too, so the character starts
                // moving as the idle transition begins.
                toState = PlayerCharaStateKey.TRIGGER_HASH_IDLE;
                output.velocity = this.CalculateMove(1, inputStick.x, inputStick.z);
                output.rotation = this.CalculateRotation(output.velocity);
                this.Logger?.Log("emote to idle 1");
            }
        }

        var state = animator.GetCurrentAnimatorStateInfo(0);

        // Checked after input, so a finished clip replaces any jump or slide choice from this
        // frame with idle.
        if (!animator.IsInTransition(0) && state.normalizedTime > 1.0f)
        {
            this.Logger?.Log("emote to idle 2");
            toState = PlayerCharaStateKey.TRIGGER_HASH_IDLE;
        }

        if (toState != 0)
        {
            // Clears every pending trigger first so a stale one cannot take the transition instead
            // of toState.
            foreach (var param in animator.parameters)
            {
                if (param.type == AnimatorControllerParameterType.Trigger)
                {
                    animator.ResetTrigger(param.nameHash);
                }
            }
            animator.SetTrigger(toState);

            this.end = true;
        }
    }
}
