/*
 * Logs service-button presses as per-day counts and as a list of recent press timestamps, both
 * kept newest first. Every change goes to the working copy m_data and sets a dirty flag. Update
 * saves when the flag is set: Save copies m_data into Data first, and Load copies loaded Data
 * back. The daily list is rolled forward on each press and each read, so its front entry belongs
 * to the current date. Factory keeps the log, while SuperFactory replaces both lists with empty
 * ones.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CYNEBEX;
using System;

namespace TestModeSkeleton
{
	public class ServiceButtonLogSettings : CabinetSettingsBase<ServiceButtonLogSettings.SaveData>
    {
        #region --- 保存データ定義 ---
        public override string Label { get { return "servicebuttonlog"; } }
        #endregion //--- 保存データ定義 ---


        #region --- 機種依存の投下系 ---
        private SaveData m_data = new SaveData();
        /// <summary>
        /// Caps on the days kept in dailyLog and the timestamps kept in oneDataHistory; both are
        /// marked NonSerialized.
        /// </summary>
        [NonSerialized]
        public int DAILY_MAX = 8;
        [NonSerialized]
        public int HISTORY_MAX = 20;

        public override void Factory()
        {
            // スーパーファクトリーのみ行います。 収集したデータは工場出荷時にも保持するようにします。
        }

        public override void SuperFactory()
        {
            m_data.dailyLog = new List<DailyData>();
            m_data.oneDataHistory = new List<OneData>();
        }

        public void AddServiceCount(int count)
        {
            // Adds one press per iteration; a zero or negative count adds nothing.
            for(; count > 0; count--)
            {
                AddServiceCount();
            }
        }

        public void AddServiceCount()
        {
            var now_time = GetTime();
            var date = now_time.Date;
            // GetLastDateData finds or creates today's entry and rolls the list over to the
            // current date along the way.
            GetLastDateData(date)._count++;

            var one_data = new OneData();
            one_data.timestamp = now_time;
            // The newest timestamp goes first, and past HISTORY_MAX the oldest are cut from the
            // end. Example: with 20 held, the 21st press removes one entry from the tail.
            m_data.oneDataHistory.Insert(0, one_data);
            var delete_count = m_data.oneDataHistory.Count - HISTORY_MAX;
            if(delete_count > 0)
            {
                m_data.oneDataHistory.RemoveRange(m_data.oneDataHistory.Count - delete_count, delete_count);
            }

            m_isDirty = true;
        }
        
        private DailyData GetLastDateData(DateTime now_time)
        {
            // An empty log gets a single entry for the current date.
            if(!m_data.dailyLog.Any())
            {
                m_data.dailyLog.Add(new DailyData(0));
            }
            else
            {
                var last_data = m_data.dailyLog.First();
                var last_date = last_data.save_date.Date;

                // Whole days between the given date and the newest entry, capped at DAILY_MAX;
                // zero or a negative value adds nothing.
                var diff = (now_time - last_date).Days;
                if(diff > DAILY_MAX) { diff = DAILY_MAX; }

                // Inserts diff entries at the front, and the last one inserted has offset 0, so
                // the front entry is the current date. Example: a newest entry 3 days old inserts
                // offsets 2, 1, 0 in that order.
                for(var fill = 0; fill < diff; fill++)
                {
                    var offset = diff - fill - 1;
                    m_data.dailyLog.Insert(0, new DailyData(offset));
                }
            }

            // Drops the oldest days so that at most DAILY_MAX remain.
            while(m_data.dailyLog.Count > DAILY_MAX)
            {
                m_data.dailyLog.RemoveAt(m_data.dailyLog.Count - 1);
            }

            var last_entry = m_data.dailyLog.First();

            // New entries start at -1, and only the front one is raised to 0 here, so entries
            // filled in for skipped days keep -1.
            if(last_entry._count < 0)
            {
                last_entry._count = 0;
            }

            return last_entry;
        }

        public List<int> GetDailyData()
        {
            var result = new List<int>();
            var now_time = GetTime();
            // Called for its side effect of rolling the log forward, so the returned counts start
            // at today.
            var now_data = GetLastDateData(now_time.Date);
            for(var index = 0; index < m_data.dailyLog.Count; index++)
            {
                result.Add(m_data.dailyLog[index]._count);
            }

            return result;
        }

        public List<DateTime> GetOneDataHistory()
        {
            var result = new List<DateTime>();

            for (var index = 0; index < m_data.oneDataHistory.Count; index++){
                result.Add(m_data.oneDataHistory[index].timestamp);
            }

            return result;
        }
        

        private static DateTime GetTime()
        {
            // The clock value is converted from epoch time to a DateTime and then shifted by nine
            // hours; every date in this log comes from here.
            return Utility.Epoch2DateTime((long)Avs.TimeGet(AvsTypes.AVS_CLOCK.AVS_CLOCK_DISPLAY)) + new TimeSpan(9, 0, 0);
        }

        public string GetFileName()
        {
            return "servicebuttonlog";
        }

        public void Clear()
        {
            m_data.oneDataHistory.Clear();
            m_data.dailyLog.Clear();
            // Marked dirty so the next Update saves the empty log.
            m_isDirty = true;
            Debug.LogWarning("SERVICE BUTTON LOG CLEAR");
        }

        private bool m_isDirty;
        protected bool IsDirty()
        {
            return m_isDirty;
        }

        protected void PostSave()
        {
            m_isDirty = false;
        }

        // A counted press or a clear is saved on the next update.
        public override void Update(DateTime time)
        {
            // The flag is cleared only when the save succeeds, so a failed save is retried on the
            // next Update.
            if (IsDirty() && Save(time)) PostSave();
        }

        public override bool Save(DateTime time = default(DateTime), CoinSettings.SaveData coin = null)
        {
            // m_data is the working copy, so it must be placed in Data before the base class saves
            // it.
            Data = m_data;
            return base.Save(time, coin);
        }

        public override bool Load(out CabinetSerializer.Result result)
        {
            var res = base.Load(out result);
            if (res)
            {
                // After a successful load the working copy becomes the loaded data; on failure
                // m_data keeps its current content.
                m_data = Data;
            }
            return res;
        }

        #endregion //--- 機種依存の投下系 ---

        #region --- セーブデータ定義 ---
        public class SaveData : CabinetSaveDataBase
        {
            public List<DailyData> dailyLog = new List<DailyData>();
            public List<OneData> oneDataHistory = new List<OneData>();

            public override void Default()
            {
            }
        }

        [Serializable]
        public class DailyData : ISerializationCallbackReceiver
        {
            /// <summary>
            /// save_date passes through serialization as a string in _saveDate, written with
            /// ToString and read back with DateTime.Parse.
            /// </summary>
            [NonSerialized]
            public DateTime save_date;
            [SerializeField]
            private string _saveDate = "";
            [SerializeField]
            public int _count = -1;

            public DailyData(int offset)
            {
                save_date = GetTime().Date.AddDays(offset);
            }

            public DailyData()
            {
                // Unlike the offset constructor, this one keeps the time of day.
                save_date = GetTime();
            }

            public void OnBeforeSerialize()
            {
                _saveDate = save_date.ToString();
            }

            public void OnAfterDeserialize()
            {
                save_date = DateTime.Parse(_saveDate);
            }
        }

        [Serializable]
        public class OneData : ISerializationCallbackReceiver
        {
            [NonSerialized]
            public DateTime timestamp;

            public void OnBeforeSerialize()
            {
                // The same string round-trip as in DailyData.
                _timestamp = timestamp.ToString();
            }

            public void OnAfterDeserialize()
            {
                timestamp = DateTime.Parse(_timestamp);
            }

            [SerializeField]
            private string _timestamp = "";
        }

        #endregion //--- セーブデータ定義 ---
    }
}
