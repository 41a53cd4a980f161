/*
 * Keeps the character moving at 0.85 speed while in this skill's idle. On the ground it picks one
 * hand-off: a jump when a Skill003 request is pending and the character is moving, or idle when no
 * Skill003 request is pending but the shared skill003Call flag is set. Movement goes on after the
 * trigger flag is set; only the hand-off checks stop.
 */
using UnityEngine;
using ChaseGame;

public class PlayerCharaStateUniqueSkill003Idle : ChaseGamePlayerCharaState
{
	private bool trigger;

	public override void OnEnter(Animator animator)
	{
		this.trigger = false;
	}

	public override void OnExit(Animator animator, int hashFrom, int hashTo)
	{
	}

	public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
	{
		this.output.velocity = CalculateMove(0.85f);
		this.output.rotation = CalculateRotation(this.output.velocity);

		if (this.trigger)
			return;

		var request = this.request.GetRequest();
		if (IsGrounded)
		{
			if (request == Request.Type.Skill003)
			{
				if (this.output.velocity.sqrMagnitude > float.Epsilon)
				{
					animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_UNIQUESKILL003JUMP);
					this.trigger = true;
				}
			}
			else
			{
				if (request != Request.Type.Skill003 && shareData.skill003Call)
				{
					animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_IDLE);
					this.trigger = true;
				}
			}
		}

		// Jump and slide requests are cleared whether grounded or not, but only until a trigger is
		// set, since the early return skips this.
		if (request == Request.Type.BigJump ||
			request == Request.Type.HiJump ||
			request == Request.Type.NormalJump ||
			request == Request.Type.NormalSliding)
		{
			this.request.ClearRequest();
		}
	}
}
