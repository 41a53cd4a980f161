/*
 * Runs a charging phase of a skill. Each frame it adds time and switches the animator to the fire
 * trigger once the skill button reading is false or more than five seconds have passed. While the
 * special button is pressed, the character also moves at full speed and can start or stop a dash.
 * Entry starts a sound and keeps its instance id, and enables the dash button in the shared data.
 * Exit stops that sound and turns off any dash still running. Once the fire trigger is set, isEnd
 * skips every later update, movement included.
 */
using UnityEngine;
using ChaseGame;
using static UJKAudio;
using USnd;

public class PlayerCharaStateChargingUniqueSkillCharacterMovable : ChaseGamePlayerCharaState
{
    private bool isEnd;

    private float m_timer = 0;
    private const float MoveSpeed = 1f;
    /// <summary>
    /// Holds the id returned when the sound starts so OnExit can stop it; the error id means there
    /// is nothing to stop.
    /// </summary>
    private int seInstace = AudioDefine.INSTANCE_ID_ERROR;
    private const float FORCE_SHOT_TIME = 5.0f;

    public override void OnEnter(Animator animator)
    {
        m_timer = 0;
        isEnd = false;
        seInstace = PlaySfx(true, "SFX_BTL_013_SKILL1");
        // Setting this on entry lets a dash press in OnUpdate start a dash even if an earlier
        // state left the shared flag cleared.
        shareData.dashBtnEnable = true;
    }

    public override void OnExit(Animator animator, int hashFrom, int hashTo)
    {
        if (seInstace != AudioDefine.INSTANCE_ID_ERROR)
        {
            UJKAudio.Stop(seInstace);
        }

        IPlayerDash dash = parameter.events.Dash;
        if (dash != null && dash.IsActivatingDash())
        {
            dash.DeactivateDash();
        }
    }

    public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
    {
        // Returning early after the fire trigger is set keeps it from being set again on later
        // frames before the animator leaves this state.
        if (isEnd)
        {
            return;
        }

        m_timer += updateTime;
        var pressSkillButton = parameter.events.PlayerSkill006.IsSkillButtonTrigger();

        Debug.Log(string.Format("isPress:{0} timer:{1}", pressSkillButton, m_timer));

        // 一定時間停滞か発射ボタンが離されたら射撃に移行する
        if (!pressSkillButton || m_timer > FORCE_SHOT_TIME)
        {
            animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_UNIQUESKILL006FIRE);
            isEnd = true;
        }

        var input = BattleInput;
        // 方向指定
        if (input.IsSpecialButtonPress())
        {
            output.velocity = CalculateMove(MoveSpeed);
            output.rotation = CalculateRotation(output.velocity);

            IPlayerDash dash = parameter.events.Dash;
            // A press while the button is enabled and a dash is possible starts a dash and
            // disables the button. Releasing ends the dash and re-enables the button. Holding
            // after the dash stopped by itself only clears the dashing flag and leaves the button
            // disabled, so a new dash needs a fresh press.
            if (shareData.dashBtnEnable && input.IsDashButtonPress() && dash != null && dash.IsDashable())
            {
                dash.ActivateDash();
                shareData.dashing = true;
                shareData.dashBtnEnable = false;
            }
            else if (!input.IsDashButtonPress() && dash != null && shareData.dashing)
            {
                dash.DeactivateDash();
                shareData.dashing = false;
                shareData.dashBtnEnable = true;
            }
            else if (input.IsDashButtonPress() && dash != null && shareData.dashing && !dash.IsActivatingDash())
            {
                dash.DeactivateDash();
                shareData.dashing = false;
            }
        }
    }
}
