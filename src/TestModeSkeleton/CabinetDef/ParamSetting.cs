/*
 * Describes the allowed range, default and step of each cabinet setting as shared static
 * ParamSetting objects, grouped by option area. Numeric settings give min, max and default
 * directly. Choice settings come from ParamSetting.Create, which maps an enum onto the index range
 * 0 to count minus 1, with the chosen member as the default. The static instances are mutable and
 * shared, so ChangeDefault on LanguageOptionsDef or ClockDef changes the Default seen by every
 * later reader, including VirtualCoinSettings.SaveData.Default, which reads VirtualCoinDef values.
 */
using System;

namespace TestModeSkeleton.CabinetDef
{
    /// <summary>
    /// One setting's Min and Max bounds, its Default and the Delta step it moves by; only Delta is
    /// fixed after construction.
    /// </summary>
    public class ParamSetting
    {
        public int Min { get; set; }
        public int Max { get; set; }
        public int Default { get; set; }
        public int Delta { get; private set; }

        public ParamSetting(int min, int max, int @default, int delta = 1)
        {
            this.Min = min;
            this.Max = max;
            this.Default = @default;
            this.Delta = delta;
        }

        /// <summary>
        /// Assumes the enum's members are numbered 0..n-1 with an int underlying type. Max is the
        /// member count minus one, and the default is unboxed through object, which throws
        /// InvalidCastException for any other underlying type. Example:
        /// Create(CoinOptionsDef.DressGacha5.Credit05) gives Min 0, Max 9, Default 4.
        /// </summary>
        public static ParamSetting Create<T>(T @default) where T : Enum
        {
            return new ParamSetting(0, TestModeUtility.EnumLength<T>() - 1, (int)(object)@default);
        }
    }

    public class AnalogStickDef
    {
        /// <summary>
        /// Raw values span 0..0xFFFF; the center default 0x8000 is the midpoint of that span.
        /// </summary>
        public static ParamSetting CenterSetting = new ParamSetting(0, 0xFFFF, 0x8000);
        public static ParamSetting MinSetting = new ParamSetting(0, 0xFFFF, 0);
        public static ParamSetting MaxSetting = new ParamSetting(0, 0xFFFF, 0xFFFF);
        public static ParamSetting IgnorePercentSetting = new ParamSetting(0, 100, 10);
    }

    public class MechanismDef
    {
        public enum State
        {
            Close,
            Open
        }

        public static ParamSetting CoinBlockerSetting = ParamSetting.Create(State.Close);
        public static ParamSetting GimmickSetting = ParamSetting.Create(State.Open);
    }

    public class SoundOptionsDef
    {
        public static ParamSetting SoundVolumeSetting = new ParamSetting(0, 30, 20, 1);
        public static ParamSetting HeadPhoneVolumeSetting = new ParamSetting(0, 13, 13, 1);
        /// <summary>
        /// Steps by 10 across 0..100, unlike the other two volumes, which step by 1.
        /// </summary>
        public static ParamSetting SoundVolumeInAttractModeSetting = new ParamSetting(0, 100, 100, 10);
    }

    public class GameOptionsDef
    {
        public enum ShopClose { Off, On }
        public enum PrivateMatch { Off, On }
        public enum Team { A, B }

        public static ParamSetting ShopCloseSetting = ParamSetting.Create(ShopClose.Off);
        /// <summary>
        /// 1435 is 24 * 60 - 5, the last multiple of the step 5 below 1440; the default 1380 is 23
        /// * 60.
        /// </summary>
        public static ParamSetting ShopCloseTimeSetting = new ParamSetting(0, 1435, 1380, 5);
        public static ParamSetting PrivateMatchSetting = ParamSetting.Create(PrivateMatch.Off);
        public static ParamSetting MatchCodeSetting = new ParamSetting(0, 9999, 0);
        public static ParamSetting TeamSetting = ParamSetting.Create(Team.A);
    }

    public class CoinOptionsDef
    {
        public enum FreePlay { Off, On }
        public enum CoinSlot { Coin01Credit1, Coin01Credit2, Coin01Credit3, Coin02Credit1, Coin02Credit3, Coin03Credit1, Coin04Credit1, Coin05Credit1, Coin06Credit1, Coin07Credit1, Coin08Credit1, Coin09Credit1, Coin10Credit1 }
        public enum Start { Credit01, Credit02, Credit03, Credit04, Credit05, Credit06, Credit07, Credit08, Credit09, Credit10 }
        public enum Continuation { Credit01, Credit02, Credit03, Credit04, Credit05, Credit06, Credit07, Credit08, Credit09, Credit10 }
        public enum DressGacha { Credit01, Credit02, Credit03, Credit04, Credit05, Credit06, Credit07, Credit08, Credit09, Credit10 }
        public enum DressGacha5 { Credit01, Credit02, Credit03, Credit04, Credit05, Credit06, Credit07, Credit08, Credit09, Credit10 }

