/*
 * Does nothing during the fire state except clear a pending big-jump request on exit; any other
 * pending request is kept.
 */
using System;
using ChaseGame;
using UnityEngine;

public class PlayerCharaStateUniqueSkill006Fire : ChaseGamePlayerCharaState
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
    }
}
