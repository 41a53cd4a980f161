/*
 * Key-power charge state. On entry it plays the charge voice, and each update cancels the charge
 * unless the action button is held and the pending request is still Charge. Once the request
 * changes, it sets the Idle trigger, unless one is already set, and marks itself finished. If the
 * state is still running more than a second later, it logs an error and sets Idle again, repeating
 * once a second. Leaving the state always tries to cancel the charge.
 */
using static ChaseGame.GameConstants;
using UnityEngine;

public class PlayerCharaKeypowerCharge : ChaseGamePlayerCharaState
{
    private float timestamp;

    private bool finish;

    public override void OnEnter(Animator animator)
    {
        this.finish=false;
        PlayVox(true, "H_CHARGE1");
    }

    public override void OnExit(Animator animator, int hashFrom, int hashTo)
    {
        parameter.events.KeyPowerCharge?.TryCancel();
    }

    public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
    {
        var now = Time.time;
        if(finish)
        {
            if(now - timestamp > 1)
            {
                Debug.LogError($"{GetType()} timeout ");
                animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_IDLE);
                timestamp = now;
            }
            return;
        }
        var playerInput = BattleInput;
        var keypowerCharge = parameter.events.KeyPowerCharge != null && parameter.events.KeyPowerCharge.CanCharge();
        var type = request.GetRequest();
        var charge = playerInput.IsActionButtonPress();
        Logger?.Log($"z press:{charge} reqType:{type} canKeyPowerCharge:{keypowerCharge}");

        if(!charge || type != Request.Type.Charge)
        {
            parameter.events.KeyPowerCharge?.TryCancel();
        }

        if (type != Request.Type.Charge)
        {
            // Idle is set only when no trigger is already set, so an existing trigger is not
            // joined by Idle.
            if(!hasTrigger(animator))
            {
                animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_IDLE);
            }

            finish = true;
            timestamp = now;
        }
    }
    private bool hasTrigger( Animator animator)
    {
        // Checks every Trigger parameter; GetBool on a trigger reports whether it is currently
        // set.
        foreach (var param in animator.parameters)
        {
            if (param.type == AnimatorControllerParameterType.Trigger
                && animator.GetBool(param.nameHash))
            {
                return true;
            }
        }
        return false;
    }
}
