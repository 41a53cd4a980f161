/*
 * Keeps the virtual-coin pricing state: three price patterns, a weekday-plus-holiday schedule that
 * picks one of them, and a count of remaining discounted plays. The day switches at hour 5, so
 * times before 05:00 belong to the previous day, both for choosing the pattern and for refilling
 * the count. Saving first runs the base save, then writes the current prices as XML to an nvram
 * file through Avs and reports the coin change. That write also caches whether a discount is
 * active, which ConsumeServiceRemain relies on.
 */
using CYNEBEX;
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;
using TestModeSkeleton.CabinetDef;

namespace TestModeSkeleton
{
    public class VirtualCoinSettings : CabinetSettingsBase<VirtualCoinSettings.SaveData>
    {
        /// <summary>
        /// Hour at which the day rolls over for schedules, service refills and the discount window.
        /// </summary>
        private readonly int PatternUpdateTime = 5;

        private DateTime timeServiceCheckTime = default;

        /// <summary>
        /// Discount state cached at the last successful NotifyToAvs, not recomputed for each play.
        /// </summary>
        private bool IsTimeServicing { get; set; }

        public override string Label => "vcoin";

        public override void InitAfterLoad(DateTime time, ClockSettings.SaveData clock)
        {
            timeServiceCheckTime = time;
            // ServiceRemain is not serialized, so it is rebuilt from the pattern active at load
            // time.
            Data.ServiceRemain = GetPatternDataInTime(time).ServiceLimit;
        }

        public override void Update(DateTime time)
        {
            // Fires when consecutive calls cross 05:00; for example, a check at 04:59 followed by
            // one at 05:00 refills the count from that day's pattern.
            if (timeServiceCheckTime.Hour < PatternUpdateTime && time.Hour >= PatternUpdateTime)
            {
                Data.ServiceRemain = GetPatternDataInTime(time).ServiceLimit;
            }
            timeServiceCheckTime = time;
        }

        public override bool Save(DateTime time, CoinSettings.SaveData coin)
        {
            // && short-circuits: the nvram file and the report are skipped when the base save
            // fails.
            return base.Save(time, coin) && NotifyToAvs(time, coin);
        }

        public bool NotifyToAvs(DateTime time, CoinSettings.SaveData coin)
        {
            {
                const string Path = @"/dev/nvram/eacoin.xml";
                var file = Avs.FsOpenW(Path);
                if (Avs.IsFsOpenSuccess(file) == false)
                {
                    CYNEBEX.Logger.LogWarning($"ファイルオープンエラー:eacoin.xml");
                    return false;
                }

                var buffer = MakeXml(time, coin);

                int result = Avs.FsWrite(file, buffer, buffer.Length);
                // Closed before the result check so a failed write still releases the file. On
                // failure, the report and the IsTimeServicing update are skipped.
                Avs.FsClose(file);
                if (result < 0)
                {
                    CYNEBEX.Logger.LogWarning($"ファイル書き込みエラー:eacoin.xml");
                    return false;
                }
            }

            AvsEa3Coin.Ea3EacoinReport(AvsEa3CoinTypes.REPORT_TYPE.REPORT_TYPE_COIN);

            IsTimeServicing = IsDiscount(time);

            return true;
        }

        private byte[] MakeXml(DateTime time, CoinSettings.SaveData coin)
        {
            // Each game content gets the service-time price while a discount is active, otherwise
            // the basic price, both taken from the pattern active at time.
            int GetCredit(GameContentsInfo.GameContents contents)
            {
                var pattern = GetPatternDataInTime(time);

                if (IsDiscount(time))
                {
                    return GameContentsInfo.GetServiceTimePrice(contents, coin, pattern.BasicRate, pattern.BalanceOfCredit, pattern.ServiceValue);
                }

                return GameContentsInfo.GetBasicPrice(contents, coin, pattern.BasicRate, pattern.BalanceOfCredit);
            }

            var start        = GetCredit(GameContentsInfo.GameContents.Start);
            var continuation = GetCredit(GameContentsInfo.GameContents.Continuation);
            var dressGacha   = GetCredit(GameContentsInfo.GameContents.DressGacha);
            var dressGacha5  = GetCredit(GameContentsInfo.GameContents.DressGacha5);

            var xml = new XDocument(
                new XElement("opt",
                    new XElement("eacoin",
                        new XElement("enable", new XAttribute("__type", "u8"), 1),
                        new XElement("game",
                            new XElement("start", new XAttribute("__type", "u16"), start),
                            new XElement("continuation", new XAttribute("__type", "u16"), continuation),
                            new XElement("dress_gacha", new XAttribute("__type", "u16"), dressGacha),
                            new XElement("dress_gacha5", new XAttribute("__type", "u16"), dressGacha5)
                        ),
                        new XElement("slot1",
                            new XElement("player", new XAttribute("__type", "u8"), 1)
                        )
                    )
                )
            );

            using (var encodeWriter = new CabinetSerializer.EncodingStringWriter(new StringBuilder(), Encoding.UTF8))
            {
                xml.Save(encodeWriter);
                return Encoding.UTF8.GetBytes(encodeWriter.ToString());
            }
        }

