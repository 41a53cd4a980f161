/*
 * Performs one jump of a repeating skill. The first update after entry sets an upward speed of
 * JUMP_VELOCITY and every later update sets zero, with horizontal movement at 0.85 throughout. A
 * step counter then waits for the fall and the landing. On the ground it replays the jump state
 * when a Skill003 request is pending and the character moves, goes to the skill idle when the
 * request is pending but the character is still, or goes to idle when no request is pending and
 * skill003Call is set. Subclasses can change the speed, sound and effect through the virtual
 * members.
 */
using ChaseGame;
using UnityEngine;
using static UJKAudio;

public class PlayerCharaStateUniqueSkill003Jump : ChaseGamePlayerCharaState
{
    private bool trigger;

    protected virtual float JUMP_VELOCITY { get; } = 6;
    protected virtual string JUMP_SE { get; } = "SFX_BTL_003_SKILL3";

    private float m_JumpVelocity;

    private int step;
    /// <summary>
    /// ジャンプ終了タイミング調査用のタイマー
    /// </summary>
    private float m_Timer;

    public override void OnEnter(Animator animator)
    {
        this.m_JumpVelocity = JUMP_VELOCITY;
        this.step = 0;
        this.trigger = false;
        m_Timer = 0;

        PlaySfx(false, JUMP_SE);

        // 煙エフェクト
        OnEffectEmmit();
    }

    public override void OnExit(Animator animator, int hashFrom, int hashTo)
    {
    }

    public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
    {
        this.output.velocity = CalculateMove(0.85f);
        // Only the first update carries JUMP_VELOCITY, 6 by default, because m_JumpVelocity is
        // zeroed at the end of every update; the step checks wait for that zero, so they begin on
        // the second update.
        this.output.velocity.y = this.m_JumpVelocity;
        this.output.rotation = CalculateRotation(this.output.velocity);

        m_Timer += updateTime;
        var request = this.request.GetRequest();
        if (!trigger && this.m_JumpVelocity == 0)
        {
            if (this.step == 0 && m_Timer > 0.5f && (parameter.velocity.y < float.Epsilon))
            {
                // 落下中でないと判定できない場合があるので0.5秒後以降かつ落下中のときにStepを進める
                this.step = 1;
            }

            // Steps 1 to 2 and the step-2 check can both happen in one frame, so a landing is
            // acted on in the frame it is first seen.
            if (this.step == 1 && IsGrounded)
            {
                this.step = 2;
            }

            if (this.step == 2 && IsGrounded)
            {
                if (request == Request.Type.Skill003)
                {
                    if (this.output.velocity.sqrMagnitude > float.Epsilon)
                    {
                        // Plays the jump state again from normalized time 0 instead of going
                        // through a trigger.
                        animator.Play(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL003JUMP, 0, 0);
                        this.trigger = true;
                    }
                    else
                    {
                        animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_UNIQUESKILL003IDLE);
                        this.trigger = true;
                    }
                }
                else
                {
                    if (request != Request.Type.Skill003 && shareData.skill003Call)
                    {
                        animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_IDLE);
                        this.trigger = true;
                    }
                }
            }
        }

        // Only big and high jump requests are cleared here; other requests stay pending.
        if (request == Request.Type.BigJump || request == Request.Type.HiJump)
        {
            this.request.ClearRequest();
        }

        // 一度だけジャンプさせるようにする
        this.m_JumpVelocity = 0;
    }

    /// <summary>
    /// エフェクト発行処理
    /// </summary>
    protected virtual void OnEffectEmmit()
    {
        Effect?.JumpEffect();
    }
}
