/*
 * Keeps the cabinet's bookkeeping in the AVS bookkeeping store, not in the serialized settings
 * file. The recording switch, the active-time and play-time counters and the play counts are all
 * read and written through AvsBookkeeping calls, while SaveData itself only holds a
 * monotonic-clock mark. StartGamePlayTime and EndGamePlayTime are meant to be called in pairs;
 * each one first adds the active time elapsed since the last mark. Save flushes the AVS store
 * before writing the file.
 */
using System;
using CYNEBEX;
using static CYNEBEX.AvsTypes;
using TestModeSkeleton.CabinetDef;

namespace TestModeSkeleton
{
    // 帳簿に関する設定
    public class BookKeepingSettings : CabinetSettingsBase<BookKeepingSettings.SaveData>
    {
        /// <summary>
        /// Each member is cast to uint and used directly as an AVS bookkeeping variable id, so the
        /// numeric values must not change.
        /// </summary>
        public enum Variable
        {
            GameStarting = 0,
            Continuation = 1,
            TotalActiveTime = 2,
            SumBits
        }

        public class SaveData : CabinetSaveDataBase
        {
            /// <summary>
            /// Holds the monotonic-clock reading of the last mark, not a total; the running total
            /// lives in AVS variable TotalActiveTime.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            private ulong totalActiveTime = 0;

            /// <summary>
            /// XmlIgnore keeps this out of the saved file, so loading never calls the setter; the
            /// on/off state is read from and written to AVS each time.
            /// </summary>
            [System.Xml.Serialization.XmlIgnore]
            public BookKeepingDef.BookKeeping BookKeeping
            {
                get
                {
                    if (AvsBookkeeping.BookkeepingIsRecordEnable() != 0)
                    {
                        return BookKeepingDef.BookKeeping.On;
                    }
                    else
                    {
                        return BookKeepingDef.BookKeeping.Off;
                    }
                }
                set
                {
                    AvsBookkeeping.BookkeepingSetRecordEnable(value == BookKeepingDef.BookKeeping.On ? 1 : 0);

                    // 稼働時間を正しい値にするために起動時間を取っておく
                    StartTotalActiveTime();
                }
            }

            /// <summary>
            /// Called from the base constructor, so every new SaveData starts with a fresh mark.
            /// </summary>
            public override void Default()
            {
                StartTotalActiveTime();
            }

            // 起動時間を記録する
            public void StartTotalActiveTime()
            {
                if (CynebexInstance.isEa3Boot)
                {
                    totalActiveTime = Avs.TimeGet(AVS_CLOCK.CLOCK_MONOTONIC);
                }
            }

            // 起動中の経過時間を稼働時間に加算する
            public void SetTotalActiveTime()
            {
                // Adds the time since the last mark, then moves the mark to now, so repeated calls
                // never count the same span twice; e.g. mark 1000 and clock 61000 add 60000 and
                // set the mark to 61000. Nothing is added while recording is off.
                if (CynebexInstance.isEa3Boot && this.BookKeeping == BookKeepingDef.BookKeeping.On)
                {
                    uint addActiveTime = (uint)(Avs.TimeGet(AVS_CLOCK.CLOCK_MONOTONIC) - totalActiveTime);

                    void AddTotalActiveTime(uint add)
                    {
                        var id = (uint)Variable.TotalActiveTime;
                        var newActiveTime = AvsBookkeeping.BookkeepingGetVariable(id) + add;
                        AvsBookkeeping.BookkeepingSetVariable(id, newActiveTime);
                    }
                    AddTotalActiveTime(addActiveTime);

                    StartTotalActiveTime();
                }
            }
        }

        public override string Label { get { return "book"; } }

        public override void InitAfterLoad(DateTime time, ClockSettings.SaveData clock)
        {
            // Hands the loaded clock state to AVS bookkeeping, which is why this must run after
            // every settings class has loaded.
            AvsBookkeeping.BookkeepingClockIsSet(clock.Initialized ? 1 : 0);
            AvsBookkeeping.BookkeepingClockSetDiff((uint)clock.OffsetTime);
        }

        public override void FirstTimeStartup()
        {
            AvsBookkeeping.BookkeepingStatusSetFactory();
            AvsBookkeeping.BookkeepingDataSetFactory();
        }

        /// <summary>
        /// Left empty, so a normal factory reset keeps all counters; only SuperFactory clears the
        /// AVS data.
        /// </summary>
        public override void Factory()
        {
        }

        public override void SuperFactory()
        {
            AvsBookkeeping.BookkeepingStatusSetFactory();
            AvsBookkeeping.BookkeepingDataSetFactory();
        }

        public override bool Save(DateTime time = new DateTime(), CoinSettings.SaveData coin = null)
        {
            // Flushes the AVS store first so its data is written out along with this settings
            // file.
            AvsBookkeeping.BookkeepingFlush();
            return base.Save();
        }

        /// <summary>
        /// Null means no play-time measurement is running.
        /// </summary>
        ulong? gameStartTime;
        
        public void StartGamePlayTime()
        {
            // 最初に稼働時間を記録しておく
            Data.SetTotalActiveTime();

            // A second start without an end only logs; the earlier start time is dropped and
            // measuring begins again.
            if (gameStartTime != null)
            { 
                Logger.Log("EndGamePlayTime()がコールされなかったので、プレー時間の計測をやり直します。");
            }
            gameStartTime = Avs.TimeGet(AVS_CLOCK.CLOCK_MONOTONIC);
        }

        public void EndGamePlayTime()
        {
            Data.SetTotalActiveTime();

            if (gameStartTime != null)
            { 
                // プレー時間は抜けた瞬間を終了時間とみなす
                AvsBookkeeping.BookkeepingSetPlayTime((uint)(Avs.TimeGet(AVS_CLOCK.CLOCK_MONOTONIC) - (ulong)gameStartTime));
                // Clearing the start lets the next StartGamePlayTime run without the warning.
                gameStartTime = null;
            }
            else
            {
                Logger.LogError("StartGamePlayTime()をコールする必要があります。");
            }
        }

        public void AddPlayCount(Variable variable)
        {
            // Read-then-write increment; two calls add 2 to the AVS variable for the given id.
            var now = GetPlayCount(variable);
            AvsBookkeeping.BookkeepingSetVariable((uint)variable, now + 1);
        }

        public uint GetPlayCount(Variable variable)
        {
            return AvsBookkeeping.BookkeepingGetVariable((uint)variable);
        }
    }
}