        private bool IsDiscount(DateTime time)
        {
            if (Data.ServiceRemain > 0)
            {
                var pattern = GetPatternDataInTime(time);

                if (pattern.TimeService == VirtualCoinDef.TimeService.On)
                {
                    // Minutes of the day are wrapped into [300, 1740), a window starting at 05:00,
                    // so times before 05:00 sort after the day's later hours. Example: start 420
                    // and end 660 stay as they are; 08:00 maps to 480 and is inside, while 02:00
                    // maps to 300 + 1260 = 1560 and is outside.
                    int startDayOffset = (int)TimeSpan.FromHours(PatternUpdateTime).TotalMinutes;
                    int endDayOffset = (int)TimeSpan.FromHours(PatternUpdateTime + 24).TotalMinutes;

                    var startTime = TestModeUtility.Loop(pattern.ServiceTimeStart, startDayOffset, endDayOffset);
                    var endTime = TestModeUtility.Loop(pattern.ServiceTimeEnd, startDayOffset, endDayOffset);
                    // Time of day in whole minutes, truncated by the cast.
                    var targetTime = TestModeUtility.Loop((int)(time - new DateTime(time.Year, time.Month, time.Day)).TotalMinutes, startDayOffset, endDayOffset);

                    // An equal start and end, or a window that wraps past the 05:00 boundary, gets
                    // 24 hours added to its end. Example: start 04:00 maps to 1680 and end 06:00
                    // to 360, which becomes 1800, so 04:30 (1710) is inside.
                    if (startTime >= endTime)
                    {
                        endTime += (int)TimeSpan.FromHours(24).TotalMinutes;
                    }

                    if (startTime <= targetTime && targetTime < endTime)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public VirtualCoinDef.Patterns GetPatternInTime(DateTime time)
        {
            // Before 05:00 the previous date is used, both for the weekday and for the holiday
            // check.
            if (time.Hour < PatternUpdateTime)
            {
                time = time.AddDays(-1);
            }

            var targetDay = time.DayOfWeek;

            if (CabinetManager.Clock.IsHoliday(time))
            {
                // Holidays use the extra schedule slot at index 7, after Sunday 0 through Saturday
                // 6.
                targetDay = (DayOfWeek)TestModeUtility.EnumLength<DayOfWeek>();
            }

            return Data.Schedules[(int)targetDay];
        }

        public SaveData.Pattern GetPatternDataInTime(DateTime time)
        {
            return this.Data.Patterns[(int)GetPatternInTime(time)];
        }

        public void ConsumeServiceRemain()
        {
            if (IsTimeServicing)
            {
                // Counts down only while the cached discount state is on, and never drops below 0.
                Data.ServiceRemain = Mathf.Max(Data.ServiceRemain - 1, 0);
            }
        }

        public class SaveData : CabinetSaveDataBase
        {
            /// <summary>
            /// Excluded from XML serialization; InitAfterLoad and Update refill it.
            /// </summary>
            [XmlIgnore]
            public int ServiceRemain { get; set; }

            /// <summary>
            /// One entry per VirtualCoinDef.Patterns member, indexed by the enum value.
            /// </summary>
            public SaveData.Pattern[] Patterns { get; set; } = { new SaveData.Pattern(), new SaveData.Pattern(), new SaveData.Pattern() };

            /// <summary>
            /// Eight slots: one per DayOfWeek plus a holiday slot at index 7.
            /// </summary>
            public VirtualCoinDef.Patterns[] Schedules { get; set; } = new VirtualCoinDef.Patterns[TestModeUtility.EnumLength<DayOfWeek>() + 1];


            public override void Default()
            {
                Patterns[0].Default();
                Patterns[1].Default();
                Patterns[2].Default();

                Array.Clear(Schedules, VirtualCoinDef.ScheduleSetting.Default, Schedules.Length);

                ServiceRemain = VirtualCoinDef.ServiceLimitSetting.Default;
            }

            public class Pattern
            {
                public int BasicRate { get; set; }
                public VirtualCoinDef.BalanceOfCredit BalanceOfCredit { get; set; }
                public VirtualCoinDef.TimeService TimeService { get; set; }
                public int ServiceValue { get; set; }
                public int ServiceLimit { get; set; }
                public int ServiceTimeStart { get; set; }
                public int ServiceTimeEnd { get; set; }

                /// <summary>
                /// Copies the VirtualCoinDef defaults, for example a basic rate of 1000 and a
                /// service window of 420 to 660 minutes.
                /// </summary>
                public void Default()
                {
                    BasicRate = VirtualCoinDef.BasicRateSetting.Default;
                    BalanceOfCredit = (VirtualCoinDef.BalanceOfCredit)VirtualCoinDef.BalanceOfCreditSetting.Default;
                    TimeService = (VirtualCoinDef.TimeService)VirtualCoinDef.TimeServiceSetting.Default;
                    ServiceValue = VirtualCoinDef.ServiceValueSetting.Default;
                    ServiceLimit = VirtualCoinDef.ServiceLimitSetting.Default;
                    ServiceTimeStart = VirtualCoinDef.ServiceTimeStartSetting.Default;
                    ServiceTimeEnd = VirtualCoinDef.ServiceTimeEndSetting.Default;
                }
            }
        }
    }
}
