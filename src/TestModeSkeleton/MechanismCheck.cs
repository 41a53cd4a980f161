/*
 * Runs a coin blocker test. The exit menu items are made unselectable, and a per-frame loop
 * toggles the blocker open or closed on the change input and shows the state. When the exit input
 * arrives, the blocker is closed and the content exits.
 */
using System.Collections;
using TestModeSkeleton.TestModeExtensions;
using UnityEngine;
using UnityEngine.UI;

namespace TestModeSkeleton
{
	/// <summary>
	///   機構類の確認を行うテストコンテンツです。
	///   コインブロッカー の一項目のみ対象です。
	/// </summary>
	public class MechanismCheck : TestModeBase
	{
		/// <summary>
		///   コインブロッカー状態
		/// </summary>
		[SerializeField, Tooltip("コインブロッカー状態")]
		private Text coinBlockerText;

		protected override string TitleName
		{
			get { return "<l>MECHANISM CHECK</l>"; }
		}

		/// <summary>
		///   初期化処理
		/// </summary>
		private IEnumerator Start()
		{
			//手動でコンテンツ終了に切り替える。
			EnableExit(false);
			help.Set(TestModeHelp.HelpType.ChangeExit);

			// Blocks until CoCheck sees the exit input; the blocker is then closed, whatever state
			// the last toggle left it in.
			yield return CoCheck();

			//コインブロッカーを閉鎖状態に戻す
			TestModeInput.Instance.SetCoinBlocker(false);

			Exit();
		}

		/// <summary>
		///   コインブロッカー制御も行うチェック用コルーチン
		/// </summary>
		private IEnumerator CoCheck()
		{
			//開放/閉鎖状態の初期化
			var isBlockerOpen = false;

			//初期表示を「閉鎖状態」に変更する
			OPEN_AND_CLOSE(isBlockerOpen);

			//テスト終了するまでの判定
			while (true)
			{
				//ボタンの入力を受けて、コインブロッカーの「開放/閉鎖状態」を変更する
				if (TestModeInput.Instance.IsMechanismCheckChangeValue())
				{
					// Each change input flips the state and at once drives both the blocker and
					// its label.
					isBlockerOpen = !isBlockerOpen;
					OPEN_AND_CLOSE(isBlockerOpen);
				}

				//テストを終了する入力待ち
				if (TestModeInput.Instance.IsMenuExit())
				{
					// Exit is checked after the toggle, so a frame with both inputs applies the
					// toggle first.
					break;
				}

				yield return null;
			}
		}

		/// <summary>
		///   終了メニューの操作可能状態を制御する
		/// </summary>
		/// <param name="isEnable">操作可能にする場合 true</param>
		private void EnableExit(bool isEnable)
		{
			// Exit-mode items become unselectable, so the test can only end through the exit input
			// handled in CoCheck.
			menuElements.FindAll(e => e.Mode == TestModeMenuElement.EventMode.Exit)
				.ForEach(e => e.State = isEnable ? TestModeMenuElement.TextState.Default : TestModeMenuElement.TextState.UnSelctable);
		}

		/// <summary>
		///   コインブロッカーを制御し、UI表示を行う
		/// </summary>
		/// <param name="isOpen">開放状態時は true, 閉鎖状態なら false</param>
		private void OPEN_AND_CLOSE(bool isOpen)
		{
			TestModeInput.Instance.SetCoinBlocker(isOpen);
			// The label always follows the same value that was sent to the blocker.
			coinBlockerText.SetLocalizedText(isOpen ? "<l>OPEN</l>" : "<l>CLOSE</l>");
		}
	}
}
