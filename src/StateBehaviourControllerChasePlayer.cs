/*
 * Runs a chase-game player's state machine once per frame. Update fills Parameter from the body
 * and the ground probes, then resets Output. It then settles the dash flags and the pending
 * Request, runs the current state through UpdateBehaviour, updates the dash effects, and finally
 * corrects the Output velocity for walls. Parameter, Output, Request and ShareData are the objects
 * handed to each state added through AddStateBehaviour, so states and the controller exchange data
 * through them. ShareData also carries a wall push and its timer from frame to frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class StateBehaviourControllerChasePlayer : StateBehaviourController
{
	public ChaseGamePlayerCharaState.Parameter Parameter { set; get; } = new ChaseGamePlayerCharaState.Parameter();
	public ChaseGamePlayerCharaState.Output Output { set; get; } = new ChaseGamePlayerCharaState.Output();

	public StateBehaviourShareData ShareData { set; get; } = new StateBehaviourShareData();
	public ChaseGamePlayerCharaState.Request Request { set; get; } = new ChaseGamePlayerCharaState.Request();

	private Quaternion rotationPrev = Quaternion.identity;

	public StateBehaviourControllerChasePlayer()
	{
	}

	//インスタンスを作成してステートにリストに入れるまで
	public T AddStateBehaviour<T>(int hash) where T : ChaseGamePlayerCharaState
	{
		// CreateInstance needs T to have a public parameterless constructor. The state receives
		// the shared objects in Setup before it is registered under hash.
		T instance = (T)System.Activator.CreateInstance(typeof(T));
		instance.Setup(Parameter, Output, Request, ShareData);
		AddStateBehaviour(hash, instance);
		return instance;
	}

	protected virtual void UpdateParameterMoveSpeedRatio()
	{
		Parameter.moveSpeedRatio = 1.0f;
	}
	protected virtual void UpdateParameterGraunded()
	{
		// The whole result is kept in groundCheckResult as well as split into flags, because the
		// corner drift in UpdateOutput reads its collider's yaw.
		var groundCheck = GroundedCheck.IsGrounded(Parameter.position);
		Parameter.groundCheckResult = groundCheck;
		Parameter.isGrounded = groundCheck.granded;
		Parameter.isNearGround = groundCheck.nearGround;
		Parameter.isOnWall = groundCheck.onWall;
		Parameter.isInWater = groundCheck.inWater;
		Parameter.isOnNotJumpableObj = groundCheck.onNotJumpableObj;
		Parameter.isOnSlowMoveObj = groundCheck.onSlowMoveObj;
		Parameter.isOnJumpThroughObj = groundCheck.onJumpThroughObj;

		var throuthObjectCheck = ThroughObjectCheck.IsNearThroughObj(Parameter.position);
		Parameter.isJumpPointUnder = throuthObjectCheck.jumpPointUnder;
		Parameter.isSlidingPointUpper = throuthObjectCheck.slildingPointUpper;
	}
	private void UpdateParameter(float deltaTime)
	{
		Parameter.events.GetInput(out var input, out var body);
		Parameter.position = body.position;
		Parameter.rotation = body.rotation;
		Parameter.velocity = body.velocity;
		UpdateParameterMoveSpeedRatio();
		UpdateParameterGraunded();
		ShareData.SlidingRecast.Update(deltaTime);

		// Output is reset after Parameter is read, so each frame the states start from zero
		// velocity, the current rotation and a collision height rate of 1.
		InitializeOutput();
	}

	private void InitializeOutput()
	{
		Output.isPhysicsInvalid = false;
		Output.velocity = Vector3.zero;
		Output.rotation = Parameter.rotation;
		Output.collosionHeightRate = 1.0f;
		Output.slidingObstacleDisable = false;
	}
	private void UpdateOutput(float deltaTime)
	{
		Output.animationState = CurrentHash;

		//壁ズリ上り
		if (!Parameter.isGrounded && CheckWall(Parameter.position, Output.velocity, out var newVelocity, deltaTime))
		{
			if (CheckWall(Parameter.position, newVelocity, out var _, deltaTime))
			{
				Output.velocity.x = 0.0f;
				Output.velocity.z = 0.0f;
			}
			else
			{
				Output.velocity.x = newVelocity.x;
				Output.velocity.z = newVelocity.z;
			}
		}

		//コーナードリフト(平地or壁から離れてる)
		var jump =	CurrentHash == PlayerCharaStateKey.STATE_HASH_JUMP ||
					CurrentHash == PlayerCharaStateKey.STATE_HASH_HIJUMP ||
					CurrentHash == PlayerCharaStateKey.STATE_HASH_BIGJUMP ||
					CurrentHash == PlayerCharaStateKey.STATE_HASH_JUMPATTACK ||
					CurrentHash == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL003JUMP;
		// Drift runs on a wall surface unless that surface is a jump-through object and the
		// wall-jump ability is on.
		if(Parameter.isOnWall && ((Parameter.isOnJumpThroughObj == false) || (ShareData.abilityJumpableOnWall == false)))
		{
			if (!jump)
			{
				// Probes start 0.3 above the feet and are turned by the yaw of the ground-check
				// collider, so the eight directions follow that object's axes.
				var searchPos = Parameter.position + new Vector3(0.0f, 0.3f, 0.0f);
				var rotaton = Quaternion.AngleAxis(Parameter.groundCheckResult.collider.transform.eulerAngles.y, new Vector3(0.0f, 1.0f, 0.0f));

				var hitFlags = new bool[wallSearchVec.Length];
				var check = new int[wallSearchVec.Length];
				bool hitFlag = false;
				// Probes 0-3 are 0.8 rays slanting down; probes 4-7 are 0.6 sphere casts of radius
				// 0.25. Each hit adds its priority row to check. For example, if only probe 0
				// hits, check is {-7,3,1,1,0,0,0,0} and index 1, a push along -x, wins.
				for (int loop = 0; loop < wallSearchVec.Length; ++loop)
				{
					var vec = rotaton * wallSearchVec[loop];
					bool hit = false;
					if (loop < 4)
					{   //壁の方線長いRay
						hit = Physics.Raycast(searchPos, vec, 0.8f, 512);
					}
					else
					{   //壁の方線の短いSphereCast
						var _hit = new RaycastHit();
						hit = Physics.SphereCast(searchPos, 0.25f, vec, out _hit, 0.6f, 512);
					}
					hitFlags[loop] = hit;
					if (hit)
					{
						var p = priority[loop];
						for (int i = 0; i < p.Length; ++i)
						{
							check[i] += p[i];
						}
						hitFlag = true;
					}
				}

				if (hitFlag)
				{
					var maxP = int.MinValue;
					var maxIndex = -1;
					// A previous choice whose score is not negative gets +1. This breaks ties in
					// its favour so the push does not flicker between equal directions.
					if (ShareData.wallMoveIndex >= 0 && (check[ShareData.wallMoveIndex] >= 0))
					{   //行動継続性を加点
						check[ShareData.wallMoveIndex] += 1;
					}
					// Strictly greater keeps the lowest index on ties. Because maxP starts at
					// int.MinValue, maxIndex is always set here.
					for (int loop = 0; loop < hitFlags.Length; ++loop)
					{
						if (check[loop] > maxP)
						{
							maxP = check[loop];
							maxIndex = loop;
						}
					}

					if (0 <= maxIndex)
					{
						// The push has length 2 and lasts 0.2 s; wallMoveIndex remembers the
						// choice for next frame's +1.
						var vec = rotaton * wallMoveVec[maxIndex];
						ShareData.wallMoveVector = vec;
						ShareData.wallMoveTimer = 0.2f;
						ShareData.wallMoveIndex = maxIndex;
					}
				}
			}
		}
		// The push is added on top of the state's velocity until the timer ends. On the frame the
		// timer drops below zero it is still added, after wallMoveIndex has been cleared to -1.
		if (ShareData.wallMoveTimer > 0.0f)
		{
			ShareData.wallMoveTimer -= deltaTime;
			if (ShareData.wallMoveTimer < 0.0f)
			{
				ShareData.wallMoveTimer = 0.0f;
				ShareData.wallMoveIndex = -1;
			}

			Output.velocity += ShareData.wallMoveVector;
		}

		// Squared horizontal speed: velocity (3, 5, 4) gives 9 + 16 = 25.
		var param = Output.velocity;
		param.y = 0.0f;
		Output.runParameter = param.sqrMagnitude;
	}


	/// <summary>
	/// Unit probe directions in local space. The first four slant 45 degrees down toward +x, -x, +z
	/// and -z; the last four point the same ways on the flat. Their order matches wallMoveVec and
	/// priority.
	/// </summary>
	private static readonly Vector3[] wallSearchVec =
	{
		new Vector3( 1.0f, -1.0f,  0.0f).normalized,
		new Vector3(-1.0f, -1.0f,  0.0f).normalized,
		new Vector3( 0.0f, -1.0f,  1.0f).normalized,
		new Vector3( 0.0f, -1.0f, -1.0f).normalized,
		new Vector3( 1.0f,  0.0f,  0.0f).normalized,
		new Vector3(-1.0f,  0.0f,  0.0f).normalized,
		new Vector3( 0.0f,  0.0f,  1.0f).normalized,
		new Vector3( 0.0f,  0.0f, -1.0f).normalized
	};
	private static readonly Vector3[] wallMoveVec =
	{
		new Vector3(2.0f, 0.0f,  0.0f),
		new Vector3(-2.0f, 0.0f,  0.0f),
		new Vector3(0.0f, 0.0f,  2.0f),
		new Vector3(0.0f, 0.0f, -2.0f),
		new Vector3(2.0f, 0.0f,  0.0f),
		new Vector3(-2.0f, 0.0f,  0.0f),
		new Vector3(0.0f, 0.0f,  2.0f),
		new Vector3(0.0f, 0.0f, -2.0f)
	};
	/// <summary>
	/// Row i is added when probe i hits, and column j scores a push along wallMoveVec[j]. Ray rows
	/// only touch columns 0-3, and sphere-cast rows only touch columns 4-7.
	/// </summary>
	private static readonly List<int[]> priority = new List<int[]>{
		new int[]{ -7,  3,  1,  1,  0,  0,  0,  0 },
		new int[]{  3, -7,  1,  1,  0,  0,  0,  0 },
		new int[]{  1,  1, -7,  3,  0,  0,  0,  0 },
		new int[]{  1,  1,  3, -7,  0,  0,  0,  0 },
		new int[]{  0,  0,  0,  0, -7,  2,  1,  1 },
		new int[]{  0,  0,  0,  0,  2, -7,  1,  1 },
		new int[]{  0,  0,  0,  0,  1,  1, -7,  2 },
		new int[]{  0,  0,  0,  0,  1,  1,  2, -7 }
	};

	/// <summary>
	/// Colliders carrying any of these tags are skipped by the wall slide checks.
	/// </summary>
	private static readonly string[] ignoreTags = new string[] {
		"SpeedShoes",
		"BigJumpPoint",
		"RespawnPoint",
		"SkillCharger",
		"WarpPoint",
		"FeverButton",
		"Shutter"
	};

	private static bool CheckIgnore(string tagName)
	{
		foreach (var _ in ignoreTags)
		{
			if (tagName.CompareTo(_) == 0)
			{
				return true;
			}
		}
		return false;
	}

	private bool CheckWall(Vector3 position, Vector3 velocity, out Vector3 newVelocity, float deltaTime)
	{
		return RayCastToWall2(position, velocity, out newVelocity, deltaTime);
	}

	/// <summary>
	/// Returns false when a 0.32 ray down from 0.05 above position hits layer mask 512. Otherwise
	/// it sweeps a 0.25 sphere along the horizontal velocity for one frame's travel.
	/// </summary>
	private	bool SphereCastToWall(Vector3 position, Vector3 velocity, out Vector3 newVelocity, float deltaTime)
	{
		//地面についてたら壁つかみを行わない
		if (Physics.Raycast(position + new Vector3(0.0f, 0.05f, 0.0f), Vector3.down, 0.32f, 512))
		{
			Logger?.Log("SphereCastToWall cancel");
			newVelocity = velocity;
			return false;
		}
		Logger?.Log("SphereCastToWall check");

		var radius = 0.25f;
		var workVel = velocity;
		workVel.y = 0.0f;
		float distance = workVel.magnitude * deltaTime;

		Vector3 workPos = position;
		workPos.y += 0.05f;

		Vector3 dir = velocity;
		dir.y = 0.0f;
		dir.Normalize();
		newVelocity = velocity;
		if (dir.sqrMagnitude <= 0.0f)
		{
			return false;
		}
		var result = Physics.SphereCastAll(workPos, radius, dir, distance, 512);
		if (ProcessRatcastResult(result, workPos, velocity, deltaTime, out newVelocity))
		{
			return true;
		}
		return false;
	}

	private	bool RayCastToWall(Vector3 position, Vector3 velocity, out Vector3 newVelocity, float deltaTime)
	{
		var radius = 0.25f;
		var workVel = velocity;
		workVel.y = 0.0f;
		float distance = workVel.magnitude * deltaTime;
		// Reach is one frame's horizontal travel plus 0.25, with a minimum of 0.36. Speed 4 at dt
		// 1/60 gives 0.067 + 0.25 = 0.317, which is raised to 0.36.
		distance += radius;
		//そういうものだと思っている...
		distance = Mathf.Max(distance, 0.36f);

		Vector3 workPos = position;
		workPos.y += 0.05f;

		Vector3 dir = velocity;
		dir.y = 0.0f;
		dir.Normalize();
		newVelocity = velocity;
		if (dir.sqrMagnitude <= 0.0f)
		{
			return false;
		}
		var result = Physics.RaycastAll(workPos, dir, distance, 512);
		if (ProcessRatcastResult(result, workPos, velocity, deltaTime, out newVelocity))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Casts a centre ray, then rays offset 0.25 to either side of the move direction, and returns
	/// the first slide found. Each ray is one frame's travel plus 0.25 long; speed 6 at dt 0.02
	/// reaches 0.37. Zero horizontal velocity casts nothing.
	/// </summary>
	private bool RayCastToWall2(Vector3 position, Vector3 velocity, out Vector3 newVelocity, float deltaTime)
	{
		var radius = 0.25f;
		var workVel = velocity;
		workVel.y = 0.0f;
		float distance = workVel.magnitude * deltaTime;
		distance += radius;

		Vector3 workPos = position;
		workPos.y += 0.05f;

		Vector3 dir = velocity;
		dir.y = 0.0f;
		dir.Normalize();
		newVelocity = velocity;
		if (dir.sqrMagnitude <= 0.0f)
		{
			return false;
		}
		var result = Physics.RaycastAll(workPos, dir, distance, 512);
		if (ProcessRatcastResult(result, workPos, velocity, deltaTime, out newVelocity))
		{
			Logger?.Log($"hit1 {velocity} => {newVelocity}");
			return true;
		}
		var sideRay = Vector3.Cross(dir, Vector3.up);
		result = Physics.RaycastAll(workPos + (sideRay * 0.25f), dir, distance, 512);
		if (ProcessRatcastResult(result, workPos, velocity, deltaTime, out newVelocity))
		{
			Logger?.Log($"hit2 {velocity} => {newVelocity}");
			return true;
		}
		result = Physics.RaycastAll(workPos + (sideRay * -0.25f), dir, distance, 512);
		if (ProcessRatcastResult(result, workPos, velocity, deltaTime, out newVelocity))
		{
			Logger?.Log($"hit3 {velocity} => {newVelocity}");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Keeps the nearest hit that is neither an ignored tag nor a trigger. It slides only when the
	/// normal's dot with up is below 0.2, i.e. more than about 78 degrees from up. For normal
	/// (-1,0,0) and velocity (3,0,4): the tangent is (0,0,-1), the factor is -0.8 * 5 = -4, and the
	/// result is (0,0,4).
	/// </summary>
	private bool ProcessRatcastResult(RaycastHit[] result, Vector3 position, Vector3 velocity, float deltaTime, out Vector3 newVelocity)
	{
		var hit = false;
		newVelocity = velocity;
		if (result.Length == 0)
		{
			return false;
		}

		RaycastHit nearDist = new RaycastHit();
		nearDist.distance = float.MaxValue;
		foreach (var one in result)
		{
			if (CheckIgnore(one.collider.gameObject.tag))
			{
				continue;
			}
			if (one.collider.isTrigger == true)
			{
				continue;
			}
			if (one.distance < nearDist.distance)
			{
				nearDist = one;
				hit = true;
			}
		}
		if (hit)
		{
			//垂直に近いとき
			if (Vector3.Dot(nearDist.normal, Vector3.up) < 0.2f)
			{
				var dir = velocity;
				dir.y = 0.0f;
				dir.Normalize();

				var cross = Vector3.Cross(nearDist.normal, Vector3.up);
				// The factor uses the full velocity including y, so while falling the slide can
				// exceed the horizontal speed.
				cross *= Vector3.Dot(cross, dir) * velocity.magnitude;

				newVelocity = cross;

				return true;
			}
			return false;
		}
		return false;
	}


	public void Update(float deltaTime)
	{
		UpdateParameter(deltaTime);

		//ダッシュの加速中はダッシュボタンを押せない状態にする
		if (!Parameter.events.ChaseBattleInput.IsDashButtonPress())
		{
			ShareData.dashBtnEnable = true;
		}

		//ダッシュ中にステート遷移した場合はダッシュを解除する
		if (ShareData.dashing)
		{
			var isMove = true;

			// Character id 7 may also stay dashing in the unique skill state. Other characters
			// keep the dash only in idle, dash and start.
			if (Parameter.idChara == 7)
			{
				if (CurrentHash != PlayerCharaStateKey.STATE_HASH_IDLE &&
					CurrentHash != PlayerCharaStateKey.STATE_HASH_DASH &&
					CurrentHash != PlayerCharaStateKey.STATE_HASH_START &&
					CurrentHash != PlayerCharaStateKey.STATE_HASH_UNIQUESKILL)
				{
					isMove = false;
				}
			}
			else
			{
				if (CurrentHash != PlayerCharaStateKey.STATE_HASH_IDLE &&
					CurrentHash != PlayerCharaStateKey.STATE_HASH_DASH &&
					CurrentHash != PlayerCharaStateKey.STATE_HASH_START)
				{
					isMove = false;
				}
			}

			//ステートをまたぐ
			if (!isMove)
			{
				if (ShareData.abilityDashableInAction)
				{
					if (CurrentHash == PlayerCharaStateKey.STATE_HASH_JUMP || CurrentHash == PlayerCharaStateKey.STATE_HASH_SLIDING)
					{
						isMove = true;
					}
				}
			}

			if (!isMove)
			{
				Parameter.events.Dash?.DeactivateDash();
				ShareData.dashBtnEnable= true;
				ShareData.dashing = false;
			}
		}

		var animator = GetTargetAnimator();
		var reqType = Request.GetRequest();
		// Types in the first group finish a pending skill activation when skillActivateId is
		// nonzero. A type listed in neither group throws, so a new request type must be added
		// here.
		switch (reqType)
		{
		case ChaseGamePlayerCharaState.Request.Type.NormalSliding:
		case ChaseGamePlayerCharaState.Request.Type.Down:
		case ChaseGamePlayerCharaState.Request.Type.Stun:
		case ChaseGamePlayerCharaState.Request.Type.Disap:
		case ChaseGamePlayerCharaState.Request.Type.Yay:
		case ChaseGamePlayerCharaState.Request.Type.Charge:
		case ChaseGamePlayerCharaState.Request.Type.Skill003:
			if (Request.skillActivateId != 0)
			{
				var useCase = Parameter.events.PlayerSkill;
				useCase?.Finish(Request.skillActivateId, true);
			}
			break;
		case ChaseGamePlayerCharaState.Request.Type.None:
		case ChaseGamePlayerCharaState.Request.Type.NormalJump:
		case ChaseGamePlayerCharaState.Request.Type.BigJump:
		case ChaseGamePlayerCharaState.Request.Type.HiJump:
		case ChaseGamePlayerCharaState.Request.Type.Start:
		case ChaseGamePlayerCharaState.Request.Type.Select:
		case ChaseGamePlayerCharaState.Request.Type.Skill:
			break;
		default:
			throw new System.Exception($"reqType={Request.GetRequest()}");
		}

		// This switch never clears NormalSliding or Charge. Disap stays pending while the state is
		// down, and the jump types are left as they are.
		switch (Request.GetRequest())
		{
		case ChaseGamePlayerCharaState.Request.Type.NormalSliding:
			if (CurrentHash == PlayerCharaStateKey.STATE_HASH_STUN)
			{
				break;
			}
			PlayState(PlayerCharaStateKey.STATE_HASH_SLIDING, 0.25f);
			break;
		case ChaseGamePlayerCharaState.Request.Type.Skill:
			if (Request.skill.exclusive != 0)
			{
				if (Parameter.idChara == 6|| Parameter.idChara == 13)
				{
					PlayState(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006START, 0.25f);
				}
				else
				{
					PlayState(PlayerCharaStateKey.STATE_HASH_UNIQUESKILL, 0.25f);
				}
			}
			else
			{
				PlayState(PlayerCharaStateKey.STATE_HASH_SKILL, 0.3f);
			}
			Request.skill = null;
			Request.ClearRequest();
			break;
		case ChaseGamePlayerCharaState.Request.Type.Down:
			PlayState(PlayerCharaStateKey.STATE_HASH_DOWN, 0.1f);
			Request.ClearRequest();
			break;
		case ChaseGamePlayerCharaState.Request.Type.Stun:
			PlayState(PlayerCharaStateKey.STATE_HASH_STUN, 0.1f);
			Request.ClearRequest();
			// The larger stun time wins: 0.5 remaining and 1.2 requested gives 1.2. The request's
			// value is then zeroed.
			ShareData.stunTime = Mathf.Max(ShareData.stunTime, Request.stunTime);
			Request.stunTime = 0.0f;
			break;
		case ChaseGamePlayerCharaState.Request.Type.Start:
			animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_START);
			// Updating the animator by zero time right after SetTrigger lets it act on the trigger
			// within this frame.
			animator.Update(0.0f);
			Request.ClearRequest();
			break;
		case ChaseGamePlayerCharaState.Request.Type.Select:
			animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_SELECT);
			animator.Update(0.0f);
			Request.ClearRequest();
			break;
		case ChaseGamePlayerCharaState.Request.Type.Disap:
			if (CurrentHash == PlayerCharaStateKey.STATE_HASH_DOWN)
			{
				break;
			}
			animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_DISAP);
			animator.Update(0.0f);
			Request.ClearRequest();
			break;
		case ChaseGamePlayerCharaState.Request.Type.Yay:
			animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_WIN);
			animator.Update(0.0f);
			Request.ClearRequest();
			break;
		case ChaseGamePlayerCharaState.Request.Type.Charge:
			if (CurrentHash.Equals(PlayerCharaStateKey.STATE_HASH_KEYPOWERCHARGE) == true)
			{
				break;
			}
			animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_KEYPOWERCHARGE);
			animator.Update(0.0f);
			break;

		case ChaseGamePlayerCharaState.Request.Type.None:                   break;
		case ChaseGamePlayerCharaState.Request.Type.NormalJump:             break;
		case ChaseGamePlayerCharaState.Request.Type.BigJump:                break;
		case ChaseGamePlayerCharaState.Request.Type.HiJump:                 break;
		case ChaseGamePlayerCharaState.Request.Type.Skill003:					break;
		default:
			Debug.LogError($"unknown type {Request.GetRequest()}");
			break;
		}
		
		this.UpdateBehaviour(deltaTime);
		CheckDashEffect();
		UpdateOutput(deltaTime);	//UpdateBehaviour()の後に呼ぶべき
	}

	/// <summary>
	/// Acts only on changes between the dash service's state and ShareData.IsDashing. When a dash
	/// begins it starts the effect, sound and animator flag; when it ends it stops the effect and
	/// flag. A missing Dash counts as not dashing.
	/// </summary>
	public void CheckDashEffect()
	{
		bool isNowActivatingDash = Parameter.events.Dash?.IsActivatingDash() ?? false;
		bool isLastActivatingDash = false;
		isLastActivatingDash = ShareData.IsDashing;

		if (!isLastActivatingDash && isNowActivatingDash)
		{
			// 更新前非発動→更新後発動になった時に発動するエフェクト
			Parameter.effect.StartDashEffect();
			ShareData.IsDashing = true;
			Parameter.events.GetAudio()?.PlaySfx(false, "SFX_BTL_BOOST1");
			GetTargetAnimator().SetBool(PlayerCharaStateKey.PARAM_NAME_DASH, true);
		}
		// 更新前発動→更新後非発動になった時に発動するエフェクト
		else if (isLastActivatingDash && !isNowActivatingDash)
		{
			Parameter.effect.StopDashEffect();
			ShareData.IsDashing = false;
			GetTargetAnimator().SetBool(PlayerCharaStateKey.PARAM_NAME_DASH, false);
		}
	}

	public void ForceChangeStateParamRun(float run)
	{
		var animator = GetTargetAnimator();
		animator.SetFloat("Run", run);
		bool isNowActivatingDash = Parameter.events.Dash?.IsActivatingDash() ?? false;
		// The flag is set only when run is above zero and a dash is active; & on bools evaluates
		// both sides.
		animator.SetBool(PlayerCharaStateKey.PARAM_NAME_DASH, (run > float.Epsilon) & isNowActivatingDash);
	}

	public void SetItem(bool haveItem)
	{
		var animator = GetTargetAnimator();
		animator.SetFloat("Item", haveItem ? 1.0f : 0.0f);
	}

	public new void Release()
	{
		base.Release();
	}
}
