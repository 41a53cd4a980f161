/*
 * Handles the free-movement state. Each frame it writes velocity and rotation from input, turns
 * dash off on release, then picks at most one action in priority order. Requested normal jump
 * comes first, and a normal-sliding request blocks everything else. In the air it allows a chaser
 * jump-attack or a big/hi jump. On the ground the order is skill boot, skill003, attack, jump,
 * big/hi jump, then slide, dash, skill, item and key charge. SetTrigger and Play latch
 * isAnimaotrTriggered so only the first transition per entry is sent, and Check logs an error and
 * unlatches if that latch outlives 3 seconds. A skill press only sets isBootSkill; the next
 * grounded frame consumes it.
 */
using System;
using System.Text;
using UnityEngine;
using Cinemachine;
using static ChaseGame.GameConstants;

/// <summary>
/// 待機 IdleRun, IdleWalk
/// </summary>
public class PlayerCharaStateIdle : ChaseGamePlayerCharaState
{
    /// <summary>
    /// 最後に接地しているか
    /// </summary>
    bool isGrandedPrev;

    /// <summary>
    /// Latch set by SetTrigger, Play or the skill crossfade; while true no other trigger is sent
    /// from this state, and Check releases it after 3 s.
    /// </summary>
    bool isAnimaotrTriggered;
    int triggeredHash;
    float triggeredTimestamp;
    /// <summary>
    /// Cooldown counting down by updateTime; the skill can boot only while it is below zero, and
    /// each boot sets it to 0.3 s.
    /// </summary>
    float skillFireTimer;

    /// <summary>
    /// ステート開始
    /// </summary>
    /// <param name="animator"></param>
    public override void OnEnter(Animator animator)
    {
        // Seeded on entry so the grounded state recorded for the timeout log is valid before the
        // first update.
        this.isGrandedPrev = this.IsGrounded;

        this.isAnimaotrTriggered = false;
        this.triggeredHash = 0;
        this.triggeredTimestamp = 0.0f;
        this.skillFireTimer = 0.0f;

        // skill003Call is kept only when this entry comes with a pending Skill003 request.
        if (this.request.GetRequest() != Request.Type.Skill003)
        {
            this.shareData.skill003Call = false;
        }

        // Entering while a dash is active plays the dash voice, using H_ for the Getter role and
        // O_ otherwise.
        if ( this.shareData.dashing || 
            this.parameter.events.Dash.IsActivatingDash())
        {
            if (this.Role == Role.Getter)
            {
                PlayVox(true, "H_DASH1", IChasePlayerAudio.Priority.Low);
            }
            else
            {
                PlayVox(true, "O_DASH1", IChasePlayerAudio.Priority.Low);
            }
        }
    }

    /// <summary>
    /// ステート終了
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="hashFrom"></param>
    /// <param name="hashTo"></param>
    public override void OnExit(Animator animator, int hashFrom, int hashTo)
    {
        // Buffered keys are cleared on exit so they are not replayed by the next state.
        this.shareData.fastInput.Clear();
    }
        
