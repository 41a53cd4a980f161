/*
 * Runs the chaser's two-step attack combo, shared by four subclasses that set the combo index (1
 * or 2) and whether the attack is standing or moving. OnEnter fixes the entry velocity: zero when
 * standing, otherwise the value stored in shareData.AttackVelocity. It also restarts the easing
 * timer and plays the voice and sound for the combo step; step 1 picks a random voice letter that
 * step 2 reads back from shareData. Each frame OnUpdate buffers inputs and steers a moving attack
 * with a speed factor that eases from 0.95 to 0.6 over one second, and it opens a combo buffer in
 * the last 0.15 s of the clip. A buffered action fires the other step's trigger, chosen as moving
 * or standing from the recorded velocity. Otherwise Idle fires when the clip completes, and jump
 * requests can cut in until end is set.
 */
using System;
using UnityEngine;

/// <summary>
/// 攻撃状態
/// </summary>
public class PlayerCharaStateAttackBase : ChaseGamePlayerCharaState
{
    /// <summary>
    /// 攻撃時の速度
    /// </summary>
    public const string SHARE_DATA_NAME_ATTACK_VELOCITY = "Attack.Velocity";

    /// <summary>
    /// 攻撃ボイスの切替パターン
    /// </summary>
    public const string SHARE_DATA_NAME_ATTACK_VOICE_PATTERN = "Attack.VoicePattern";

    /// <summary>
    /// Speed factor passed to CalculateMove at the start of the attack (MAX) and from
    /// ATTENUATE_TIME onward (MIN), linearly interpolated in between.
    /// </summary>
    const float SPEED_RATE_MAX = 0.95f;
    const float SPEED_RATE_MIN = 0.6f;

    /// <summary>
    /// 減衰時間
    /// </summary>
    const float ATTENUATE_TIME = 1.0f;

    /// <summary>
    /// 先行入力受付済フラグ
    /// </summary>
    private bool m_bAttackReserve = false;

    /// <summary>
    /// 攻撃時の速度
    /// </summary>
    Vector3 m_Verocity = new Vector3();

    /// <summary>
    /// 減衰で加算する速度
    /// </summary>
    Vector3 m_Attenuate = new Vector3();

    /// <summary>
    /// Seconds since OnEnter, summed from updateTime; it drives the 0.95 to 0.6 speed easing.
    /// </summary>
    float m_AttenuateTimer;

    /// <summary>
    /// Subclasses set 1 or 2; value 1 plays the first voice and ATTACK1 sound, any other value
    /// plays the second, and the combo triggers are only fired for 1 and 2.
    /// </summary>
    protected virtual int attackComboIdx { get; set; }
    /// <summary>
    /// True keeps the output velocity at the zero set in OnEnter for the whole state; false lets
    /// the stick steer the attack each frame.
    /// </summary>
    protected virtual bool stand { get; set; }

