/*
 * Drives a slide. Entry plays role-dependent sounds and a voice, shows the slide effect and starts
 * a 0.7-second countdown. Each update moves the character at 0.8 speed along the stick input or,
 * with no input, along its facing. The slide hands off to idle when the countdown runs out with no
 * NeedSliding-tagged object overhead, to a jump when jump is held early in the slide, or to a big
 * or high jump on request. The end flag lets only one of these fire, and the cannon gimmick blocks
 * the idle and jump hand-offs. IsHitCeiling is public static and is shared with the stun state,
 * and exit restarts the shared slide recast.
 */
using UnityEngine;

using ChaseGame;
using static ChaseGame.GameConstants;
using static UJKAudio;

public class PlayerCharaStateSliding : ChaseGamePlayerCharaState
{
	/// <summary>
	/// Keys fed to the shared fast-input buffer on every update of this state.
	/// </summary>
	private static readonly PlayerFastInput.Key[] fastKeyList = {
		PlayerFastInput.Key.Jump,
		PlayerFastInput.Key.Sliding,
		PlayerFastInput.Key.Action,
	};

	/// <summary>
	/// 滑り状態の経過時間
	/// </summary>
	private float m_Timer;

	/// <summary>
	/// 経過した時間
	/// </summary>
	private float m_ProgressTime;
	private const float SLIDING_TIME = 0.7f; //!< スライディングの再生時間
	private const float JUMP_ENANLE_TIME = 0.23333333f; //!< ジャンプできるようになる時間

	/// <summary>
	/// アニメーションを終了するか
	/// </summary>
	private bool end;

	/// <summary>
	/// ステートの入ったときの処理。
	/// </summary>
	/// <param name="animator">Animator.</param>
	public override void OnEnter(Animator animator)
	{
		// The role check comes first, so a Getter with character id 5 still gets the Getter sound.
		if (parameter.role == GameConstants.Role.Getter)
			PlaySfx(false, "SFX_BTL_SLIDING1_H");
		else if (parameter.idChara == 5)
			PlaySfx(false, "SFX_BTL_SLIDING1_O_005");
        else
            PlaySfx(false, "SFX_BTL_SLIDING1_O");

		// 水中だったら水中の音追加
		if (parameter.isInWater)
		{
			PlaySfx(false, "SFX_BTL_WATER_SLIDING1");
		}

		string voiceName;
		if (shareData.gimmickMotion == GimmickMotionType.Cannon)
		{
			// 大砲のときはスライディングの音にしない
			voiceName = parameter.role == GameConstants.Role.Getter ? "H_JUMP1" : "O_JUMP1";
		}
		else
		{
			voiceName = parameter.role == GameConstants.Role.Getter ? "H_SLIDING1" : "O_SLIDING1";
		}

		PlayVox(false, voiceName, IChasePlayerAudio.Priority.Low);

		// A pending normal-slide request is cleared here and again on exit; other request types
		// are left in place.
		if (request.GetRequest() == Request.Type.NormalSliding)
			request.ClearRequest();

		Effect.SlidingEffect();

		// m_Timer counts down from SLIDING_TIME and drives the hand-offs, while m_ProgressTime
		// counts up without limit and drives the obstacle flag.
		m_Timer = SLIDING_TIME;
		m_ProgressTime = 0f;
		end = false;
	}

	/// <summary>
	/// ステートの抜けるときの処理。
	/// </summary>
	/// <param name="animator">Animator.</param>
	/// <param name="hashFrom">Hash from.</param>
	/// <param name="hashTo">Hash to.</param>
	public override void OnExit(Animator animator, int hashFrom, int hashTo)
	{
		shareData.SlidingRecast.Recast();
		if (request.GetRequest() == Request.Type.NormalSliding)
			request.ClearRequest();
	}

