/*
 * A clock test-mode screen where the operator edits a stored time offset, in seconds, that is
 * applied to the raw cabinet time. Selecting "SetTime" and moving the cursor cycles through
 * Default, Hour, Min and Sec; while a field is selected the base menu is locked through
 * IsMenuLocked, and offset input changes the value by one hour, minute or second. CoUpdateText
 * redraws the raw time plus the edited offset every frame and colors the selected field red.
 * OnSave marks the clock as initialized and stores the offset, which Start uses to decide whether
 * the exit entries can be selected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TestModeSkeleton.CabinetDef;
using CYNEBEX;

namespace TestModeSkeleton
{
	public class Clock : TestModeBase
	{
		/// <summary> 時刻 </summary>
		[Tooltip("時刻")]
		[SerializeField]
		private Text timeText = default;

		/// <summary> 日付 </summary>
		[Tooltip("日付")]
		[SerializeField]
		private Text dateText = default;

		/// <summary> 未初期化 </summary>
		[Tooltip("未初期化")]
		[SerializeField]
		private Text notSetText = default;

		/// <summary> 時刻カーソル </summary>
		private TimeCursor timeCursor;

		/// <summary> timeOffset /// </summary>
		private TestModeValue timeOffset = new TestModeValue(ClockDef.OffsetTimeSetting, true);

		/// <summary> カーソルの状態 </summary>
		private enum TimeCursor
		{
			/// <summary>
			/// With Default, no field is selected and offset input adds a delta of 0.
			/// </summary>
			Default,
			Hour,
			Min,
			Sec,
		}

		/// <summary>
		/// テストモード用タイトル名を取得
		/// </summary>
		/// <value>タイトル名</value>
		protected override string TitleName { get { return "<l>TL/CLOCK</l>"; } }

		/// <summary>
		/// メニュー操作ロック判定
		/// </summary>
		/// <value>メニュー操作ロック判定の取得</value>
		protected override bool IsMenuLocked { get { return timeCursor != TimeCursor.Default; } }

		/// <summary>
		/// Reads the stored state, sets up the menu and the texts, then starts the menu coroutine
		/// and two display coroutines that run for the life of the screen.
		/// </summary>
		private void Start()
		{
			// 前回時刻が設定されているか
			var isInitialized = CabinetManager.Clock.Data.Initialized && CabinetManager.Clock.Data.InitializedServer;

			// UI初期化
			timeOffset.Set(CabinetManager.Clock.Data.OffsetTime);

			// Exit entries cannot be selected until both initialized flags are set, which OnSave
			// does.
			menuElements.FindAll(e => e.Mode == TestModeMenuElement.EventMode.Exit)
					.ForEach(e => e.State = isInitialized 
					? TestModeMenuElement.TextState.Default : TestModeMenuElement.TextState.UnSelctable);

			notSetText.gameObject.SetActive(!isInitialized);

			StartOrResumeMainCoroutine();
            StartCoroutine(CoUpdateText());
			StartCoroutine(CoLocalTimeDisp());
		}
		/// <summary>
		/// Shows the not-set notice for MessageWaitingSec and then removes it.
		/// </summary>
		protected override IEnumerator CoMainExit(UnityAction<bool> action)
		{
			notice.StartNotSet();
			yield return new WaitForSeconds(MessageWaitingSec);
			notice.Stop();
		}

		protected override void OnUpdate(TestModeMenuElement element)
		{
			if (element.Event != "SetTime")
				return;


			// カーソル移動
			if (SingletonBehaviour<TestModeInput>.Instance.IsClockAddTimeCursor()
					|| SingletonBehaviour<TestModeInput>.Instance.IsClockSubTimeCursor())
			{
				// Moving the cursor returns early, so a frame that moves the cursor does not also
				// change the offset.
				timeCursor = GetNextCursor(timeCursor,
						SingletonBehaviour<TestModeInput>.Instance.IsClockAddTimeCursor());

				var e = menuElements.Find(e2 => e2.Event == "SetTime");

				// The text state is inverted on purpose: when a field is selected, the "SetTime"
				// entry shows Default, and it shows Selecting only when the cursor is back on
				// Default.
				if (e != null)
					e.State = timeCursor != TimeCursor.Default
							? TestModeMenuElement.TextState.Default : TestModeMenuElement.TextState.Selecting;

				help.Set(timeCursor == TimeCursor.Default ? TestModeHelp.HelpType.ClockChange
					: TestModeHelp.HelpType.ClockSetTime);
				return;
			}

			if (SingletonBehaviour<TestModeInput>.Instance.IsClockAddOffset()
					|| SingletonBehaviour<TestModeInput>.Instance.IsClockSubOffset())
			{
				switch (timeCursor)
				{
					case TimeCursor.Hour:
						// The offset is kept in seconds, so one hour is a delta of 3600, one
						// minute is 60 and one second is 1.
						timeOffset.Delta = (int)TimeSpan.FromHours(1).TotalSeconds;
						break;

					case TimeCursor.Min:
						timeOffset.Delta = (int)TimeSpan.FromMinutes(1).TotalSeconds;
						break;

					case TimeCursor.Sec:
						timeOffset.Delta = (int)TimeSpan.FromSeconds(1).TotalSeconds;
						break;

					default:
						timeOffset.Delta = 0;
						break;
				}

				// The delta set above is added or subtracted depending on which offset input
				// fired.
				timeOffset.Change(SingletonBehaviour<TestModeInput>.Instance.IsClockAddOffset());
			}

		}

		protected override void OnChangeMenuOn(TestModeMenuElement element)
		{
			help.Set(element.Event == "SetTime" ? TestModeHelp.HelpType.ClockChange
					: TestModeHelp.HelpType.YesOrNo);
		}

		protected override void OnSave()
		{
			// Setting both flags makes the next Start treat the clock as initialized and allow the
			// exit entries.
			CabinetManager.Clock.Data.Initialized = true;
			CabinetManager.Clock.Data.InitializedServer = true;
			CabinetManager.Clock.Data.OffsetTime = timeOffset.Current;
			CabinetManager.Clock.Save();
		}
		/// <summary>
		/// 時刻をUpdateする。
		/// </summary>
		/// <returns></returns>
		private IEnumerator CoUpdateText()
		{
			while (true)
			{
				// The preview uses the unsaved offset, so the display shows the time that saving
				// would produce.
				var date = CabinetManager.Clock.GetRawTime().AddSeconds(timeOffset.Current);
				// Only the field under the cursor is drawn red; with Default, all three fields
				// stay white.
				Func<TimeCursor, Color> counditionColor = c => c == timeCursor ? Color.red : Color.white;

				timeText.text = TestModeSceneUtility.ToTimeString(date, counditionColor(TimeCursor.Hour),
					counditionColor(TimeCursor.Min), counditionColor(TimeCursor.Sec));
                dateText.text = TestModeSceneUtility.ToDateString(date);

                yield return null;
            }
        }

		/// <summary>
		/// 次のカーソルを取得します。
		/// </summary>
		/// <param name="current">現在のカーソル</param>
		/// <param name="isAdd">逆順ならfalse</param>
		/// <returns>次のカーソル</returns>
		private TimeCursor GetNextCursor(TimeCursor current, bool isAdd)
		{
			// Mathf.Repeat wraps the stepped index into the range 0 to EnumLength, so stepping
			// forward from the last cursor returns to Default and stepping back from Default lands
			// on the last one.
			current = (TimeCursor)Mathf.Repeat((int)timeCursor + (isAdd ? 1 : -1), TestModeUtility.EnumLength<TimeCursor>());
			return current;
		}
		/// <summary>
		/// テストモードシーン画面上部の左下に
		/// CabinetTimeからAvsTimeに切り替えて更新しつづける。
		/// </summary>
		/// <returns></returns>
		private IEnumerator CoLocalTimeDisp()
		{
			float pressTime = Time.time;
			while (true)
			{
				yield return null;

                // pressTime is reset on every frame the Test key is up, so the loop ends only
                // after the key has been held for more than 5 seconds without release.
                if (!SingletonBehaviour<TestModeInput>.Instance.IsPress(TestModeInput.Key.Test))
					pressTime = Time.time;
				else if (Time.time - pressTime > 5)
					break;
			}

            // A copy of the date text is made under the same parent and placed 30 units lower, so
            // both lines stay visible.
            Text txt = Instantiate(dateText, dateText.transform.parent);
            txt.rectTransform.anchoredPosition = new Vector2(txt.rectTransform.anchoredPosition.x,
                txt.rectTransform.anchoredPosition.y - 30);


            while (true)
            {
                // The STB clock value is read as epoch time, turned into a DateTime, and shifted
                // by nine hours before display.
                var date = Utility.Epoch2DateTime((long)Avs.TimeGet(AvsTypes.AVS_CLOCK.STBCLOCK)).AddHours(9);
                txt.text = date.ToString();
                txt.text = TestModeSceneUtility.ToDateString(date) + " " + TestModeSceneUtility.ToTimeString(date);

				yield return null;
            }
        }
    }
}
