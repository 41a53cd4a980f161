/*
 * Calls the assigned OnClose callback whenever its Animator state is entered, if one is set.
 */
using UnityEngine;
using System;

public class EscapeGateAnimBehaviour : StateMachineBehaviour
{
    public System.Action OnClose { get; set; }
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnClose?.Invoke();
    }
}
