/*
 * Switches the timer into overtime with a colour, an animation and a system voice. When the goal
 * cut scene starts, it stops that voice and hides the overtime object.
 */
using UnityEngine;
using TMPro;

namespace ChaseGame
{
	public class UIOverTime : MonoBehaviour
	{
		[SerializeField]
		private Color TimerColor;
		[SerializeField]
		private TextMeshProUGUI Timer;
		[SerializeField]
		private Animator Animator;
		[SerializeField]
		private GameObject Obj;

		/// <summary>
		/// Handle of the overtime voice, kept so the goal scene can stop it; it is reset to 0
		/// afterwards.
		/// </summary>
		private int ExtendVoiceID = 0;

		public void OnIntoOverTime()
		{
			Timer.color = TimerColor;
			Animator.SetTrigger("in");
			ExtendVoiceID = UJKAudio.PlaySysVox(UJKAudio.SystemType.White, "EXTEND1");
		}

		/// <summary>
		/// 急遽だが、Goal演出進行中も、延長タイマーで作成したゲームオブジェクトを
		/// 消す必要があるが、
		/// OnDestroyだとタイミングが早く動かない可能性があるので
		/// ここで実施する
		/// </summary>
		public void OnGoalCutScene(GameConstants.WINTYPE wintype)
		{
			//ここで該当のSEを消さないと、
			//終了後に延長開始の音が消えない問題が発生する
			UJKAudio.Stop(ExtendVoiceID);
			ExtendVoiceID = 0;

			//ここで非表示にしておくと
			//演出必須回数等の減少がUI状に来てしまうことを防げる
			Obj.SetActive(false);
		}
	}
}
