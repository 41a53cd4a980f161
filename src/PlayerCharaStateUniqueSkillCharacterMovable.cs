/*
 * Moves the character at full speed and turns it toward its movement each frame during a skill. It
 * handles dash start, release and expiry in the same way as the other skill states. On exit a
 * pending big-jump request is cleared. Entry does nothing, so dashBtnEnable keeps whatever earlier
 * states left in it.
 */
using System;
using ChaseGame;
using UnityEngine;

public class PlayerCharaStateUniqueSkillCharacterMovable : ChaseGamePlayerCharaState
{
    public override void OnEnter(Animator animator)
    {
    }

    public override void OnExit(Animator animator, int hashFrom, int hashTo)
    {
        if (request.GetRequest() == Request.Type.BigJump)
        {
            request.ClearRequest();
        }
    }

    public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
    {
        output.velocity = CalculateMove(1f);
        output.rotation = CalculateRotation(output.velocity);

        IChaseBattleInput input = BattleInput;
        IPlayerDash dash = parameter.events.Dash;
        // A dash starts only when the shared dashBtnEnable is set. Starting clears it, and only a
        // release sets it again, so holding the button through an expired dash does not start
        // another.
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
