/*
 * Drives the player's jump-attack animator state. On entry it plays a random attack voice and the
 * character's attack sound. On each update it buffers input, steers with reduced movement and,
 * after landing, picks the next state by setting one animator trigger. Once the end flag is set,
 * later updates only keep moving the character.
 */
using ChaseGame;
using static ChaseGame.GameConstants;
using System;
using UnityEngine;

public class PlayerCharaStateJumpAttack : PlayerCharaStateJump
{
	private bool end;

	/// <summary>
	/// 0 while rising; 1 from the first update whose vertical velocity is at or below
	/// float.Epsilon. Only step 1 reads landing input.
	/// </summary>
	private int step;

	private static readonly PlayerFastInput.Key[] fastKeyList = new PlayerFastInput.Key[3]
	{
		PlayerFastInput.Key.Jump,
		PlayerFastInput.Key.Sliding,
		PlayerFastInput.Key.Action
	};

	public override void OnEnter(Animator animator)
	{
		end = false;
		step = 0;
		FirstVoice();
		// idChara is padded to three digits, so 7 gives "SFX_BTL_007_ATTACK1".
		PlaySfx(false, "SFX_BTL_" + parameter.idChara.ToString("000") + "_ATTACK1");
	}

	public override void OnExit(Animator animator, int hashFrom, int hashTo)
	{
	}

	public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
	{
		shareData.fastInput.Update(BattleInput, DateTime.UtcNow, fastKeyList);
		// Runs every update, even after end is set, so the character keeps steering with a 0.85
		// factor and facing its velocity.
		output.velocity = CalculateMove(0.85f);
		output.rotation = CalculateRotation(output.velocity);
		DateTime utcNow = DateTime.UtcNow;
		IChaseBattleInput battleInput = BattleInput;
		// Read once, before any branch calls ClearRequest, so the switch below sees the request as
		// it stood at the start of this update.
		ChaseGamePlayerCharaState.Request.Type requestType = request.GetRequest();
		IPlayerDash dash = parameter.events.Dash;
		if (!end)
		{
			if (step == 0 && parameter.velocity.y < float.Epsilon)
			{
				step = 1;
			}
			if (step == 1 && IsGrounded)
			{
				// Jump input wins: while it is present, slide and dash are not checked, even if
				// neither jump branch fires because the character is on a wall.
				if (battleInput.IsJumpButtonOn() || shareData.fastInput.IsKeyExists(PlayerFastInput.Key.Jump, utcNow))
				{
					if (!IsOnWall && !IsOnNotJumpableObj)
					{
						animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_JUMP);
						request.ClearRequest();
						end = true;
					}
					else if (IsOnJumpThroughObj && shareData.abilityJumpableOnWall)
					{
						// Jumping from a jump-through object also sets jumpThroughWall and spends
						// the JumpOnJumpObject ability cost.
						shareData.jumpThroughWall = true;
						parameter.events.PlayerAbility.ConsumeCost(AbilityCostTiming.JumpOnJumpObject);
						animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_JUMP);
						request.ClearRequest();
						end = true;
					}
				}
				else
				{
					if (!IsOnWall && (battleInput.IsSlideButtonOn() || shareData.fastInput.IsKeyExists(PlayerFastInput.Key.Sliding, utcNow)))
					{
						if (shareData.SlidingRecast.IsRecastEnd)
						{
							animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_SLIDING);
							request.ClearRequest();
							end = true;
						}
					}
					else if (shareData.dashBtnEnable && battleInput.IsDashButtonPress() && dash != null && dash.IsDashable())
					{
						// A dash does not set end, so the state keeps running. Clearing
						// dashBtnEnable stops this branch until other code sets it again.
						dash.ActivateDash();
						shareData.dashing = true;
						shareData.dashBtnEnable = false;
					}
				}
				if (animationStateInfo.normalizedTime >= 1f)
				{
					animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_IDLE);
					end = true;
				}
			}
		}
		if (end)
		{
			return;
		}
		switch (requestType)
		{
		// Any other request leaves end false, so later updates keep polling.
		default:
			return;
		case ChaseGamePlayerCharaState.Request.Type.NormalJump:
			animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_JUMP);
			request.ClearRequest();
			break;
		case ChaseGamePlayerCharaState.Request.Type.HiJump:
			animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_HIJUMP);
			request.ClearRequest();
			break;
		case ChaseGamePlayerCharaState.Request.Type.BigJump:
			animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_BIGJUMP);
			request.ClearRequest();
			break;
		}
		end = true;
	}

	private void FirstVoice()
	{
		// The int overload of Random.Range excludes the maximum, so num is 0, 1 or 2. 0 takes the
		// default and picks "A"; 2 gives "O_ATTACK_C1".
		int num = UnityEngine.Random.Range(0, 3);
		string text;
		switch (num)
		{
		default:
			text = "A";
			break;
		case 1:
			text = "B";
			break;
		case 2:
			text = "C";
			break;
		}
		PlayVox(true, "O_ATTACK_" + text + "1", IChasePlayerAudio.Priority.Normal);
	}
}
