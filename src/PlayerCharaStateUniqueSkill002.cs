/*
 * Moves the character forward at full speed along its facing each frame, or along the stick while
 * the special button is on. It triggers idle once grounded without the ChinonAilesMaudites skill.
 * Jump and slide requests are cleared the frame they are seen and not acted on. SetTrigger and
 * Play share one flag, so only the first animator call after entry goes through. Exit clears the
 * fast-input buffer.
 */
using System;
using UnityEngine;
using static UJKAudio;
using ChaseGame;

public class PlayerCharaStateUniqueSkill002 : ChaseGamePlayerCharaState
{
	/// <summary>
	/// ひとつ前の接地状態
	/// </summary>
	private bool isGrandedPrev;
	private bool isAnimaotrTriggered;

	public override void OnEnter(Animator animator)
	{
		isGrandedPrev = IsGrounded;
		isAnimaotrTriggered = false;
	}

	public override void OnExit(Animator animator, int hashFrom, int hashTo)
	{
		shareData.fastInput.Clear();
	}

	public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
	{
		var velocity = parameter.rotation * Vector3.forward;
		velocity.y = 0;
		velocity.Normalize();

		var input = BattleInput;
		var skillKeyPower = parameter.events.KeyPowerCharge != null
			? parameter.events.KeyPowerCharge.CanCharge()
			: false;

		var request = this.request.GetRequest();
		// Requests are checked before landing, so on a frame that clears one the idle trigger is
		// not set even when grounded.
		if (request == Request.Type.BigJump ||
			request == Request.Type.HiJump ||
			request == Request.Type.NormalJump ||
			request == Request.Type.NormalSliding)
		{
			// 飛ぶ系は即座に消す
			this.request.ClearRequest();
		}
		else if (!shareData.ExistsSkill(GameConstants.SkillType.ChinonAilesMaudites) && IsGrounded)
		{
			// フィールドに接地した
			SetTrigger(animator, PlayerCharaStateKey.TRIGGER_HASH_IDLE);
		}
		else if (input.IsSpecialButtonOn())
		{
			// スペシャルボタン中は入力方向へ移動する
			velocity = new Vector3(BattleInput.GetHorizontal(), 0, BattleInput.GetVertical());
			// With no stick input this normalizes a zero vector, which Unity leaves at zero, so a
			// zero direction reaches CalculateMove.
			velocity.Normalize();
		}

		output.velocity = CalculateMove(1f, velocity.x, velocity.z);
		output.rotation = CalculateRotation(output.velocity);
		isGrandedPrev = IsGrounded;
	}

	/// <summary>
	/// トリガーのセット
	/// 記載したアニメータートリガーが一度も呼ばれていないときに有効
	/// </summary>
	/// <param name="animator"></param>
	/// <param name="triggerName"></param>
	protected virtual void SetTrigger(Animator animator, int triggerName)
	{
		// OnEnter resets the flag, so grounded frames in a row set the idle trigger only once per
		// entry.
		if (!this.isAnimaotrTriggered)
		{
			animator.SetTrigger(triggerName);
			this.isAnimaotrTriggered = true;
		}
	}
	protected virtual void Play(Animator animator, int hash)
	{
		if (!this.isAnimaotrTriggered)
		{
			animator.Play(hash, 0, 0.0f);
			this.isAnimaotrTriggered = true;
		}
	}
}
