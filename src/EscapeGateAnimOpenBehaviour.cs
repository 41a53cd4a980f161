/*
 * Calls the assigned OnOpen callback when its Animator state is exited, if one is set.
 */
using UnityEngine;

public class EscapeGateAnimOpenBehaviour : StateMachineBehaviour
{
    public System.Action OnOpen { get; set; }
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnOpen?.Invoke();
    }
}
