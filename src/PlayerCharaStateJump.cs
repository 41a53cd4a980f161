/*
 * Runs the normal jump and, through subclasses, the big and hi jumps, which change launch speed,
 * sound and effect. OnEnter computes the launch speed, adds the parasol bonus, plays sound, voice
 * and effect, and consumes a NormalJump request. OnUpdate writes horizontal movement at 0.85 speed
 * and sets vertical velocity to m_JumpVelocity. That value is zeroed at the end of every update,
 * so the launch applies on the first frame only and landing logic starts on the second. After 0.5
 * s, falling or touching ground moves step to 1, and landing then fires idle. A latch allows one
 * trigger per entry, and Check forces idle if it stalls 3 s.
 */
using UnityEngine;
using static ChaseGame.GameConstants;

/// <summary>
/// ジャンプ状態
/// </summary>
public class PlayerCharaStateJump : ChaseGamePlayerCharaState
{
    /// <summary>
    /// 先行入力受付リストのキー群
    /// </summary>
    static readonly PlayerFastInput.Key[] fastInputKeyList = new PlayerFastInput.Key[] {
        PlayerFastInput.Key.Jump,
        PlayerFastInput.Key.Sliding,
    };

    /// <summary>
    /// ジャンプ速度
    /// </summary>
    protected virtual float JUMP_VELOCITY { get; } = 7.5f;

    bool isAnimaotrTriggered;
    int triggeredHash;
    float triggeredTimestamp;
    /// <summary>
    /// Launch speed for the first update only; zeroed after every OnUpdate, and a zero value
    /// enables the landing checks.
    /// </summary>
    float m_JumpVelocity;

    /// <summary>
    /// 0 while rising; 1 once the character is falling or grounded after 0.5 s, after which
    /// touching ground fires idle.
    /// </summary>
    int step;
    float m_Timer;

    Vector3 m_startPos;
    /// <summary>
    /// Highest position reached since entry, updated in OnUpdate whenever the current y is greater.
    /// </summary>
    Vector3 m_topPos;

    /// <summary>
    /// ジャンプSE
    /// </summary>
    protected virtual string JUMP_SE
    {
        get
        {
            // Reading this property consumes the jump-through flag, so the ability sound plays
            // once per jump-through.
            if(shareData.jumpThroughWall)
            {
                this.shareData.jumpThroughWall = false;
                return "SFX_BTL_002_ABILITY1";
            }

            // キャラに合わせて音を調整
            if (parameter.role == Role.Getter ||
                parameter.idChara == 5 ||
                parameter.idChara == 10 ||
                parameter.idChara == 11)
            {
                return "SFX_BTL_JUMP1_H";
            }
            else
            {
                return "SFX_BTL_JUMP1_O";
            }
        }
    }

    /// <summary>
    /// ジャンプVOX
    /// </summary>
    protected virtual string JUMP_VOX
    {
        get
        {
            if (parameter.role == Role.Getter)
            {
                return "H_JUMP1";
            }

            return "O_JUMP1";
        }
    }