    /// <summary>
    /// ステート開始
    /// </summary>
    /// <param name="animator"></param>
    public override void OnEnter(Animator animator)
    {
        // Cleared so a press buffered during the previous combo step does not chain this step
        // before its own window opens.
        m_bAttackReserve = false;

        if (this.stand)
        {
            // 地上攻撃は直前に移動している方向を参照せず完全固定
            m_Verocity = Vector3.zero;
        }
        else
        {
            // For a moving attack this is the velocity recorded before entry, either by the idle
            // state when the attack started or by OnUpdate here when action was pressed during
            // step 1.
            m_Verocity = this.shareData.AttackVelocity;
        }

        m_Attenuate = -m_Verocity * 0.8f;
        // Restarting at zero makes each combo step ease from full speed again.
        m_AttenuateTimer = 0.0f;

        if (attackComboIdx == 1)
        {
            FirstVoice();
            // The character id is zero-padded to three digits, e.g. idChara 7 gives
            // "SFX_BTL_007_ATTACK1".
            PlaySfx(false,  $"SFX_BTL_{this.parameter.idChara.ToString("000")}_ATTACK1");
        }
        else
        {
            SecondVoice();
            PlaySfx(false, $"SFX_BTL_{this.parameter.idChara.ToString("000")}_ATTACK2");
        }

        // Re-arms the transition logic in OnUpdate for this attack.
        this.end = false;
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
    /// Keys recorded into the shared input buffer every frame; only Action is queried here, but
    /// Jump and Sliding stay buffered for the state that follows.
    /// </summary>
    static readonly PlayerFastInput.Key[] fastKeyList = new PlayerFastInput.Key[] {
        PlayerFastInput.Key.Jump,
        PlayerFastInput.Key.Sliding,
        PlayerFastInput.Key.Action
    };

    /// <summary>
    /// Set once this state has fired its exit trigger (Idle, a combo step at clip end, or a jump),
    /// after which no further exit or jump triggers are fired.
    /// </summary>
    bool end = false;

    /// <summary>
    /// ステート毎更新
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="animationStateInfo"></param>
    public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
    {
        // One timestamp is used for both recording and querying the buffer, so all checks in this
        // frame compare against the same instant.
        var now = System.DateTime.UtcNow;
        this.shareData.fastInput.Update(this.BattleInput, now, fastKeyList);

        // 移動と回転を更新。

        // 減衰タイマー
        this.m_AttenuateTimer += updateTime;

        // Standing attacks skip steering entirely and just output the fixed velocity below.
        if (!stand)
        {
            // 減衰時間
            float frame = 0f;
            // Converts elapsed time to a 0..1 progress value, clamped to 1 after ATTENUATE_TIME.
            if (this.m_AttenuateTimer < ATTENUATE_TIME)
            {
                frame = this.m_AttenuateTimer / ATTENUATE_TIME;
            }
            else
            {
                frame = 1.0f;
            }

            // 攻撃中の移動速度
            // 直前の入力に従う
            Vector3 inputStick = new Vector3(this.BattleInput.GetHorizontal(), 0, this.BattleInput.GetVertical());
            // A stick at rest falls back to the character's facing, so a moving attack keeps going
            // forward instead of stopping.
            if (inputStick.sqrMagnitude < float.Epsilon)
            {
                // 入力を検知しなかった場合は、前方向として扱う。
                inputStick = this.parameter.rotation * Vector3.forward;
                // Flattened so the normalized direction stays horizontal even if the rotation
                // tilts the forward vector.
                inputStick.y = 0;
            }
            // Normalizing makes speed independent of stick tilt: a half tilt moves as fast as a
            // full one, with only multiple scaling it.
            inputStick.Normalize();

            // Example: 0.5 s in, frame is 0.5 and multiple is 0.95 + (0.6 - 0.95) * 0.5 = 0.775.
            float multiple = Mathf.Lerp(SPEED_RATE_MAX, SPEED_RATE_MIN, Mathf.Clamp01(frame));

            // 移動量を算出する。
            output.velocity = this.CalculateMove(multiple, inputStick.x, inputStick.z);

            // 回転を算出する。
            output.rotation = this.CalculateRotation(output.velocity);
        }
        else
        {
            // m_Verocity is zero here because stand was true in OnEnter.
            output.velocity = m_Verocity;
        }

        if (this.BattleInput.IsActionButtonOn())
        {
            // Recorded on action press so the next combo step can choose the moving variant when
            // this is non-zero or the standing one when it is zero.
            Vector3 velo = this.CalculateMove(1.0f);
            this.shareData.AttackVelocity = velo;
        }

        // 先行入力待ち
        if (!m_bAttackReserve)
        {
            // Layer 0 clips; with none playing the buffer window never opens this frame.
            AnimatorClipInfo[] clipInfos = animator.GetCurrentAnimatorClipInfo(0);
            if (clipInfos.Length > 0)
            {
                AnimatorClipInfo info = clipInfos[0];

                // n秒前になったら先行入力受付を開始
                float clip_second = info.clip.length * animationStateInfo.normalizedTime;
                // The window opens in the last 0.15 s: e.g. a 0.8 s clip at normalizedTime 0.85
                // has 0.68 s elapsed and 0.12 s left, so a buffered Action is accepted.
                if (info.clip.length - clip_second <= 0.15f)
                {
                    if (this.shareData.fastInput.IsKeyExists(PlayerFastInput.Key.Action, now))
                    {
                        this.m_bAttackReserve = true;
                        this.Logger?.Log("攻撃先行入力受付");
                    }
                }
            }
        }

        // Once a press is accepted the next step's trigger is set right away, without waiting for
        // clip end; step 1 leads to step 2 and step 2 back to step 1.
        if (!end && m_bAttackReserve)
        {
            // Any non-zero recorded velocity selects the moving attack; zero selects the standing
            // one.
            if (this.shareData.AttackVelocity.sqrMagnitude > float.Epsilon)
            {
                if (attackComboIdx == 1)
                {
                    animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_MOVEATTACK2);
                }
                else if(attackComboIdx == 2)
                {
                    animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_MOVEATTACK1);
                }
            }
            else
            {
                if (attackComboIdx == 1)
                {
                    animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_STANDATTACK2);
                }
                else if (attackComboIdx == 2)
                {
                    animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_STANDATTACK1);
                }
            }

            // Clearing the buffer stops the same Action press from being accepted again by the
            // next state.
            this.shareData.fastInput.Clear();
        }

        if (!end)
        {
            // normalizedTime reaches 1 when the clip has played through once.
            if (animationStateInfo.normalizedTime >= 1.0f)
            {
                Log($"end {animationStateInfo.normalizedTime} {PlayerCharaStateKey.FullPathHash2Name(animationStateInfo.fullPathHash)}");

                // The combo trigger is set again at clip end, using the same moving/standing
                // choice as above.
                if (m_bAttackReserve)
                {
                    if (this.shareData.AttackVelocity.sqrMagnitude > float.Epsilon)
                    {
                        if (attackComboIdx == 1)
                        {
                            animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_MOVEATTACK2);
                        }
                        else if (attackComboIdx == 2)
                        {
                            animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_MOVEATTACK1);
                        }
                    }
                    else
                    {
                        if (attackComboIdx == 1)
                        {
                            animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_STANDATTACK2);
                        }
                        else if (attackComboIdx == 2)
                        {
                            animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_STANDATTACK1);
                        }
                    }

                    this.shareData.fastInput.Clear();
                }
                else
                {
                    // 先行入力していない場合
                    animator.SetTrigger("Idle");
                }

                // After this, no further triggers from this state are fired, including jumps.
                this.end = true;
            }
        }

        // 先行入力を取りこぼさない
        var request = this.request.GetRequest();
        // BigJump and HiJump requests take priority over NormalJump and return early; each
        // consumed request is cleared so it does not fire twice.
        if(!end)
        {
            if (request == Request.Type.BigJump || request == Request.Type.HiJump)
            {
                animator.SetTrigger(request == Request.Type.BigJump ? PlayerCharaStateKey.TRIGGER_HASH_BIGJUMP : PlayerCharaStateKey.TRIGGER_HASH_HIJUMP);
                this.request.ClearRequest();
                this.end = true;
                return;
            }
        }
        if (!end && request == Request.Type.NormalJump)
        {
            animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_JUMP);
            this.request.ClearRequest();
            this.end = true;
        }
    }
    /// <summary>
    /// Random.Range with ints excludes the upper bound, so values are 0, 1 or 2, mapped to A, B or
    /// C.
    /// </summary>
    void FirstVoice()
    {
        int random = UnityEngine.Random.Range(0, 3);
        string pattern = random switch
        {
            0 => "A",
            1 => "B",
            _ => "C",
        };

        // Stored in shareData so SecondVoice, running in another state instance, plays the
        // matching pattern.
        this.shareData.AttackVoicePattern = pattern;
        PlayVox(true, $"O_ATTACK_{pattern}1", IChasePlayerAudio.Priority.Normal);
    }
    void SecondVoice()
    {
        // Builds the line from the stored letter, e.g. pattern "B" gives "O_ATTACK_B2".
        PlayVox(true, $"O_ATTACK_{this.shareData.AttackVoicePattern}2", IChasePlayerAudio.Priority.Normal);
    }
}
