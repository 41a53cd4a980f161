/*
 * Opens a skill with a voice and a sound. Each frame it adds time and sets the fire trigger after
 * 3 seconds, or when the skill button reading is false after at least 0.75 seconds. While the
 * special button is pressed, the character stands still and turns toward the stick at no more than
 * MAX_RPM degrees per second, keeping its facing when there is no input. After the fire trigger,
 * isEnd skips every later update, turning included. Exit stops the sound started on entry.
 */
using System;
using ChaseGame;
using UnityEngine;
using static UJKAudio;
using USnd;

public class PlayerCharaStateUniqueSkill006Start : ChaseGamePlayerCharaState
{
    private bool isEnd;

    private float m_timer = 0;
    private const float FORCE_SHOT_TIME = 3.0f;
    private const float SHOTABLE_TIME = 0.75f; // 誤爆防止のため最低押下時間
    private int seInstace = AudioDefine.INSTANCE_ID_ERROR;
    
    // 1秒間に回転できる値
    private const float MAX_RPM = 45f;

    public override void OnEnter(Animator animator)
    {
        m_timer = 0;
        isEnd = false;

        PlayVox(true, "O_SKILL_SP1");
        seInstace = PlaySfx(true, "SFX_BTL_006_SKILL1");
        Debug.Log("PlayerCharaStateUniqueSkill006 enter");
    }

    public override void OnExit(Animator animator, int hashFrom, int hashTo)
    {
        if (seInstace != AudioDefine.INSTANCE_ID_ERROR)
        {
            UJKAudio.Stop(seInstace);
        }
        Debug.Log("PlayerCharaStateUniqueSkill006 exit");
    }

    public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
    {
        if (isEnd)
        {
            return;
        }

        m_timer += updateTime;
        bool pressSkillButton = parameter.events.PlayerSkill006.IsSkillButtonTrigger();

        Debug.Log(string.Format("isPress:{0} timer:{1}", pressSkillButton, m_timer));

        // 強制発射または、一定時間経過後にキーが離された場合に発射に移行する
        if (m_timer > FORCE_SHOT_TIME || (!pressSkillButton && m_timer > SHOTABLE_TIME))
        {
            animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_UNIQUESKILL006FIRE);
            isEnd = true;
        }

        var input = BattleInput;
        // 方向指定
        if (input.IsSpecialButtonPress())
        {
            Vector3 velocity = new Vector3(input.GetHorizontal(), 0, input.GetVertical());
            Vector3 transitForward = parameter.rotation * Vector3.forward;

            if (velocity.sqrMagnitude < float.Epsilon)
            {
                //入力が無いので現在向いているベクトルを
                velocity = transitForward;
                velocity.y = 0;
            }

            float angle = Vector3.Angle(transitForward, velocity);
            // Y軸の回転信号(正否で左右、非0で入力方向がある)
            float sign = Vector3.Cross(transitForward, velocity).y;

            // スムーズに回す
            float move = MAX_RPM * Time.deltaTime;

            // When the remaining angle fits within one step, the input direction is used as it is,
            // snapping onto it.
            if (angle > move)
            {
                velocity = Quaternion.AngleAxis(move * (sign >= 0 ? 1 : -1), Vector3.up) * transitForward;
            }

            velocity.Normalize();

            // Velocity is zeroed, so in this branch the character only turns in place.
            output.velocity = Vector3.zero;
            output.rotation = CalculateRotation(velocity);
        }
    }
}