    /// <summary>
    /// ステート開始
    /// </summary>
    /// <param name="animator"></param>
    public override void OnEnter(UnityEngine.Animator animator)
    {
        // 壁際なら足元とかが浮きだったりするので、補正を再度かけて
        // 地面に埋まるのを防止する。

        if (this.parameter.groundCheckResult.granded)
        {
            // Example for 7.5: toHeight is 0.375, and if the check position sits 0.1 above the
            // contact point, launch speed becomes 7.5 - 0.1 / 0.375 = about 7.23.
            float toHeight = JUMP_VELOCITY / 20;
            float fromHeight = parameter.groundCheckResult.position.y - parameter.groundCheckResult.contactPoint.y;
            // A position below the contact point counts as zero, so launch speed is never raised
            // above JUMP_VELOCITY this way.
            if (fromHeight < 0)
            {
                fromHeight = 0;
            }
            m_JumpVelocity = JUMP_VELOCITY - (fromHeight / toHeight);
        }
        else
        {
            m_JumpVelocity = JUMP_VELOCITY;
        }

        // パラソルジャンプの場合はジャンプ力を追加
        if (shareData.gimmickMotion == GimmickMotionType.Parasol)
        {
            // Parasol jumps add shareData.addJumpPower on top of the adjusted speed.
            m_JumpVelocity += shareData.addJumpPower;
        }

        // Resets step, latch, timer and trigger records so each jump starts fresh even when the
        // state instance is reused.
        this.step = 0;
        this.isAnimaotrTriggered = false;
        this.triggeredHash = 0;
        this.triggeredTimestamp = 0;
        this.m_Timer = 0;

        PlaySfx(false, this.JUMP_SE);

        // パラソルの場合はジャンプVOXを再生しない
        if (shareData.gimmickMotion != GimmickMotionType.Parasol)
        {
            PlayVox(false, this.JUMP_VOX, IChasePlayerAudio.Priority.Low);
        }

        this.OnEffectEmmit();

        // Consuming the request here stops OnUpdate from reading the same NormalJump and jumping
        // again.
        if (request.GetRequest() == Request.Type.NormalJump)
        {
            this.request.ClearRequest();
        }

        m_startPos = this.parameter.position;
        m_topPos = m_startPos;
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
        shareData.fastInput.Update(this.BattleInput, System.DateTime.UtcNow, fastInputKeyList);

        // Horizontal speed is 0.85 of normal; the y component is then replaced by the launch
        // speed, which is non-zero on the first frame only.
        output.velocity = this.CalculateMove(0.85f);
        output.velocity.y = this.m_JumpVelocity;

        output.rotation = this.CalculateRotation(output.velocity);

        if (this.m_topPos.y < this.parameter.position.y)
        {
            this.m_topPos =  this.parameter.position;
        }
        this.m_Timer += updateTime;

        // Skipped on the first frame, when m_JumpVelocity still holds the launch speed, and after
        // any trigger has been sent.
        if (!this.isAnimaotrTriggered && this.m_JumpVelocity == 0)
        {
            // The 0.5 s delay stops ground contact at take-off from counting as landing.
            if (this.step == 0 && this.m_Timer > 0.5f)
            {
                if ((this.parameter.velocity.y < float.Epsilon) || this.IsGrounded)
                {
                    this.step = 1;
                    this.Logger?.Log("step1");
                }
            }

            if (this.step == 1 && this.IsGrounded)
            {
                this.Logger?.Log("ground");
                this.SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_IDLE);
            }

            // A chaser can jump-attack any time after the first frame until another trigger is
            // sent, even before step 1.
            if (this.Role == Role.Chaser && !this.isAnimaotrTriggered && this.BattleInput.IsActionButtonOn())
            {
                this.SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_JUMPATTACK);
            }
        }

        // With the dash-in-action ability, releasing the button ends the dash and re-arms it, and
        // a dash that stopped while held is cleared without re-arming.
        if (shareData.abilityDashableInAction)
        {
            var input = this.BattleInput;
            IPlayerDash dash = this.parameter.events.Dash;
            if (!input.IsDashButtonPress() && dash != null && shareData.dashing)
            {
                dash.DeactivateDash();
                // ダッシュ動作は一度リリースされないと再度できない
                shareData.dashing = false;
                shareData.dashBtnEnable = true;
            }
            else if (input.IsDashButtonPress() && dash != null && shareData.dashing &&
                !dash.IsActivatingDash())
            {
                dash.DeactivateDash();
                shareData.dashing = false;
            }
        }

        var request = this.request.GetRequest();
        if(!this.isAnimaotrTriggered)
        {
            if (request == Request.Type.BigJump || request == Request.Type.HiJump)
            {
                // A big jump receiving another big or hi request restarts itself with a 0.25 s
                // fixed crossfade; the latch is not set, so later triggers this frame still go
                // out.
                if (this.GetType() == typeof(PlayerCharaStateBigJump))
                {
                    this.request.ClearRequest();
                    animator.CrossFadeInFixedTime(PlayerCharaStateKey.STATE_HASH_BIGJUMP, 0.25f);
                }
                else if (this.GetType() == typeof(PlayerCharaStateHiJump))
                {
                    // A hi jump only upgrades on a big jump request; a hi jump request is cleared
                    // and ignored.
                    if (request == Request.Type.BigJump)
                    {
                        // 大ジャンプのほうが威力があるのでこっちでリクエストを発行しなおす
                        SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_BIGJUMP);
                    }
                    this.request.ClearRequest();
                }
                else
                {
                    // The normal jump goes to whichever of big or hi was requested.
                    this.SetTrigger(animator, request == Request.Type.BigJump ? PlayerCharaStateKey.TRIGGER_HASH_BIGJUMP : PlayerCharaStateKey.TRIGGER_HASH_HIJUMP);
                    this.request.ClearRequest();
                }
            }
        }
        
        // A NormalJump request arriving mid-air fires another jump trigger; a NormalSliding
        // request ends the jump to idle.
        if (!this.isAnimaotrTriggered && request == Request.Type.NormalJump)
        {
            SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_JUMP);
            this.request.ClearRequest();
        }
        else if (!this.isAnimaotrTriggered && request == Request.Type.NormalSliding)
        {
            this.SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_IDLE);
        }

        // Zeroed after every update, making the launch a one-frame impulse and arming the landing
        // checks.
        this.m_JumpVelocity = 0;
        this.Check(animator);
    }

    /// <summary>
    /// Sends a trigger only if none has been sent this entry, applies it with a zero-time Update,
    /// and records hash and time for Check.
    /// </summary>
    protected virtual void SetTrigger(Animator animator, int triggerName)
    {
        if (!this.isAnimaotrTriggered)
        {
            animator.SetTrigger(triggerName);
            animator.Update(0.0f);
            this.isAnimaotrTriggered = true;
            this.triggeredHash = triggerName;
            this.triggeredTimestamp = Time.time;
        }
    }

    /// <summary>
    /// Logs the stalled trigger, step, grounded state and pending triggers, then unlatches and
    /// sends idle, which latches again and restarts the 3 s count.
    /// </summary>
    void Check(Animator animator)
    {
        if (this.isAnimaotrTriggered && Time.time - this.triggeredTimestamp > 3.0f)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append($"{GetType()} state timeout {triggeredHash}/{PlayerCharaStateKey.TriggerHash2Name(triggeredHash)} {animator.IsInTransition(0)} {step} {IsGrounded}");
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

            this.SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_IDLE);
        }
    }

    /// <summary>
    /// Default jump effect; the hi jump overrides this with its own effect.
    /// </summary>
    protected virtual void OnEffectEmmit()
    {
        this.Effect?.JumpEffect();
    }
}

/// <summary>
/// 大ジャンプ状態
/// </summary>
internal class PlayerCharaStateBigJump : PlayerCharaStateJump
{
    /// <summary>
    /// ジャンプ速度
    /// </summary>
    protected override float JUMP_VELOCITY { get; } = 12.0f;

    /// <summary>
    /// ジャンプSE
    /// </summary>
    protected override string JUMP_SE { get; } = "SFX_BTL_JUMP2";
}

/// <summary>
/// ハイジャンプ状態
/// </summary>
internal class PlayerCharaStateHiJump : PlayerCharaStateJump
{
    /// <summary>
    /// Replaces the normal jump effect with the hi jump effect through parameter.effect.
    /// </summary>
    protected override void OnEffectEmmit()
    {
        this.parameter.effect?.HiJumpEffect();
    }

    /// <summary>
    /// ジャンプ速度
    /// </summary>
    protected override float JUMP_VELOCITY { get; } = 8.5f;

    /// <summary>
    /// ジャンプSE
    /// </summary>
    protected override string JUMP_SE { get; } = "SFX_BTL_JUMP2";
}