    /// <summary>
    /// ステート毎更新
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="animationStateInfo"></param>
    public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
    {

        // 回転は毎回更新
        output.velocity = this.CalculateMove(1.0f);
        // Rotation follows the velocity computed on the line above.
        output.rotation = this.CalculateRotation(output.velocity);

        var input = this.BattleInput;
        var now = System.DateTime.UtcNow;
        // PlayerItem, PlayerSkill and Dash are null-checked where used below, and KeyPowerCharge
        // is null-checked before CanCharge.
        bool keypowerOperatable = this.parameter.events.KeyPowerCharge != null && this.parameter.events.KeyPowerCharge.CanCharge();

        // Example: after a boot at 0.3, about 0.3 s of updates must pass before the timer is below
        // zero again.
        this.skillFireTimer -= updateTime;

        // ダッシュ状態解除
        // ダッシュボタンが離されたら解除
        Request.Type request = this.request.GetRequest();

        // Releasing the button ends the dash and re-enables it; the next press can start a new
        // one.
        if (!input.IsDashButtonPress() && this.parameter.events.Dash != null && this.shareData.dashing)
        {
            this.parameter.events.Dash.DeactivateDash();
            // ダッシュ動作は一度リリースされないと再度できない
            this.shareData.dashing = false;
            this.shareData.dashBtnEnable = true;
        }
        else if ( input.IsDashButtonPress() && this.parameter.events.Dash != null && this.shareData.dashing &&
            !this.parameter.events.Dash.IsActivatingDash() )
        {
            // Button still held but the Dash component has stopped on its own: the dash flag is
            // cleared while dashBtnEnable stays false, so a release is needed before dashing
            // again.
            this.parameter.events.Dash.DeactivateDash();
            // ダッシュ動作は一度リリースされないと再度できない
            this.shareData.dashing = false;
        }

        // A pending normal jump wins regardless of ground state; the request is cleared by the
        // jump state's OnEnter.
        if (request == Request.Type.NormalJump)
        {
            this.SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_JUMP);
        }
        else if (request == Request.Type.NormalSliding)
        {
        }
        else if (!this.IsGrounded)
        {
            // In the air only chasers pressing action get a jump-attack; otherwise a big/hi jump
            // request is honoured and cleared.
            if (this.Role == Role.Chaser && input.IsActionButtonOn())
            {
                this.SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_JUMPATTACK);
            }
            else if (request == Request.Type.BigJump || request == Request.Type.HiJump)
            {
                this.SetTrigger(animator, request == Request.Type.BigJump ? PlayerCharaStateKey.TRIGGER_HASH_BIGJUMP : PlayerCharaStateKey.TRIGGER_HASH_HIJUMP);
	            this.request.ClearRequest();
            }
        }
        else
        {
            // Set on an earlier frame by the skill button branch below; consumed on this grounded
            // frame.
            if (this.shareData.isBootSkill)
            {
                if (this.shareData.ExistsSkill(SkillType.ChinonAilesMaudites))
                {
                    // A direct 0.25 s crossfade is used instead of SetTrigger, so the latch fields
                    // are set by hand here.
                    animator.CrossFade(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL002, 0.25f);
                    this.isAnimaotrTriggered = true;
                    this.triggeredHash = PlayerCharaStateKey.TRIGGER_HASH_UNIQUESKILL002;
                    this.triggeredTimestamp = Time.time;
                }

                // Cleared whether or not the skill type matched, so a boot is attempted once per
                // press.
                this.shareData.isBootSkill = false;
            }
            else if ( request == Request.Type.Skill003)
            {
                // Moving plays the jump variant from time 0 via Play; standing uses the idle
                // variant trigger.
                if (this.output.velocity.sqrMagnitude > float.Epsilon)
                {
                    this.Play(animator, PlayerCharaStateKey.STATE_HASH_UNIQUESKILL003JUMP);
                }
                else
                {
                    this.SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_UNIQUESKILL003IDLE);
                }
            }
            else if(input.IsActionButtonOn() || this.shareData.fastInput.IsKeyExists(PlayerFastInput.Key.Action, now))
            {
                // Only chasers attack, but any role pressing action takes this branch, so no lower
                // branch runs this frame.
                if ( this.Role == Role.Chaser)
                {
                    bool sliding = this.output.velocity.sqrMagnitude > float.Epsilon;
                    // Stored for the attack state's OnEnter, which uses it as the starting
                    // velocity and whose combo logic reads it to choose moving or standing.
                    this.shareData.AttackVelocity = this.output.velocity;
                    if (sliding)
                    {
                        this.SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_MOVEATTACK1);
                    }
                    else
                    {
                        this.SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_STANDATTACK1);
                    }
                }
            }
            else if ( input.IsJumpButtonOn() ||
                this.shareData.fastInput.IsKeyExists(PlayerFastInput.Key.Jump, now))
            {
                // Walls and unjumpable objects block a plain jump; the next branch allows it via
                // the jump-through ability at a cost.
                if (!this.IsOnWall && !this.IsOnNotJumpableObj)
                {
                    // 何もないのでジャンプする
                    this.SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_JUMP);
                }
                else if (this.IsOnJumpThroughObj && shareData.abilityJumpableOnWall)
                {
                    this.shareData.jumpThroughWall = true;
                    this.parameter.events.PlayerAbility.ConsumeCost(AbilityCostTiming.JumpOnJumpObject);
                    this.SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_JUMP);
                }
            }
            else if (request == Request.Type.BigJump || request == Request.Type.HiJump)
            {
                this.SetTrigger(animator, request == Request.Type.BigJump ? PlayerCharaStateKey.TRIGGER_HASH_BIGJUMP : PlayerCharaStateKey.TRIGGER_HASH_HIJUMP);
	            this.request.ClearRequest();
            }
            else
            {
                // Sliding needs the character off a wall and the sliding recast finished; a slide
                // press otherwise does nothing and skips dash, skill, item and charge.
                if (!this.IsOnWall &&
                    (input.IsSlideButtonOn() || this.shareData.fastInput.IsKeyExists(PlayerFastInput.Key.Sliding, now)))
                {
                    if (this.shareData.SlidingRecast.IsRecastEnd)
                    {
                        this.SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_SLIDING);
                    }
                }
                else if (this.shareData.dashBtnEnable &&
                    input.IsDashButtonPress() && this.parameter.events.Dash != null &&
                    this.parameter.events.Dash.IsDashable()) 
                {
                    // dashBtnEnable false means holding the button cannot restart a dash until it
                    // is released.
                    this.parameter.events.Dash.ActivateDash();
                    this.shareData.dashing = true;
                    this.shareData.dashBtnEnable = false;
                }
                else if ( this.parameter.events.PlayerSkill != null &&
                    this.parameter.events.PlayerSkill.CanUse() && input.IsSpecialButtonOn() && (this.skillFireTimer < 0.0f))
                {
                    // Only sets the flag and spends the gauge; the skill animation starts on the
                    // next grounded update.
                    this.shareData.isBootSkill = true;
                    this.skillFireTimer = 0.3f;
                    this.parameter.events.PlayerSkill.GaugeUse();
                }
                else if(this.parameter.events.PlayerItem != null &&
                    this.parameter.events.PlayerItem.CanUse() && input.IsSpecialButtonOn())
                {
                    this.parameter.events.PlayerItem.UseItem();
                }
                else if (keypowerOperatable && input.IsActionButtonPress())
                {
                    // Charging uses the held state of the action button, checked only when nothing
                    // above took the frame.
                    this.parameter.events.KeyPowerCharge.TryCharge();
                }
            }

        }

        this.isGrandedPrev = this.IsGrounded;
        // Set when the ceiling check at the current position hits while grounded.
        this.output.slidingObstacleDisable = PlayerCharaStateSliding.IsHitCeiling(this.parameter.position) && this.IsGrounded;
        // Runs every frame so a latched trigger that never changed state is reported and released
        // after 3 s.
        this.Check(animator);
    }
  
    /// <summary>
    /// Sends a trigger only if nothing has been sent yet this entry, then records what was sent and
    /// when for Check.
    /// </summary>
    protected virtual void SetTrigger(Animator animator, int triggerName)
    {
        if (!this.isAnimaotrTriggered)
        {
            animator.SetTrigger(triggerName);
            // A zero-time Update makes the animator evaluate the trigger right away instead of on
            // its next step.
            animator.Update(0.0f);
            this.isAnimaotrTriggered = true;
            this.triggeredHash = triggerName;
            this.triggeredTimestamp = Time.time;
        }
    }

    protected virtual void Play(Animator animator, int hash)
    {
        if (!this.isAnimaotrTriggered)
        {
            // Restarts the state on layer 0 at normalized time 0, then latches like SetTrigger.
            animator.Play(hash, 0, 0);
            animator.Update(0.0f);
            this.isAnimaotrTriggered = true;

            this.triggeredHash = hash;
            this.triggeredTimestamp = Time.time;
        }
    }

    /// <summary>
    /// After 3 s with the latch still set, logs the sent hash and name, transition state, last
    /// grounded state and every trigger still set, then unlatches so a new transition can be sent.
    /// </summary>
    void Check(Animator animator)
    {
        if (this.isAnimaotrTriggered && Time.time - this.triggeredTimestamp > 3.0f)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append($"{this.GetType()} state timeout {triggeredHash}/{PlayerCharaStateKey.TriggerHash2Name(triggeredHash)} {animator.IsInTransition(0)} {this.isGrandedPrev} ");
            foreach(var param in animator.parameters)
            {
                if (param.type == AnimatorControllerParameterType.Trigger)
                {
                    if (animator.GetBool(param.nameHash))
                    {
                        builder.Append($" {param.name}");
                    }
                }
            }
            Debug.LogError(builder.ToString());
            this.isAnimaotrTriggered = false;
        }
    }
}
