/*
 * A bookkeeping test-mode screen built on a per-frame state machine that Start drives with
 * manager.Update. If the bookkeeping setting reads OFF, only the settings menu is shown; otherwise
 * StateSetLog fills every page once and the pages are shown in turn, moving forward as 7 days, 52
 * weeks, each day, each hour, summary and back to 7 days, or backward through the same ring. Menu
 * event handlers cannot change states directly: OnUpdate and OnBeforeExit set the shared request
 * field, and StateMenu acts on it in the next frame. Switching the setting and saving, or
 * confirming "ClearAllData", resets the collected bookkeeping data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CYNEBEX;
using TestModeSkeleton.CabinetDef;

namespace TestModeSkeleton
{
	public class BookKeeping : TestModeBase
	{
		/// <summary>
		/// メニューで優先して処理する要求状態
		/// </summary>
		private enum RequestSateInStateMenu
		{
			/// <summary>
			/// No pending request; StateMenu just keeps the menu running.
			/// </summary>
			Waiting,
			/// <summary>
			/// Set by OnUpdate when the setting is changed from OFF while the clock is not
			/// initialized.
			/// </summary>
			ClockError,
			/// <summary>
			/// Set by OnBeforeExit when the menu is left.
			/// </summary>
			Finished,
		}

		/// <summary> BookKeeping設定 </summary>
		[SerializeField]
		[Tooltip("BookKeeping設定")]
        Text bookKeepingText = default;

		/// <summary> メニューオブジェクト</summary>
		[Tooltip("メニューオブジェクト")]
		[SerializeField]
		private GameObject menuObject = null;

		/// <summary> 過去7日間のインカム集計オブジェクト</summary>
		[SerializeField]
		[Tooltip("過去7日間のインカム集計オブジェクト")]
		private GameObject last7DaysObject;

		/// <summary> 過去52週のインカム集計オブジェクト</summary>
		[Tooltip("過去52週のインカム集計オブジェクト")]
		[SerializeField]
		private GameObject last52WeeksObject;

		/// <summary> 曜日ごとの集計オブジェクト</summary>
		[Tooltip("曜日ごとの集計オブジェクト")]
		[SerializeField]
		private GameObject eachDayObject;

		/// <summary> 時間ごとの集計オブジェクト</summary>
		[Tooltip("時間ごとの集計オブジェクト")]
		[SerializeField]
		private GameObject eachHourObject;

		/// <summary> 要約オブジェクト</summary>
		[Tooltip("要約オブジェクト")]
		[SerializeField]
		private GameObject summaryObject;

		/// <summary> 要約内の時間・日付テキスト</summary>
		[Tooltip("要約内の時間・日付テキスト")]
		[SerializeField]
		private Text dateTimeText;

		/// <summary> 要求しているメニュー状態</summary>
		private RequestSateInStateMenu request = RequestSateInStateMenu.Waiting;

		/// <summary> bookKeeping/// </summary>
		private TestModeValue bookKeeping = new TestModeValue(BookKeepingDef.BookKeepingSetting, true,
				TestModeValue.TextColorType.Default, TestModeValue.ToOffOnString);

		/// <summary>
		/// テストモード用タイトル名を取得
		/// </summary>
		/// <value>タイトル名</value>
		protected override string TitleName { get { return "<l>TL/BOOKKEEPING</l>"; } }

		private IEnumerator Start()
		{
			// Every page, including the menu, starts hidden, and the first state shows the one it
			// needs.
			Array.ForEach(new[]
			{
				menuObject, last7DaysObject, last52WeeksObject, eachDayObject, eachHourObject, summaryObject
			},x=> x.SetActive(false));
			// Loads the stored setting into the editable value and its text, so CurrentString
			// reflects the saved ON/OFF state for the choice below.
			bookKeeping.Set((int)CabinetManager.Book.Data.BookKeeping, bookKeepingText);

			// bookKeepingをOFFにしていたら、メニュー表示して終了
			StateFuncManager manager = new StateFuncManager(bookKeeping.CurrentString == "OFF" ? (StateFuncManager.State)StateMenu
				: StateSetLog);

			// The state functions run once per frame for as long as this object lives; ChangeIdle
			// is the only way shown to stop them acting.
			while (true)
			{
				manager.Update();
				yield return null;
			}
		}

		/// <summary>
		/// ステート：メニュー表示
		/// </summary>
		/// <param name="manager">ステート遷移マネージャ</param>
		/// <param name="param">任意パラメータ</param>
		private void StateMenu(StateFuncManager manager, object param)
		{
			var currentMenuObject = menuObject.gameObject;

			// On the first frame of this state, the menu is shown and the base menu coroutine is
			// started or resumed. This also happens when returning from StateClockError.
			if (manager.IsStart)
			{
				SetSubTitle("<l>MENU</l>");
				currentMenuObject.SetActive(true);
				StartOrResumeMainCoroutine();
			}

			switch (request)
			{
				case RequestSateInStateMenu.ClockError:
					// The request is cleared before the state change so it is handled only once.
					this.request = RequestSateInStateMenu.Waiting;
					// ONに変えてないので、ロードせずに同じ画面に戻す
					PauseMainCoroutine();
					manager.Change(StateClockError);
					return;

				case RequestSateInStateMenu.Finished:
					this.request = RequestSateInStateMenu.Waiting;
					StopMainCoroutine();
					// Reads the saved value rather than the edited one, so the pages open only if
					// ON was actually saved by OnSave.
					if (CabinetManager.Book.Data.BookKeeping == BookKeepingDef.BookKeeping.On)
					{
						// Keeps the in-screen value matched to the saved ON setting before the
						// data pages are built.
						this.bookKeeping.Set((int)BookKeepingDef.BookKeeping.On);
						currentMenuObject.SetActive(false);
						manager.Change(StateSetLog);
					}
					else
					{
						// ChangeIdle stops further state calls before leaving the screen.
						manager.ChangeIdle();
						Exit();
					}
					break;
			}
		}

		/// <summary>
		/// ステート：時計が初期化されていないメッセージを出す
		/// </summary>
		/// <param name="manager">ステート遷移マネージャ</param>
		/// <param name="param">任意パラメータ</param>
		private void StateClockError(StateFuncManager manager, object param)
		{
			if (manager.IsStart)
			{
				// The current help is saved and replaced with Exit help so it can be restored when
				// the notice closes.
				notice.StartFirstSetClock(() => help.SaveAndSet(TestModeHelp.HelpType.Exit));
			}

			// Menu exit closes the notice, restores the saved help, and returns to the menu, which
			// resumes the paused menu coroutine on entry.
			if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExit())
			{
				notice.Stop(() => help.SetFromSave());
				manager.Change(StateMenu);
			}
		}

		/// <summary>
		/// ステート：情報セット
		/// </summary>
		/// <param name="manager">ステート遷移マネージャ</param>
		/// <param name="param">任意パラメータ</param>
		private void StateSetLog(StateFuncManager manager, object param)
		{
			// Runs for a single frame: it fills every page from the bookkeeping data and then
			// moves straight to the 7-day page.
			CabinetManager.Book.Data.SetTotalActiveTime();

			//First Add :【LAST 7 DAYS】 Average regardless of whether there is a value or not
			(int totalValue, int averageValue) = GetIncomeLast7daysStat();

			List<int> sevenDaysResult = new List<int>(AvsBookkeeping.BookkeepingGetIncomeLast7days(convertManual: false));
			// The average and total go in right after element 0, so the page reads element 0,
			// average, total, then the per-day values from index 1 on; for example, [x, 10, -1,
			// 20] becomes [x, 15, 30, 10, -1, 20].
			sevenDaysResult.InsertRange(1, new int[] { averageValue, totalValue });

			TestModeSceneUtility.SetBookKeepingText(sevenDaysResult, last7DaysObject, "Value");
			List<int> lastWeekResult = new List<int>(AvsBookkeeping.BookkeepingGetIncomeLast52weeks(convertManual: false));
			// The first element of the 52-week data is dropped before display.
			lastWeekResult.RemoveAt(0);
			TestModeSceneUtility.SetBookKeepingText(lastWeekResult, last52WeeksObject, "Value");
			TestModeSceneUtility.SetBookKeepingText(AvsBookkeeping.BookkeepingGetIncomeEachDays(false), eachDayObject, "Value");
			TestModeSceneUtility.SetBookKeepingText(AvsBookkeeping.BookkeepingGetIncomeEachHour(false), eachHourObject, "Value");

			// Formats seconds as text; the hour form uses whole total hours, so 3725 s gives "1 H
			// 02 M 05 S", and the minute form uses two-digit total minutes, so 3725 s gives "62 M
			// 05 S" (the <l> tags are kept around the unit letters).
			Func<uint, bool, string> TimeSpan2String = (seconds, isHour) =>
			{
				TimeSpan span = TimeSpan.FromSeconds(seconds);
				if (isHour)
					return string.Format("{0}<l>H</l> {1:mm}<l>M</l> {2:ss}<l>S</l>", (int)span.TotalHours, span, span);
				else
					return string.Format("{0:00}<l>M</l> {1:ss}<l>S</l>", (int)span.TotalMinutes, span);
			};

			// The order of these eight strings decides which summary entry each one fills, so it
			// must stay matched to the layout of summaryObject.
			TestModeSceneUtility.SetBookKeepingText(new[]
			{
				TimeSpan2String(AvsBookkeeping.BookkeepingGetVariable(2),true),
				TimeSpan2String(AvsBookkeeping.BookkeepingGetTotalPlayTime(),true),
				TimeSpan2String(AvsBookkeeping.BookkeepingGetAveragePlayTime(3),false),
				TimeSpan2String(AvsBookkeeping.BookkeepingGetLongestPlayTime(),false),
				TimeSpan2String(AvsBookkeeping.BookkeepingGetShortestPlayTime(),false),
				string.Format("{0}",AvsBookkeeping.BookkeepingGetSumVariable(3)),
				string.Format("{0}",CabinetManager.Book.GetPlayCount(BookKeepingSettings.Variable.GameStarting)),
				string.Format("{0}",CabinetManager.Book.GetPlayCount(BookKeepingSettings.Variable.Continuation)),
			}, summaryObject, "Value");
			help.Set(TestModeHelp.HelpType.BookKeeping);
			// The Change happens after the help is set, so the first page opens with the
			// bookkeeping help.
			manager.Change(StateLast7Days);
		}

		/// <summary>
		/// ステート：過去7日間のインカム集計表示
		/// </summary>
		/// <param name="manager">ステート遷移マネージャ</param>
		/// <param name="param">任意パラメータ</param>
		private void StateLast7Days(StateFuncManager manager, object param)
		{
			// ステートチェンジ時のみ初期化処理を実行
			var currentMenuObject = last7DaysObject.gameObject;

			if (manager.IsStart)
			{
				SetSubTitle("<l>COIN DATA OF LAST 7 DAYS</l>");
				currentMenuObject.SetActive(true);
			}

			// Forward goes to 52 weeks and back wraps to the summary page, which closes the page
			// ring.
			CheckNextState(manager, StateLast52Weeks, StateSummary, () => currentMenuObject.SetActive(false));

		}


		/// <summary>
		/// ステート：過去52週のインカム集計表示
		/// </summary>
		/// <param name="manager">ステート遷移マネージャ</param>
		/// <param name="param">任意パラメータ</param>
		private void StateLast52Weeks(StateFuncManager manager, object param)
		{
			// ステートチェンジ時のみ初期化処理を実行
			var currentMenuObject = last52WeeksObject.gameObject;

			if (manager.IsStart)
			{
				SetSubTitle("<l>COIN DATA OF LAST 52 WEEKS</l>");
				currentMenuObject.SetActive(true);
			}

			// Forward goes to each day and back goes to 7 days.
			CheckNextState(manager, StateEachDay, StateLast7Days, () => currentMenuObject.SetActive(false));
		}

		/// <summary>
		/// ステート：曜日ごとの集計表示
		/// </summary>
		/// <param name="manager">ステート遷移マネージャ</param>
		/// <param name="param">任意パラメータ</param>
		private void StateEachDay(StateFuncManager manager, object param)
		{
			// ステートチェンジ時のみ初期化処理を実行
			var currentMenuObject = eachDayObject.gameObject;

			if (manager.IsStart)
			{
				SetSubTitle("<l>COIN DATA OF EACH DAY</l>");
				eachDayObject.gameObject.SetActive(true);
			}

			// Forward goes to each hour and back goes to 52 weeks.
			CheckNextState(manager, StateEachHour, StateLast52Weeks, () => currentMenuObject.SetActive(false));
		}

		/// <summary>
		/// ステート：時間ごとの集計表示
		/// </summary>
		/// <param name="manager">ステート遷移マネージャ</param>
		/// <param name="param">任意パラメータ</param>
		private void StateEachHour(StateFuncManager manager, object param)
		{
			// ステートチェンジ時のみ初期化処理を実行
			var currentMenuObject = eachHourObject.gameObject;

			if (manager.IsStart)
			{
				SetSubTitle("<l>COIN DATA OF EACH HOUR</l>");
				currentMenuObject.SetActive(true);
			}

			// Forward goes to the summary page and back goes to each day.
			CheckNextState(manager, StateSummary, StateEachDay, () => currentMenuObject.SetActive(false));
		}

		/// <summary>
		/// ステート：集計表示
		/// </summary>
		/// <param name="manager">ステート遷移マネージャ</param>
		/// <param name="param">任意パラメータ</param>
		private void StateSummary(StateFuncManager manager, object param)
		{
			var currentMenuObject = summaryObject.gameObject;

			// ステートチェンジ時のみ初期化処理を実行
			if (manager.IsStart)
			{
				SetSubTitle("<l>PLAY DATA SUMMARY</l>");
				currentMenuObject.SetActive(true);
			}
			// Date and time are refreshed on every frame while this page is shown, not only on
			// entry.
			var now = CabinetManager.Clock.GetTime();
			dateTimeText.text = TestModeSceneUtility.ToTimeString(now) + "\n"+ TestModeSceneUtility.ToDateString(now);
			// Forward wraps to the 7-day page and back goes to each hour.
			CheckNextState(manager, StateLast7Days, StateEachHour, () => currentMenuObject.SetActive(false));
		}

		/// <summary>
		/// 項目＜-＞値変更時イベントハンドラ
		/// </summary>
		/// <param name="element">メニューから選択された項目</param>
		protected override void OnUpdate(TestModeMenuElement element)
		{
			if (element.Event != "BookKeeping")
				return;

			// Both the add and the subtract trigger change the value here, and the direction
			// passed to Change is true only for add.
			if (SingletonBehaviour<TestModeInput>.Instance.IsAddValueTrigger()
					|| SingletonBehaviour<TestModeInput>.Instance.IsSubValueTrigger())
			{
				// Turning the setting on from OFF needs an initialized clock, so the change is
				// refused and StateMenu shows the clock notice in the next frame.
				if (!CabinetManager.Clock.Data.Initialized && bookKeeping.CurrentString == "OFF")
				{
					// 設定直後にonになるので問題ない
					this.request = RequestSateInStateMenu.ClockError;
					return;
				}

				bookKeeping.Change(SingletonBehaviour<TestModeInput>.Instance.IsAddValueTrigger());
			}
		}

		/// <summary>
		/// 項目決定イベントハンドラ（コルーチン型）
		/// </summary>
		/// <param name="element">メニューから選択された項目</param>
		/// <returns>遅延処理</returns>
		protected override IEnumerator OnCoDecide(TestModeMenuElement element)
		{
			if (element.Event != "ClearAllData")
				yield break;

			// Data is erased only after two yes answers in a row; a No at either step shows the
			// not-cleared message and restores the saved help.
			notice.StartDataClearOrNot(() => help.SaveAndSet(TestModeHelp.HelpType.YesOrNo));

			yield return new WaitUntil(() => notice.DecidedAnswer != TestModeNotice.Answer.NoAnswer);

			if (notice.DecidedAnswer == TestModeNotice.Answer.No)
			{
				notice.StartNotCleared();
				yield return new WaitForSeconds(MessageWaitingSec);
				notice.Stop(() => help.SetFromSave());
				yield break;
			}

			notice.StartSure();
			yield return new WaitUntil(() => notice.DecidedAnswer != TestModeNotice.Answer.NoAnswer);

			if (notice.DecidedAnswer == TestModeNotice.Answer.No)
			{
				notice.StartNotCleared();
				yield return new WaitForSeconds(MessageWaitingSec);
				notice.Stop(() => help.SetFromSave());
				yield break;
			}
			// The timer starts before the erase, so the erasing message stays up for at least
			// MessageWaitingSec in total.
			var start = Time.time;
			notice.StartNowErasing();
			// Yields one frame so the erasing notice is drawn before the data is cleared.
			yield return null;

			// 実際に消す
			ClearBookKeeping();
			yield return new WaitUntil(() => (Time.time - start) >= MessageWaitingSec);

			notice.Stop(() => help.SetFromSave());
		}

		/// <summary>
		/// 項目変更前イベントハンドラ
		/// </summary>
		/// <param name="element">変更前の項目</param>
		protected override void OnChangeMenuOn(TestModeMenuElement element)
		{
			help.Set(element.Event == "BookKeeping" ? TestModeHelp.HelpType.BookKeeping
					: TestModeHelp.HelpType.YesOrNo);
		}

		/// <summary>
		/// Saveイベントハンドラ
		/// </summary>
		protected override void OnSave()
		{
			// The edited value is stored first; if it differs from the loaded one, the data is
			// cleared, and the Save that follows writes both.
			CabinetManager.Book.Data.BookKeeping = (BookKeepingDef.BookKeeping)bookKeeping.Current;
			if (bookKeeping.IsModification)
			{
				ClearBookKeeping();
			}
			CabinetManager.Book.Save();
		}

		/// <summary>
		/// 抜ける直前のイベントハンドラ
		/// </summary>
		/// <param name="element">抜けた時のメニュー項目</param>
		protected override void OnBeforeExit(TestModeMenuElement element)
		{
			// StateMenu sees Finished in the next frame and either opens the pages or leaves the
			// screen, depending on the saved setting.
			request = RequestSateInStateMenu.Finished;
		}

		/// <summary>
		/// 保存が必要かの確認を行います。
		/// </summary>
		/// <returns>保存が必要ならtrue</returns>
		protected override bool IsModification()
		{
			return bookKeeping.IsModification;
		}

		/// <summary>
		/// 次のステートの確認処理を行います。
		/// </summary>
		/// <param name="manager">ステート遷移マネージャ</param>
		/// <param name="go">次のページに行くステート</param>
		/// <param name="back">別のページに行くステート</param>
		/// <param name="action">ステート遷移後、必要な処理</param>
		private void CheckNextState(StateFuncManager manager, StateFuncManager.State go, StateFuncManager.State back, Action action)
		{
			// Inputs are checked in priority order (special operation, page forward, page back,
			// exit), and only the first one pressed acts in a given frame.
			if (SingletonBehaviour<TestModeInput>.Instance.IsSpecialOperation())
			{
				manager.Change(StateMenu);
				// The action hides the current page after the change; the exit branch skips it
				// because the screen is being left.
				action();
				return;
			}
			else if (SingletonBehaviour<TestModeInput>.Instance.IsBookKeepingPageGo())
			{
				manager.Change(go);
				action();
				return;
			}
			else if (SingletonBehaviour<TestModeInput>.Instance.IsBookKeepingPageBack())
			{
				manager.Change(back);
				action();
				return;
			}
			else if (SingletonBehaviour<TestModeInput>.Instance.IsMenuExit())
			{
				manager.ChangeIdle();
				Exit();
				return;
			}
		}

		/// <summary>
		/// ブックキーピング情報のクリア処理を行います。
		/// </summary>
		private void ClearBookKeeping()
		{
			// Resets the bookkeeping data, sets its initial state, and restarts the total active
			// time count.
			AvsBookkeeping.BookkeepingDataSetFactory();
			AvsBookkeeping.BookkeepingSetInitState();
			CabinetManager.Book.Data.StartTotalActiveTime();
		}

		/// <summary>
		/// Last7Daysの統計情報の取得を行ないます。
		/// </summary>
		/// <returns>有効な日の合計値と平均値（有効な日がなければ両方-1）</returns>
		private (int totalValue, int averageValue) GetIncomeLast7daysStat()
		{
			int[] info = AvsBookkeeping.BookkeepingGetIncomeLast7days(convertManual: false);

			int totalCoin = 0;
			int totalDay = 0;
			int averageValue = 0;
			// Index 0 is skipped and negative entries count as days without data, so they are left
			// out of both the sum and the day count.
			for (int i = 1; i < info.Length; i++)
			{
				if (info[i] >= 0)
				{
					totalCoin += info[i];
					totalDay++;
				}
			}

			// The average uses integer division, so 10 and 21 over 2 days give 15; with no valid
			// day, both results are -1.
			if (totalDay > 0)
				averageValue = totalCoin / totalDay;
			else
			{
				totalCoin = -1;
				averageValue = -1;
			}
			return (totalCoin, averageValue);
		}
	}
}
