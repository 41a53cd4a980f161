// AmusementIOアプリケーション用スケルトンスクリプト

using System.Collections;
using UnityEngine;

namespace TestModeSkeleton
{
	/// <summary>
	/// 全初期化
	/// </summary>
	public class AllFactorySettings : TestModeBase
	{
		/// <summary> 初期化されませんメッセージ </summary>
		[Tooltip("初期化されませんメッセージ")]
		[SerializeField]
		private GameObject notCleared = default;

		/// <summary> 隠しコマンド </summary>
		[Tooltip("隠しコマンド")]
		[SerializeField]
		private TestModeSecretCommand command = default;

		/// <summary>
		/// テストモード用タイトル名を取得
		/// </summary>
		/// <value>タイトル名</value>
		protected override string TitleName
		{
			get { return "<l>ALL FACTORY SETTINGS</l>"; }
		}

		/// <summary>
		/// Runs once as a coroutine. It waits for a first yes/no answer while watching for the
		/// hidden command, asks for a second confirmation, then saves and holds the saving message
		/// for at least MessageWaitingSec.
		/// </summary>
		private IEnumerator Start()
		{
			var isSuperFactory = false;

			notice.StartAllFactorySettingsOrNot(() => help.Set(TestModeHelp.HelpType.YesOrNo));

			while (true)
			{
				// Each successful hidden-command entry toggles the stronger reset: it shows or
				// clears the red subtitle, hides or shows the not-cleared message, and restarts
				// the command so it can be entered again.
				if (command.Success)
				{
					isSuperFactory = !isSuperFactory;
					SetSubTitle(isSuperFactory ? "<color=red>ALL CLEAR FOR FACTORY</color>" : "");
					notCleared.SetActive(!isSuperFactory);
					command.Restart(0.0f);
				}

				// The loop polls every frame, so the hidden command can be toggled any number of
				// times until the first answer arrives.
				if (notice.DecidedAnswer != TestModeNotice.Answer.NoAnswer)
					break;

				yield return null;
			}

			if (notice.DecidedAnswer == TestModeNotice.Answer.No)
			{
				notice.StartNoModification();
				yield return new WaitForSeconds(MessageWaitingSec);
				Exit();
				yield break;
			}

			notice.StartSure();
			yield return new WaitUntil(() => notice.DecidedAnswer != TestModeNotice.Answer.NoAnswer);

			if (notice.DecidedAnswer == TestModeNotice.Answer.No)
			{
				notice.StartNoModification();
				yield return new WaitForSeconds(MessageWaitingSec);
				Exit();
				yield break;
			}

			// The timer starts before the save, so the time the save takes counts toward the
			// minimum message display time.
			var start = Time.time;

			notice.StartNowSaving();
			// Yields one frame so the saving notice can be drawn before the save calls run.
			yield return null;

			if (isSuperFactory)
				CabinetManager.SuperAllFactoryAndSave();
			else
				CabinetManager.AllFactoryAndSave();
			
			yield return new WaitUntil(() => (Time.time - start) >= MessageWaitingSec);

			// After the stronger reset, the coroutine ends on the reboot notice without calling
			// Exit.
			if (isSuperFactory)
			{
				notice.StartInitializingAndReboot();
				yield break;
			}

			// After a normal reset, the operator is prompted to check the items and must press
			// menu exit to leave.
			notice.StartCheckAllItems(() => help.Set(TestModeHelp.HelpType.Exit));

			yield return new WaitUntil(() => SingletonBehaviour<TestModeInput>.Instance.IsMenuExit());
			Exit();
		}

		protected override IEnumerator OnBeforeUnload()
		{
			notice.Stop();
			yield break;
		}
	}
}
