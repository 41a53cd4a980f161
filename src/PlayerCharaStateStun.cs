/*
 * Holds the character stunned for the time in the shared stunTime. Entry starts the stun effect,
 * damage and stun voices, and a stun sound. Each update counts stunTime down and cross-fades to
 * idle over 0.25 seconds once it drops below zero. A stunTime of exactly zero on entry sets finish
 * at once, so no countdown or cross-fade runs. Exit stops the effect and sound and sets a shared
 * entry number to -1.
 */
using ChaseGame;
using UnityEngine;
using static UJKAudio;
using USnd;

/// <summary>
/// スタン状態のステートマシン
/// </summary>
public class PlayerCharaStateStun : ChaseGamePlayerCharaState
{
	private int stunSfxInstance = AudioDefine.INSTANCE_ID_ERROR;
	private bool finish;

	/// <summary>
	/// ステートの入ったときの処理。
	/// </summary>
	/// <param name="animator">Animator.</param>
	public override void OnEnter(Animator animator)
	{
		Effect?.StartStunEffect();
		PlayVox(true, parameter.role == GameConstants.Role.Getter ? UJKAudio.CharaType.Hito : UJKAudio.CharaType.Oni, "DAMAGE1");
		// The id is kept so OnExit can stop the sound, and it is reset there so a later exit does
		// not stop it again.
		stunSfxInstance = PlaySfx(true, "SFX_BTL_STUN1");
		PlayVox(
			false,
			parameter.role == GameConstants.Role.Getter ? "H_STUN1" : "O_STUN1"
		);
		// スタン時のコメント再生

		finish = false;
		if (shareData.stunTime == 0) {
			finish = true;
		}
	}

	public override void OnExit(Animator animator, int hashFrom, int hashTo)
	{	
		Effect?.StopStunEffect();
		shareData.changeStatesCondisionPlayerEntryNumber = -1;

		if (stunSfxInstance != AudioDefine.INSTANCE_ID_ERROR)
		{
			UJKAudio.Stop(stunSfxInstance);
			stunSfxInstance = AudioDefine.INSTANCE_ID_ERROR;
		}
	}

	/// <summary>
	/// 毎フレームの更新処理。
	/// </summary>
	/// <param name="animator">Animator.</param>
	/// <param name="animationStateInfo">Animation state info.</param>
	/// <param name="updateTime">Update time.</param>
	public override void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
	{
		if (finish)
		{
			return;
		}

		shareData.stunTime -= updateTime;
		if (shareData.stunTime < 0)
		{
			shareData.stunTime = 0;
			animator.CrossFadeInFixedTime(PlayerCharaStateKey.STATE_HASH_IDLE, 0.25f);
			finish = true;
		}
		// While the countdown runs, sliding obstacles are disabled only when the slide state's
		// ceiling check finds a NeedSliding object overhead.
		output.slidingObstacleDisable = PlayerCharaStateSliding.IsHitCeiling(parameter.position);
	}
}
