/*
 * Drives the schedule screen, which picks one pricing pattern for each weekday and for holidays.
 * Start makes an editable value for each of the eight day rows, loads it from the stored schedule
 * and binds it to that row's table text. The menu hooks change, highlight and describe the focused
 * row. SetPattern fills the detail panel and the price display from the stored pattern settings.
 * OnSave writes the edited values back in the same day order and saves. IsOverPrice builds a
 * provisional settings object from the edited schedule so the price check can run before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TestModeSkeleton.TestModeExtensions;
using TestModeSkeleton.CabinetDef;

namespace TestModeSkeleton
{
    [RequireComponent(typeof(VirtualCoinContentsPrice))]
    public class Schedule : VirtualCoinBase
    {
        /// <summary>
        /// One table column per day, matched to the day list by its name field.
        /// </summary>
        [Serializable]
        private class TableObject
        {
            [Tooltip("識別名")]
            public string name = default;
            [Tooltip("'週'行の背景オブジェクト")]
            public GameObject weekBackGround = default;
            [Tooltip("'パターン'行の背景オブジェクト")]
            public GameObject patternBackGround = default;
            [Tooltip("パターン値のテキスト")]
            public Text valueText = default;

            /// <summary>
            /// Toggles both row backgrounds together; this is how the focused day column is
            /// highlighted.
            /// </summary>
            public void SetBackGroundActive(bool isEnable)
            {
                weekBackGround.SetActive(isEnable);
                patternBackGround.SetActive(isEnable);
            }
        }

        protected override string SubTitleName => "<l>OPERATION SETTINGS</l>";
        protected override string SubSubTitleName => "<l>SCHEDULE</l>";

        /// <summary>
        /// The order here is the index order of the stored Schedules array, both when loading in
        /// Start and when writing in OnSave.
        /// </summary>
        private readonly List<string> dayOfWeekList = new List<string>
        {
            "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Holiday",
        };

        private Dictionary<string, TestModeValue> options = default;

        private Dictionary<string, TableObject> tableObjectDictionary = default;
        [Tooltip("表関連のオブジェクトリスト")]
        [SerializeField] private TableObject[] tableObjects = default;

        [Header("表以外のオブジェクト")]
        [Tooltip("日付 or 選択中の曜日")]
        [SerializeField] private Text dateText = default;
        [Tooltip("選択中のパターン")]
        [SerializeField] private Text patternText = default;
        [Tooltip("BASIC RATEの値")]
        [SerializeField] private Text basicRateText = default;
        [Tooltip("BALANCE OF CREDITの値")]
        [SerializeField] private Text balanceOfCreditText = default;
        [Tooltip("TIME SERVICEの値")]
        [SerializeField] private Text timeServiceText = default;
        [Tooltip("SERVICE VALUEの値")]
        [SerializeField] private Text serviceValueText = default;
        [Tooltip("SERVICE LIMITの値")]
        [SerializeField] private Text serviceLimitText = default;
        [Tooltip("SERVICE TIMEの値")]
        [SerializeField] private Text serviceTimeText = default;
        [Tooltip("価格表示")]
        [SerializeField] private VirtualCoinContentsPrice contentsPrice = default;

        private void Start()
        {
            // All columns start unhighlighted; OnChangeMenuOn highlights the focused one later.
            tableObjects.ToList().ForEach(v => v.SetBackGroundActive(false));
            // The lookup key is each object's name, so names must match the day strings and must
            // be unique, since ToDictionary throws on a duplicate key.
            tableObjectDictionary = tableObjects.ToDictionary(k => k.name);

            // Shows patterns counted from one, so stored pattern 0 displays as "1".
            Converter<int, string> toHolidayString = n => $"{n + 1}";
            options = new Dictionary<string, TestModeValue>
            {
                { dayOfWeekList[0], new TestModeValue(VirtualCoinDef.ScheduleSetting, true, TestModeValue.TextColorType.Default, toHolidayString) },
                { dayOfWeekList[1], new TestModeValue(VirtualCoinDef.ScheduleSetting, true, TestModeValue.TextColorType.Default, toHolidayString) },
                { dayOfWeekList[2], new TestModeValue(VirtualCoinDef.ScheduleSetting, true, TestModeValue.TextColorType.Default, toHolidayString) },
                { dayOfWeekList[3], new TestModeValue(VirtualCoinDef.ScheduleSetting, true, TestModeValue.TextColorType.Default, toHolidayString) },
                { dayOfWeekList[4], new TestModeValue(VirtualCoinDef.ScheduleSetting, true, TestModeValue.TextColorType.Default, toHolidayString) },
                { dayOfWeekList[5], new TestModeValue(VirtualCoinDef.ScheduleSetting, true, TestModeValue.TextColorType.Default, toHolidayString) },
                { dayOfWeekList[6], new TestModeValue(VirtualCoinDef.ScheduleSetting, true, TestModeValue.TextColorType.Default, toHolidayString) },
                { dayOfWeekList[7], new TestModeValue(VirtualCoinDef.ScheduleSetting, true, TestModeValue.TextColorType.Default, toHolidayString) },
            };

            var index = 0;
            // The captured index walks Schedules in step with the day list, so the entry at
            // Schedules[0] goes to "Sun" and the one at Schedules[7] to "Holiday".
            dayOfWeekList.ForEach(s => options[s].Set((int)CabinetManager.VirtualCoin.Data.Schedules[index++], tableObjectDictionary[s].valueText));

            // Runs the price check once on the loaded values before the main coroutine starts.
            OverPriceOnOff();

            StartOrResumeMainCoroutine();
        }

        protected override void OnUpdate(TestModeMenuElement element)
        {
            if (SingletonBehaviour<TestModeInput>.Instance.IsAddValue() ||
                SingletonBehaviour<TestModeInput>.Instance.IsSubValue())
            {
                // Only the eight day rows have options; other rows ignore add and subtract.
                if (options.ContainsKey(element.Event))
                {
                    options[element.Event].Change(SingletonBehaviour<TestModeInput>.Instance.IsAddValue());
                    // After a change the detail panel shows the newly chosen pattern, followed by
                    // a fresh price check.
                    SetPattern(GetDisplayPattern(element));
                    OverPriceOnOff();
                }
            }

            // On a day row the date line shows the row's own label; on other rows it shows the
            // current clock time, with a holiday mark when the clock reports a holiday.
            if (element.Mode == TestModeMenuElement.EventMode.Event)
            {
                dateText.text = element.TextString + "\n";
            }
            else
            {
                var nowDateTime = CabinetManager.Clock.GetTime();
                dateText.text =
                    ("現在 " + TestModeSceneUtility.ToDateString(nowDateTime) + "  " + TestModeSceneUtility.ToTimeString(nowDateTime)) + "\n" +
                    (CabinetManager.Clock.IsHoliday(nowDateTime) ? "（祝日）" : "");
            }
        }

        protected override void OnChangeMenuOn(TestModeMenuElement element)
        {
            if (tableObjectDictionary.ContainsKey(element.Event))
            {
                tableObjectDictionary[element.Event].SetBackGroundActive(true);
            }

            SetPattern(GetDisplayPattern(element));

            // Day rows take number changes, and other rows are selected and executed.
            help.Set(element.Mode == TestModeMenuElement.EventMode.Event
                ? TestModeHelp.HelpType.NumberChange
                : TestModeHelp.HelpType.SelectExecute);
        }

        protected override void OnChangeMenuOff(TestModeMenuElement element)
        {
            if (tableObjectDictionary.ContainsKey(element.Event))
            {
                tableObjectDictionary[element.Event].SetBackGroundActive(false);
            }
        }

        protected override void OnFactorySettings(TestModeMenuElement element)
        {
            // Resets only the values being edited; nothing is stored until OnSave runs.
            options.Values.ToList().ForEach(v => v.ToDefault());
        }

        protected override void OnSave()
        {
            var index = 0;
            // Writes back in the same order Start read in, casting each option's value to a
            // pattern.
            dayOfWeekList.ForEach(s => CabinetManager.VirtualCoin.Data.Schedules[index++] = (VirtualCoinDef.Patterns)options[s].Current);
            CabinetManager.VirtualCoin.Save(CabinetManager.Clock.GetTime(), CabinetManager.Coin.Data);
        }

        protected override bool IsModification() => options.Values.Any(v => v.IsModification);

        protected override bool IsOverPrice()
        {
            // Returns false until Start has built the options.
            if (options == null) return false;

            // Pairs the stored pattern definitions with the schedule being edited, so the check
            // sees unsaved choices.
            var setting = new VirtualCoinSettings.SaveData
            {
                Patterns = CabinetManager.VirtualCoin.Data.Patterns,
                Schedules = options.Select(o => (VirtualCoinDef.Patterns)o.Value.Current).ToArray(),
            };

            return GameContentsInfo.IsOverPrice_VirtualCoin(CabinetManager.Coin.Data, setting);
        }

        private void SetPattern(VirtualCoinDef.Patterns pattern)
        {
            // Displays the pattern index counted from one, to match the table's converter.
            patternText.SetLocalizedText($"<l>PATTERN</l> {(int)pattern + 1}");

            var setting = CabinetManager.VirtualCoin.Data.Patterns[(int)pattern];
            basicRateText.text = ToBasicRateString(setting.BasicRate);
            balanceOfCreditText.text = ToBalanceOfCreditString((int)setting.BalanceOfCredit);
            timeServiceText.text = TestModeValue.ToOffOnString((int)setting.TimeService);
            serviceValueText.text = $"{setting.ServiceValue}";
            serviceLimitText.SetLocalizedText(ToServiceLimitString(setting.ServiceLimit));
            // Start and end are stored as minutes, so 600 becomes a TimeSpan of ten hours.
            serviceTimeText.text =
                TestModeSceneUtility.ToTimeRangeString(
                    TimeSpan.FromMinutes(setting.ServiceTimeStart),
                    TimeSpan.FromMinutes(setting.ServiceTimeEnd));

            // For one content type, sets the basic price and the service-time price from this
            // pattern's rate and balance; the service-time price is only enabled when TimeService
            // is On.
            Action<GameContentsInfo.GameContents> setPrice = contents =>
            {
                var s = CabinetManager.VirtualCoin.Data.Patterns[(int)pattern];
                contentsPrice.SetBasicPrice(contents, GameContentsInfo.GetBasicPrice(contents, CabinetManager.Coin.Data, s.BasicRate, s.BalanceOfCredit, out var isLimitOrReferCredit), isLimitOrReferCredit);
                contentsPrice.SetTimeServicePrice(contents, GameContentsInfo.GetServiceTimePrice(contents, CabinetManager.Coin.Data, s.BasicRate, s.BalanceOfCredit, s.ServiceValue, out var isLimitOrReferCredit2), isLimitOrReferCredit2, s.TimeService == VirtualCoinDef.TimeService.On);
            };

            setPrice(GameContentsInfo.GameContents.Start);
            setPrice(GameContentsInfo.GameContents.Continuation);
            setPrice(GameContentsInfo.GameContents.DressGacha);
            setPrice(GameContentsInfo.GameContents.DressGacha5);
        }

        /// <summary>
        /// On a day row this is the pattern picked for that row; elsewhere it is the pattern the
        /// stored schedule gives for the current clock time.
        /// </summary>
        private VirtualCoinDef.Patterns GetDisplayPattern(TestModeMenuElement element)
        {
            return (element.Mode == TestModeMenuElement.EventMode.Event)
                ? (VirtualCoinDef.Patterns)options[element.Event].Current
                : CabinetManager.VirtualCoin.GetPatternInTime(CabinetManager.Clock.GetTime());
        }
    }
}
