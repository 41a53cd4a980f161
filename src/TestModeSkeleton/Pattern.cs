/*
 * Edits one stored virtual-coin pricing pattern, chosen by the static CurrentPattern, through a
 * test-mode menu. Start builds one TestModeValue per setting, keyed by the menu element's event
 * name, and fills each from the stored pattern. It then refreshes the price preview and the
 * dependent rows and starts the coroutine that draws the service-time row. OnUpdate and OnCoDecide
 * change only these option values, and the stored pattern changes only when OnSave copies the
 * options back and calls VirtualCoin.Save. While an hour or minute field of the service-time row
 * is being edited, that row's own cursor locks the menu.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TestModeSkeleton.CabinetDef;

namespace TestModeSkeleton
{
	[RequireComponent(typeof(VirtualCoinContentsPrice))]
	public class Pattern : VirtualCoinBase
	{
		public static VirtualCoinDef.Patterns CurrentPattern
		{
			get => currentPattern;
			// Any value outside the enum's index range falls back to P1, so a cast such as
			// (VirtualCoinDef.Patterns)(-1) becomes P1 and NowPattern can index Patterns with it.
			set => currentPattern = (0 <= (int)value && (int)value < TestModeUtility.EnumLength<VirtualCoinDef.Patterns>()) ? value : VirtualCoinDef.Patterns.P1;
		}
		static VirtualCoinDef.Patterns currentPattern;

		/// <summary>
		/// Default means no time field is being edited; the other four name the field that the
		/// offset keys step and that blinks in CoServiceTimeText.
		/// </summary>
		enum TimeCursor { Default, HourStart, MinStart, HourEnd, MinEnd }
		TimeCursor timeCursor;

		/// <summary>
		/// Keys are the menu element event names, so OnUpdate can look an option up with
		/// element.Event; "ServiceTime" has no entry and is edited through the ServiceTimeStart and
		/// ServiceTimeEnd options instead.
		/// </summary>
		Dictionary<string, TestModeValue> options;

		[SerializeField, Tooltip("BASIC RATE")] Text basicRateText;
		[SerializeField, Tooltip("BALANCE OF CREDIT")] Text balanceOfCreditText;
		[SerializeField, Tooltip("TIME SERVICE")] Text timeServiceText;

		[SerializeField, Tooltip("SERVICE VALUE")] Text serviceValueText;
		[SerializeField, Tooltip("SERVICE LIMIT")] Text serviceLimitText;
		[SerializeField, Tooltip("SERVICE REMAIN")] Text serviceRemainText;
		[SerializeField, Tooltip("SERVICE TIME")] Text serviceTimeText;
		[SerializeField, Tooltip("COPY FROM PATTERN")] Text copyFromPatternText;

		[Tooltip("価格表示"), SerializeField] VirtualCoinContentsPrice contentsPrice;

		protected override string SubTitleName => "<l>OPERATION SETTINGS</l>";
		protected override string SubSubTitleName => $"<l>PATTERN</l> {(int)CurrentPattern + 1}";
		/// <summary>
		/// While a time field is selected, the base menu is locked so the cursor keys move between
		/// time fields instead of menu rows.
		/// </summary>
		protected override bool IsMenuLocked => timeCursor != TimeCursor.Default;

		void Start()
		{
			// ---------------- settings ----------------
			options = new Dictionary<string, TestModeValue>()
			{
				["BasicRate"] = new TestModeValue(VirtualCoinDef.BasicRateSetting, true, TestModeValue.TextColorType.Default, ToBasicRateString),
				["BalanceOfCredit"] = new TestModeValue(VirtualCoinDef.BalanceOfCreditSetting, true, TestModeValue.TextColorType.Default, ToBalanceOfCreditString),
				["TimeService"] = new TestModeValue(VirtualCoinDef.TimeServiceSetting, true, TestModeValue.TextColorType.Default, TestModeValue.ToOffOnString),
				["ServiceValue"] = new TestModeValue(VirtualCoinDef.ServiceValueSetting, true, TestModeValue.TextColorType.Default),
				["ServiceLimit"] = new TestModeValue(VirtualCoinDef.ServiceLimitSetting, true, TestModeValue.TextColorType.Default, ToServiceLimitString),
				["ServiceRemain"] = new TestModeValue(min: 0, max: GetServiceLimit(CabinetManager.Clock.GetTime()), CabinetManager.VirtualCoin.Data.ServiceRemain, delta: 1, true, TestModeValue.TextColorType.OnlyYellow, (n) => $"{n} <l>PLAY</l>"),
				["ServiceTimeStart"] = new TestModeValue(VirtualCoinDef.ServiceTimeStartSetting, true, TestModeValue.TextColorType.Default),
				["ServiceTimeEnd"] = new TestModeValue(VirtualCoinDef.ServiceTimeEndSetting, true, TestModeValue.TextColorType.Default),
				["CopyFromPattern"] = new TestModeValue(VirtualCoinDef.CopyFromPatternSetting, true, TestModeValue.TextColorType.OnlyWhite, ToCopyFromPatternString),
			};
			options["BasicRate"].Set(NowPattern().BasicRate, basicRateText);
			options["BalanceOfCredit"].Set((int)NowPattern().BalanceOfCredit, balanceOfCreditText);
			options["TimeService"].Set((int)NowPattern().TimeService, timeServiceText);
			options["ServiceValue"].Set(NowPattern().ServiceValue, serviceValueText);
			options["ServiceLimit"].Set(NowPattern().ServiceLimit, serviceLimitText);
			// The remaining count comes from the shared virtual-coin data, not from the pattern.
			options["ServiceRemain"].Set(CabinetManager.VirtualCoin.Data.ServiceRemain, serviceRemainText);
			// The two time options get no Text because CoServiceTimeText renders both into
			// serviceTimeText each frame.
			options["ServiceTimeStart"].Set(NowPattern().ServiceTimeStart);
			options["ServiceTimeEnd"].Set(NowPattern().ServiceTimeEnd);
			// Index 0 selects the first pattern other than the current one; see
			// ToCopyFromPatternString.
			options["CopyFromPattern"].Set(0, copyFromPatternText);
			SetContetnsPrice();
			TimeServiceElementsOnOff();
			OverPriceOnOff();
			StartOrResumeMainCoroutine();
			StartCoroutine(CoServiceTimeText());
		}

		#region ON_UPDATE
		protected override void OnUpdate(TestModeMenuElement element)
		{
			if (element.Event == "ServiceTime")
			{
				// Cursor keys cycle Default, HourStart, MinStart, HourEnd, MinEnd and wrap; the
				// row shows as selected only in Default, and every other cursor shows the
				// clock-set help.
				if (SingletonBehaviour<TestModeInput>.Instance.IsClockAddTimeCursor() || SingletonBehaviour<TestModeInput>.Instance.IsClockSubTimeCursor())
				{
					timeCursor = GetNextCursor(timeCursor, isAdd: SingletonBehaviour<TestModeInput>.Instance.IsClockAddTimeCursor());
					var element_ = menuElements.Find(e => e.Event == "ServiceTime");
					if (element_ != null) element_.State = (timeCursor == TimeCursor.Default) ? TestModeMenuElement.TextState.Selecting : TestModeMenuElement.TextState.Default;
					help.Set(timeCursor == TimeCursor.Default ? TestModeHelp.HelpType.TimeChange : TestModeHelp.HelpType.ClockSetTime);
					return;
				}
				// Offsets are in minutes, so an hour field steps by 60 and a minute field by 15;
				// Delta must be set before Change because both fields of one end share one option.
				// With the cursor on Default no case matches and nothing changes.
				if (SingletonBehaviour<TestModeInput>.Instance.IsClockAddOffset() || SingletonBehaviour<TestModeInput>.Instance.IsClockSubOffset())
				{
					var timeStart = options[key: "ServiceTimeStart"];
					var timeEnd = options[key: "ServiceTimeEnd"];

					var hour = (int)TimeSpan.FromHours(1).TotalMinutes;
					var min = (int)TimeSpan.FromMinutes(15).TotalMinutes;

					bool isAdd = SingletonBehaviour<TestModeInput>.Instance.IsClockAddOffset();
					switch (timeCursor)
					{
						case TimeCursor.HourStart:
							timeStart.Delta = hour;
							timeStart.Change(isAdd);
							break;
						case TimeCursor.MinStart:
							timeStart.Delta = min;
							timeStart.Change(isAdd);
							break;
						case TimeCursor.HourEnd:
							timeEnd.Delta = hour;
							timeEnd.Change(isAdd);
							break;
						case TimeCursor.MinEnd:
							timeEnd.Delta = min;
							timeEnd.Change(isAdd);
							break;
					}
					return;
				}
				return;
			}
			else if (element.Event == "BasicRate")
			{
				// BasicRate's step size depends on how long Right or Left is held, via the shared
				// hold helper, before the generic Change below uses it.
				options[element.Event].Delta = TestModeSceneUtility.GetDeltaInButtonHolding(new[] { TestModeInput.Key.Right, TestModeInput.Key.Left }, 50f, 1, 500);
			}

			// Pressing execute on CopyFromPattern leaves the selector untouched here; OnCoDecide
			// does the copy.
			if (element.Event == "CopyFromPattern" && SingletonBehaviour<TestModeInput>.Instance.IsMenuExecute()) return;

			if (SingletonBehaviour<TestModeInput>.Instance.IsAddValue() || SingletonBehaviour<TestModeInput>.Instance.IsSubValue())
			{
				if (options.ContainsKey(key: element.Event))
				{
					options[element.Event].Change(SingletonBehaviour<TestModeInput>.Instance.IsAddValue());
					// Only settings that feed the price change the preview; TimeService also shows
					// or hides the service rows, and rate or credit changes recheck the over-price
					// state.
					switch (element.Event)
					{
						case "BasicRate":
						case "BalanceOfCredit":
						case "TimeService":
						case "ServiceValue":
							SetContetnsPrice();
							if (element.Event == "TimeService") TimeServiceElementsOnOff();
							else if (element.Event == "BasicRate" || element.Event == "BalanceOfCredit") OverPriceOnOff();
							break;
						default:
							break;
					}
				}
			}
		}

		protected override IEnumerator OnCoDecide(TestModeMenuElement element)
		{
			// The copy reads the selector's displayed string ("1"–"3") and maps it back to a
			// pattern; any other string falls to P1. Values are only loaded into the options and
			// are saved by OnSave like a manual edit.
			if (element.Event != "CopyFromPattern") yield break;

			Func<VirtualCoinSettings.SaveData.Pattern> copyFromPattern = () =>
			{
				var pattern = VirtualCoinDef.Patterns.P1;
				switch (options["CopyFromPattern"].CurrentString)
				{
					case "1": pattern = VirtualCoinDef.Patterns.P1; break;
					case "2": pattern = VirtualCoinDef.Patterns.P2; break;
					case "3": pattern = VirtualCoinDef.Patterns.P3; break;
				}
				return CabinetManager.VirtualCoin.Data.Patterns[(int)pattern];
			};
			// copyFromPattern is re-run for each field, so each call resolves the selected pattern
			// again from the current selector string.
			options["BasicRate"].ForcedChange(copyFromPattern().BasicRate);
			options["BalanceOfCredit"].ForcedChange((int)copyFromPattern().BalanceOfCredit);
			options["TimeService"].ForcedChange((int)copyFromPattern().TimeService);
			options["ServiceValue"].ForcedChange(copyFromPattern().ServiceValue);
			options["ServiceLimit"].ForcedChange(copyFromPattern().ServiceLimit);
			options["ServiceTimeStart"].ForcedChange(copyFromPattern().ServiceTimeStart);
			options["ServiceTimeEnd"].ForcedChange(copyFromPattern().ServiceTimeEnd);
			SetContetnsPrice();
			TimeServiceElementsOnOff();
			OverPriceOnOff();
			yield break;
		}

		protected override void OnChangeMenuOn(TestModeMenuElement element)
		{
			switch (element.Event)
			{
				case "BasicRate":
				case "BalanceOfCredit":
				case "TimeService":
				case "ServiceValue":
				case "ServiceLimit":
				case "ServiceRemain":
					help.Set(TestModeHelp.HelpType.SelectChange);
					break;
				case "ServiceTime":
					help.Set(TestModeHelp.HelpType.TimeChange);
					break;
				case "CopyFromPattern":
					help.Set(TestModeHelp.HelpType.SelectChangeExecute);
					break;
				default:
					help.Set(TestModeHelp.HelpType.SelectExecute);
					break;
			}
		}

		protected override void OnFactorySettings(TestModeMenuElement element)
		{
			// CopyFromPattern is left out because it selects a source rather than holding a
			// setting.
			options.Keys.Where(k => k != "CopyFromPattern").ToList().ForEach(k => options[k].ToDefault());
			SetContetnsPrice();
			TimeServiceElementsOnOff();
		}
		#endregion

		#region SAVE
		protected override void OnSave()
		{
			var time = CabinetManager.Clock.GetTime();

			// NowPattern returns the stored pattern object, so these assignments change the shared
			// data directly before Save is called with the clock time and coin data.
			NowPattern().BasicRate = options["BasicRate"].Current;
			NowPattern().BalanceOfCredit = (VirtualCoinDef.BalanceOfCredit)options["BalanceOfCredit"].Current;
			NowPattern().TimeService = (VirtualCoinDef.TimeService)options["TimeService"].Current;
			NowPattern().ServiceValue = options["ServiceValue"].Current;
			NowPattern().ServiceLimit = options["ServiceLimit"].Current;
			NowPattern().ServiceTimeStart = options["ServiceTimeStart"].Current;
			NowPattern().ServiceTimeEnd = options["ServiceTimeEnd"].Current;
			CabinetManager.VirtualCoin.Save(time, CabinetManager.Coin.Data);

			// サービス回数のリセット
			if (GetServiceLimit(time) != options["ServiceRemain"].Max)
			{
				// If the limit in effect now differs from the limit the ServiceRemain range was
				// built with, the edited remain may no longer fit, so it is reset to the new
				// limit; otherwise the edited value is kept. Both writes happen after the Save
				// call above.
				CabinetManager.VirtualCoin.Data.ServiceRemain = GetServiceLimit(time);
			}
			else
			{
				CabinetManager.VirtualCoin.Data.ServiceRemain = options["ServiceRemain"].Current;
			}
		}

		protected override bool IsModification()
		{
			// The selector is excluded so choosing a source pattern alone does not count as an
			// unsaved change.
			return options.Keys.Where(k => k != "CopyFromPattern").Any(k => options[k].IsModification);
		}
		#endregion

		#region OVER_PRICE
		protected override bool IsOverPrice()
		{
			if (options == null) return false; // Awakeで呼ばれてしまう
			// The check uses the unsaved option values, so the warning follows edits before they
			// are saved.
			int basicRate = options["BasicRate"].Current;
			var balanceOfCredit = (VirtualCoinDef.BalanceOfCredit)options["BalanceOfCredit"].Current;

			return GameContentsInfo.IsOverPrice_VirtualCoin(CabinetManager.Coin.Data, basicRate, balanceOfCredit);
		}
		#endregion

		#region SPECIFIC
		void TimeServiceElementsOnOff()
		{
			// サービスタイム仕様
			bool isActive = options["TimeService"].CurrentString == "ON";
			// Only ServiceValue, ServiceLimit and ServiceRemain also have option entries, so the
			// second pass touches those three; "ServiceTime" is disabled only as a menu row.
			var timeServiceGroup = new List<string>
			{
				"ServiceValue",
				"ServiceLimit",
				"ServiceRemain",
				"ServiceTime",
			};
			menuElements.FindAll(e => timeServiceGroup.Contains(e.Event)).ForEach(e => e.State = isActive ? TestModeMenuElement.TextState.Default : TestModeMenuElement.TextState.UnSelctable);
			options.Keys.Where(k => timeServiceGroup.Contains(k)).ToList().ForEach(k =>
			{
				if (isActive) options[k].FromUnSelectable();
				else options[k].ToUnSelectable();
			});
		}

		IEnumerator CoServiceTimeText()
		{
			// Runs every frame for the life of the component; the timer restarts whenever the
			// cursor moves, so the blink of a newly selected field starts from the same phase.
			float timer = 0;
			TimeCursor cursor = timeCursor;
			while (true)
			{
				if (cursor != timeCursor)
				{
					timer = 0;
					cursor = timeCursor;
				}
				else
				{
					timer += Time.deltaTime;
				}

				// Gray means time service is off, green means both times still have their default
				// values, and red means at least one time was changed.
				var baseColor = Color.gray;
				if (options["TimeService"].CurrentString == "ON")
				{
					bool isTimeDefault = options["ServiceTimeStart"].IsDefault && options["ServiceTimeEnd"].IsDefault;
					baseColor = (isTimeDefault ? Color.green : Color.red);
				}

				Func<TimeCursor, Color> colorFade = (c) =>
				 {
					 Color fadeColor = baseColor;
					 if (c == timeCursor)
					 {
						 // With timer at 0.3 s the field is drawn at alpha 0.6 and at 0.7 s at
						 // full alpha, a one-second blink; fields other than the selected one keep
						 // the base color.
						 fadeColor.a = ((timer % 1) < 0.5f ? 0.6f : 1); // 点滅
					 }
					 return fadeColor;
				 };
				// Times are stored as minutes past midnight, so 90 becomes a TimeSpan of 1:30.
				var timeStart = TimeSpan.FromMinutes(options["ServiceTimeStart"].Current);
				var timeEnd = TimeSpan.FromMinutes(options["ServiceTimeEnd"].Current);
				serviceTimeText.text = TestModeSceneUtility.ToTimeRangeString(timeStart, timeEnd,
					colorFade(TimeCursor.HourStart),
					colorFade(TimeCursor.MinStart),
					colorFade(TimeCursor.HourEnd),
					colorFade(TimeCursor.MinEnd));
				serviceTimeText.color = baseColor;
				yield return null;
			}
		}

		TimeCursor GetNextCursor(TimeCursor current, bool isAdd)
		{
			// Steps from the timeCursor field and wraps with Mathf.Repeat over the five cursors:
			// MinEnd (4) + 1 gives Repeat(5, 5) = 0, Default, and Default − 1 gives Repeat(−1, 5)
			// = 4, MinEnd.
			current = (TimeCursor)Mathf.Repeat((float)(timeCursor + (isAdd ? 1 : -1)), TestModeUtility.EnumLength<TimeCursor>());
			return current;
		}

		void SetContetnsPrice()
		{
			// Prices come from the unsaved rate, credit and service value with the current coin
			// data; the time-service price is always computed and passed along with whether time
			// service is on.
			Action<GameContentsInfo.GameContents> setPrice = (contents) =>
			{
				int basicRate = options["BasicRate"].Current;
				var balanceOfCredit = (VirtualCoinDef.BalanceOfCredit)options["BalanceOfCredit"].Current;
				int price = GameContentsInfo.GetBasicPrice(contents, CabinetManager.Coin.Data, basicRate, balanceOfCredit, out bool isOver);
				contentsPrice.SetBasicPrice(contents, price, isOver);

				bool isTimeService = options["TimeService"].CurrentString == "ON";
				int serviceValue = options["ServiceValue"].Current;
				int serviceTimePrice = GameContentsInfo.GetServiceTimePrice(contents, CabinetManager.Coin.Data, basicRate, balanceOfCredit, serviceValue, out bool isServiceTimeOver);
				contentsPrice.SetTimeServicePrice(contents, serviceTimePrice, isServiceTimeOver, isTimeService);
			};
			setPrice(GameContentsInfo.GameContents.Start);
			setPrice(GameContentsInfo.GameContents.Continuation);
			setPrice(GameContentsInfo.GameContents.DressGacha);
			setPrice(GameContentsInfo.GameContents.DressGacha5);
		}

		VirtualCoinSettings.SaveData.Pattern NowPattern()
		{
			// CurrentPattern is range-checked by its setter, which keeps this index valid.
			return CabinetManager.VirtualCoin.Data.Patterns[(int)CurrentPattern];
		}

		readonly Converter<int, string> ToCopyFromPatternString = new Converter<int, string>(delegate (int n)
		{
			var patterList = new List<string>() { "1", "2", "3" };
			// Removing the current pattern leaves the two others; with P2 current the list is
			// {"1","3"}, so 0 shows "1", 1 shows "3", and an index past the list shows its own
			// number.
			patterList.RemoveAt((int)CurrentPattern);
			return patterList.ElementAtOrDefault(n) ?? n.ToString();
		});

		int GetServiceLimit(DateTime time)
		{
			// Resolves the pattern that applies at the given clock time, which may differ from the
			// pattern being edited.
			return CabinetManager.VirtualCoin.GetPatternDataInTime(time).ServiceLimit;
		}
		#endregion
	}
}