	/// <summary>
	/// 毎フレームの更新処理。
	/// </summary>
	/// <param name="animator">Animator.</param>
	/// <param name="animationStateInfo">Animation state info.</param>
	/// <param name="updateTime">Update time.</param>
	public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
	{
		shareData.fastInput.Update(BattleInput, System.DateTime.UtcNow, fastKeyList);
		var checkCeiling = IsHitCeiling(parameter.position);

		// The guard stops the countdown once it reaches zero or below, though the last step can
		// leave it slightly negative.
		if (m_Timer > 0f)
			m_Timer -= updateTime;
		m_ProgressTime += updateTime;

		// Dash handling here only ends dashes, on release, expiry or KillerSliding; nothing in
		// this state starts one.
		if (shareData.abilityDashableInAction)
		{
			// ダッシュを継続するかのチェック
			IChaseBattleInput input = BattleInput;
			IPlayerDash dash = parameter.events.Dash;
			if (!input.IsDashButtonPress() && dash != null && shareData.dashing)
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
			else if (shareData.ExistsSkill(SkillType.KillerSliding) && dash != null && shareData.dashing)
			{
				// キラーチャレンジ中はダッシュ解除
				dash.DeactivateDash();
				shareData.dashing = false;
			}
		}

		if (!end)
		{
			var req = request.GetRequest();
			// The idle branch is checked first. The jump branch needs more than 0.2333 seconds
			// left, so with 0.1-second updates the timer reads 0.6, 0.5, 0.4 and 0.3, and only
			// those first four updates can take the jump.
			if (m_Timer <= 0f && !checkCeiling && shareData.gimmickMotion != GimmickMotionType.Cannon)
			{
				animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_IDLE);
				end = true;
			}
			else if (m_Timer > JUMP_ENANLE_TIME && BattleInput.IsJumpButtonOn() && !checkCeiling
			         // システムのスリップの状態では解除されないように
			         && !shareData.ExistsSkill(SkillType.KillerSliding) && shareData.gimmickMotion != GimmickMotionType.Cannon)
			{
				// ジャンプ入力中にタイマーが切れたらジャンプに移行
				animator.SetTrigger(PlayerCharaStateKey.TRIGGER_HASH_JUMP);
				end = true;
			}
			else if (req == Request.Type.BigJump || req == Request.Type.HiJump)
			{
				// Under KillerSliding the jump request causes no hand-off but is still cleared
				// below.
				if (!shareData.ExistsSkill(SkillType.KillerSliding)) {
					animator.SetTrigger(req == Request.Type.BigJump ?
						PlayerCharaStateKey.TRIGGER_HASH_BIGJUMP :
						PlayerCharaStateKey.TRIGGER_HASH_HIJUMP);
					end = true;
				}

				// 連続でスライディングが入るのを防ぐ
				request.ClearRequest();
			}
		}

		var velocity = Vector3.zero;
		velocity = new Vector3(BattleInput.GetHorizontal(), 0, BattleInput.GetVertical());
		// A near-zero stick vector gives no usable direction, so the facing with its vertical part
		// removed is used instead.
		if (velocity.sqrMagnitude < float.Epsilon)
		{
			// 入力が無いので現在向いているベクトルを
			velocity = parameter.rotation * Vector3.forward;
			velocity.y = 0;
		}
		velocity.Normalize();

		output.velocity = CalculateMove(0.8f, velocity.x, velocity.z);
		output.rotation = CalculateRotation(output.velocity);
		output.collosionHeightRate = 0.6f;
		// This only turns on after more than 1 second, longer than the 0.7-second slide, so it
		// takes effect when the state is held by a ceiling or the cannon gimmick.
		output.slidingObstacleDisable = m_ProgressTime > 1f;
	}

	/// <summary>
	/// 上にSlidingを必要としている建物があるか調べる
	/// </summary>
	public static bool IsHitCeiling(Vector3 position)
	{
		bool result;
		float radius = 0.25f; // 球の半径
		float distance = 1.3f; //球を少し上に上げる
		Vector3 point1, direction;
		const string needSliding = "NeedSliding";

		point1 = position;
		point1.y += 0.2f; // 体全体が丸で見れるように
		direction = Vector3.up;
		// Casts a 0.25-radius sphere 1.3 units straight up from 0.2 above the position against
		// layer mask 512. The result is true on the first hit whose object is tagged NeedSliding,
		// and false when nothing is hit.
		RaycastHit[] t = Physics.SphereCastAll(point1, radius, direction, distance, 512);

		result = false;
		foreach (var hit in t)
		{
			// タグの処理
			if (hit.collider.gameObject.tag.CompareTo(needSliding) == 0)
			{
				result = true;
				break;
			}
		}

		return result;
	}
}