        public static ParamSetting FreePlaySetting = ParamSetting.Create(FreePlay.Off);
        public static ParamSetting CoinSlotSetting = ParamSetting.Create(CoinSlot.Coin01Credit1);
        public static ParamSetting StartSetting = ParamSetting.Create(Start.Credit01);
        public static ParamSetting ContinuationSetting = ParamSetting.Create(Continuation.Credit01);
        public static ParamSetting DressGachaSetting = ParamSetting.Create(DressGacha.Credit01);
        /// <summary>
        /// Defaults to index 4 rather than 0, unlike the other credit settings in this class.
        /// </summary>
        public static ParamSetting DressGacha5Setting = ParamSetting.Create(DressGacha5.Credit05);
    }

    public class NetworkOptionsDef
    {
        public enum EAmusement { Off, On }

        public static ParamSetting EAmusementSetting = ParamSetting.Create(EAmusement.On);
    }

    public class LanguageOptionsDef
    {
        /// <summary>
        /// GameMode has a single member, so GameModeSetting's range is only 0..0.
        /// </summary>
        public enum GameMode { Japanese, }
        public enum TestMode { Japanese, English }

        public static ParamSetting GameModeSetting = ParamSetting.Create(GameMode.Japanese);
        public static ParamSetting TestModeSetting = ParamSetting.Create(TestMode.Japanese);

        /// <summary>
        /// Overwrites the shared static defaults without range checks; every later read of Default,
        /// such as a data reset, sees the new values.
        /// </summary>
        public static void ChangeDefault(GameMode gameMode, TestMode testMode)
        {
            GameModeSetting.Default = (int)gameMode;
            TestModeSetting.Default = (int)testMode;
        }
    }

    public class BookKeepingDef
    {
        public enum BookKeeping { Off, On }

        public static ParamSetting BookKeepingSetting = ParamSetting.Create(BookKeeping.Off);
    }

    public class ClockDef
    {
        /// <summary>
        /// Bounds and default are in seconds: plus or minus 12 hours is 43200, and the default of 9
        /// hours is 32400, with a step of one second.
        /// </summary>
        public static ParamSetting OffsetTimeSetting = new ParamSetting(-12 * (60 * 60), 12 * (60 * 60), 9 * (60 * 60), 1);

        public static void ChangeDefault(int offsetTime)
        {
            OffsetTimeSetting.Default = offsetTime;
        }
    }

    public class VirtualCoinDef
    {
        public enum BalanceOfCredit { Normal, Imbalance, MoreImbalance }
        public enum TimeService { Off, On }
        public enum Patterns { P1, P2, P3 }

        public static ParamSetting BasicRateSetting = new ParamSetting(400, 5000, 1000, 1);
        public static ParamSetting BalanceOfCreditSetting = ParamSetting.Create(BalanceOfCredit.Normal);
        public static ParamSetting TimeServiceSetting = ParamSetting.Create(TimeService.Off);
        public static ParamSetting ServiceValueSetting = new ParamSetting(10, 100, 10, 1);
        public static ParamSetting ServiceLimitSetting = new ParamSetting(1, 100, 10, 1);
        /// <summary>
        /// Minutes of the day in 15-minute steps; the top value 1425 is 23:45. Start defaults to
        /// 420 (07:00) and end to 660 (11:00).
        /// </summary>
        public static ParamSetting ServiceTimeStartSetting = new ParamSetting(0, (24 * 60) - 15, 7 * 60, 15);
        public static ParamSetting ServiceTimeEndSetting = new ParamSetting(0, (24 * 60) - 15, 11 * 60, 15);
        /// <summary>
        /// Max is the Patterns count 3 minus 2, so the range is 0..1, one fewer than the number of
        /// patterns.
        /// </summary>
        public static ParamSetting CopyFromPatternSetting = new ParamSetting(0, TestModeUtility.EnumLength<Patterns>() - 2, 0, 1);
        public static ParamSetting ScheduleSetting = ParamSetting.Create(Patterns.P1);
    }
}
