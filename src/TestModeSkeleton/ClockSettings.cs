/*
 * Keeps the clock offset and the flags that say whether the time has been initialized, and builds
 * the cabinet's current time from the AVS clock plus that offset in seconds. The offset default
 * depends on the destination and is set before loading. Saving also passes the clock state to AVS
 * bookkeeping.
 */
using System;
using CYNEBEX;
using static CYNEBEX.AvsTypes;

namespace TestModeSkeleton
{
    // 時計/時刻に関する設定
    public class ClockSettings : CabinetSettingsBase<ClockSettings.SaveData>
    {
        public class SaveData : CabinetSaveDataBase
        {
            // サーバーから取得した現在時刻で初期化しているならtrue
            public bool Initialized { get; set; }

            // サーバーからエポックタイムを取得した場合trueにする
            public bool InitializedServer { get; set; }

            // Initializedフラグが立っていない場合にサーバーからエポックタイムを取得する
            public bool NeedInitialize
            {
                get
                {
                    // When the Cynebex instance is inactive this always returns false, whatever
                    // the flags hold.
                    if (!CynebexInstance.isActive)
                        return false;
                    return !Initialized || !InitializedServer;
                }
            }

            // 補正時間
            public int OffsetTime { get; set; }

            public override void Default()
            {
                Initialized = false;
                InitializedServer = false;
                OffsetTime = CabinetDef.ClockDef.OffsetTimeSetting.Default;
            }
        }

        public override string Label { get { return "clock"; } }

        public override void InitBeforeLoad()
        {
            // The default offset is changed before Data is reset, so the new default reaches Data.
            // Running before Load lets a saved offset override it.
            CabinetDef.ClockDef.ChangeDefault(CabinetUtility.IsJapanDestCode() ? 32400 : 0);
            Data.Default();
        }

        /// <summary>
        /// Left empty, so a normal factory reset keeps the clock data; SuperFactory still resets
        /// it.
        /// </summary>
        public override void Factory() { }

        public override bool Save(DateTime time = new DateTime(), CoinSettings.SaveData coin = null)
        {
            // Gives bookkeeping the same clock state that InitAfterLoad passes at startup, so
            // changes are seen before the next boot.
            AvsBookkeeping.BookkeepingClockIsSet(Data.Initialized ? 1 : 0);
            AvsBookkeeping.BookkeepingClockSetDiff((uint)Data.OffsetTime);

            return base.Save(time, coin);
        }

        // OffsetTime加算無しの時刻を取得
        public DateTime GetRawTime()
        {
            var epoch = Avs.TimeGet(AVS_CLOCK.STBCLOCK);
            return Utility.Epoch2DateTime((long)epoch);
        }

        // 現在の時刻を取得
        public DateTime GetTime()
        {
            // E.g. an offset of 32400 turns a raw 00:00 into 09:00 on the same day.
            return GetRawTime().AddSeconds(Data.OffsetTime);
        }

        // ある時刻が祝日か
        public bool IsHoliday(DateTime time)
        {
            var epochTime = ToEpochTime(time);
            return AvsEa3.Ea3TimeIsHoliday(epochTime) != 0;
        }

        public ulong ToEpochTime(DateTime from)
        {
            // Uses the offset implied by the DateTime's Kind, then returns whole Unix seconds.
            var dateTimeOffset = new DateTimeOffset(from);
            dateTimeOffset.AddSeconds(Data.OffsetTime);
            return (ulong)dateTimeOffset.ToUnixTimeSeconds();
        }
    }
}
