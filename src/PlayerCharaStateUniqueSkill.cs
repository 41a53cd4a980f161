/*
 * On entry, character id 3 also gets a sender effect, and every character plays the same voice;
 * exit and update do nothing.
 */
using ChaseGame;
using UnityEngine;

public class PlayerCharaStateUniqueSkill : ChaseGamePlayerCharaState
{
    public override void OnEnter(Animator animator)
    {
        if (parameter.idChara == 3)
        {
            parameter.effect?.Skill003SenderEffect();
        }

        PlayVox(true, "O_SKILL_SP1");
    }

    public override void OnExit(Animator animator, int hashFrom, int hashTo)
    {
    }

    public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
    {
    }
}
