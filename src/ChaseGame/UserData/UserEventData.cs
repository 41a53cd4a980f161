/*
 * Keeps the player's progress for each event in m_userSlotDataList, a dictionary of EventDataBase
 * objects keyed by a slot ID string. SetDefaultData, run by the constructor, creates one empty
 * entry for each known slot. LoadData then swaps in loaded objects, but only under keys that
 * already exist, so the key set never grows past the defaults. Each slot's dirty flag decides
 * whether AddSaveRequestData includes that slot in a save request, and ClearDirty resets the flags
 * on all slots. The typed properties and GetSaveEventDataBase all read from this same dictionary.
 */
using static JALTEDOR.OblazaXrpcModuleTypes;
using System.Collections.Generic;

namespace ChaseGame.UserData
{
    /// <summary>
    /// m_userSlotDataList is not declared here, so it comes from the base class. It holds one
    /// EventDataBase per slot ID.
    /// </summary>
    public class UserEventData : BaseXrpcUseSlotData<EventDataBase>
    {
        /// <summary>
        /// LoadData only accepts records whose datatype is exactly "Event".
        /// </summary>
        public override string DataTypeName { get; } = "Event";
        protected override int LatestVersion { get; } = 230217;

        public UserEventData()
        {
            SetDefaultData();
        }

        /// <summary>
        /// AddSaveRequestData does not reset dirty itself, so a slot keeps being selected for
        /// saving until this runs.
        /// </summary>
        public void ClearDirty()
        {
            foreach(var item in m_userSlotDataList)
            {
                item.Value.dirty = false;
            }
        }

        public Event2301Data Event2301
        {
            get
            {
                if(m_userSlotDataList.ContainsKey("2301ekiden"))
                {
                    return m_userSlotDataList["2301ekiden"] as Event2301Data;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns null when the "2302bingo" key is missing, and also when its value is not an
        /// Event2302Data, because the as cast yields null instead of throwing. The other event
        /// properties follow the same pattern with their own key and type.
        /// </summary>
        public Event2302Data Event2302
        {
            get
            {
                if (m_userSlotDataList.ContainsKey("2302bingo"))
                {
                    return m_userSlotDataList["2302bingo"] as Event2302Data;
                }
                return null;
            }
        }

        public Event2303Data Event2303
        {
            get
            {
                if (m_userSlotDataList.ContainsKey("2303sakuramochi"))
                {
                    return m_userSlotDataList["2303sakuramochi"] as Event2303Data;
                }
                return null;
            }
        }

        public Event2304Data Event2304
        {
            get
            {
                if (m_userSlotDataList.ContainsKey("2304Tsubaki"))
                {
                    return m_userSlotDataList["2304Tsubaki"] as Event2304Data;
                }
                return null;
            }
        }

        public Event2305Data Event2305
        {
            get
            {
                if (m_userSlotDataList.ContainsKey("2305Treasure"))
                {
                    return m_userSlotDataList["2305Treasure"] as Event2305Data;
                }
                return null;
            }
        }

        public Event2306Data Event2306
        {
            get
            {
                if (m_userSlotDataList.ContainsKey("2306Wedding"))
                {
                    return m_userSlotDataList["2306Wedding"] as Event2306Data;
                }
                return null;
            }
        }

        public Event2307Data Event2307
        {
            get
            {
                if (m_userSlotDataList.ContainsKey("2307Kakigori"))
                {
                    return m_userSlotDataList["2307Kakigori"] as Event2307Data;
                }
                return null;
            }
        }

        /// <summary>
        /// Shares the 2307 prefix with Event2307 but uses its own key and type, so the two events
        /// are stored in separate slots.
        /// </summary>
        public Event2307QMAData Event2307QMA
        {
            get
            {
                if (m_userSlotDataList.ContainsKey("2307QMA"))
                {
                    return m_userSlotDataList["2307QMA"] as Event2307QMAData;
                }
                return null;
            }
        }


        public Event2308Data Event2308
        {
            get
            {
                if (m_userSlotDataList.ContainsKey("2308Matsuri"))
                {
                    return m_userSlotDataList["2308Matsuri"] as Event2308Data;
                }
                return null;
            }
        }


        public Event2309Data Event2309
        {
            get
            {
                if (m_userSlotDataList.ContainsKey("2309Idol"))
                {
                    return m_userSlotDataList["2309Idol"] as Event2309Data;
                }
                return null;
            }
        }

        /// <summary>
        /// TALBETOR2023イベント
        /// </summary>
        public Event2309TALBETOR2023Data Event2309TALBETOR
        {
            // The key "2309TALBETOR2023" differs from the property name, so other code must use
            // the key string when calling GetSaveEventDataBase.
            get
            {
                if (m_userSlotDataList.ContainsKey("2309TALBETOR2023"))
                {
                    return m_userSlotDataList["2309TALBETOR2023"] as Event2309TALBETOR2023Data;
                }
                return null;
            }
        }

        /// <summary>
        /// Ayaイベント
        /// </summary>
        public Event2310HalloweenData Event2310Halloween
        {
            get
            {
                if (m_userSlotDataList.ContainsKey("2310Halloween"))
                {
                    return m_userSlotDataList["2310Halloween"] as Event2310HalloweenData;
                }
                return null;
            }
        }

        /// <summary>
        /// 秋代イベント
        /// </summary>
        public Event2311YocchandoData Event2311YocchandoData
        {
            // The key is "2311Yocchando", without the Data suffix that the property name carries.
            get
            {
                if (m_userSlotDataList.ContainsKey("2311Yocchando"))
                {
                    return m_userSlotDataList["2311Yocchando"] as Event2311YocchandoData;
                }
                return null;
            }
        }

        public Event2312ChristmasData Event2312Christmas
        {
            get
            {
                if (m_userSlotDataList.ContainsKey("2312Christmas"))
                {
                    return m_userSlotDataList["2312Christmas"] as Event2312ChristmasData;
                }
                return null;
            }
        }

        public Event2312FirstAnniversaryData Event2312FirstAnniversary
        {
            get
            {
                if (m_userSlotDataList.ContainsKey("2312FirstAnniversary"))
                {
                    return m_userSlotDataList["2312FirstAnniversary"] as Event2312FirstAnniversaryData;
                }
                return null;
            }
        }

        /// <summary>
        /// スロットIDによって　変えたいでーたを取得する
        /// </summary>
        /// <param name="eventID"></param>
        /// <returns></returns>
        public EventDataBase GetSaveEventDataBase(string eventID)
        {
            // Returns the object stored in the slot. An unknown ID gives null rather than
            // throwing.
            if (m_userSlotDataList.ContainsKey(eventID))
            {
                return m_userSlotDataList[eventID];
            }
            return null;
        }

        public override void LoadData(UserJsonData data)
        {
            if (data.datatype == DataTypeName)
            {
                // Every returned item is placed by its runtime type, not by data.slotid, so the
                // record's slot ID only matters to the updater.
                var datalist = EventDataUpdater.Update(data.version, data.slotid, data.jsondata);
                foreach ( var datatype in datalist)
                {
                    // Each type check is separate rather than else-if, and each one only replaces
                    // an existing key. An item whose type has no check here, or whose key was
                    // never added, is dropped.
                    if(datatype is Event2302Data)
                    {
                        if(m_userSlotDataList.ContainsKey("2302bingo"))
                        {
                            // Replacing an existing key keeps the key set fixed, so the property
                            // getters and AddSaveRequestData see the same slots as after
                            // SetDefaultData.
                            m_userSlotDataList["2302bingo"] = datatype;
                        }
                    }

                    if (datatype is Event2303Data)
                    {
                        if (m_userSlotDataList.ContainsKey("2303sakuramochi"))
                        {
                            m_userSlotDataList["2303sakuramochi"] = datatype;
                        }
                    }

                    if (datatype is Event2304Data)
                    {
                        if (m_userSlotDataList.ContainsKey("2304Tsubaki"))
                        {
                            m_userSlotDataList["2304Tsubaki"] = datatype;
                        }
                    }

                    if (datatype is Event2305Data)
                    {
                        if (m_userSlotDataList.ContainsKey("2305Treasure"))
                        {
                            m_userSlotDataList["2305Treasure"] = datatype;
                        }
                    }

                    if (datatype is Event2306Data)
                    {
                        if (m_userSlotDataList.ContainsKey("2306Wedding"))
                        {
                            m_userSlotDataList["2306Wedding"] = datatype;
                        }
                    }

                    if (datatype is Event2307Data)
                    {
                        if (m_userSlotDataList.ContainsKey("2307Kakigori"))
                        {
                            m_userSlotDataList["2307Kakigori"] = datatype;
                        }
                    }

                    if (datatype is Event2307QMAData)
                    {
                        if (m_userSlotDataList.ContainsKey("2307QMA"))
                        {
                            m_userSlotDataList["2307QMA"] = datatype;
                        }
                    }

                    if (datatype is Event2308Data)
                    {
                        if (m_userSlotDataList.ContainsKey("2308Matsuri"))
                        {
                            m_userSlotDataList["2308Matsuri"] = datatype;
                        }
                    }

                    if (datatype is Event2309Data)
                    {
                        if (m_userSlotDataList.ContainsKey("2309Idol"))
                        {
                            m_userSlotDataList["2309Idol"] = datatype;
                        }
                    }

                    if (datatype is Event2309TALBETOR2023Data)
                    {
                        if (m_userSlotDataList.ContainsKey("2309TALBETOR2023"))
                        {
                            m_userSlotDataList["2309TALBETOR2023"] = datatype;
                        }
                    }

                    if (datatype is Event2310HalloweenData)
                    {
                        if (m_userSlotDataList.ContainsKey("2310Halloween"))
                        {
                            m_userSlotDataList["2310Halloween"] = datatype;
                        }
                    }

                    if (datatype is Event2311YocchandoData)
                    {
                        if (m_userSlotDataList.ContainsKey("2311Yocchando"))
                        {
                            m_userSlotDataList["2311Yocchando"] = datatype;
                        }
                    }

                    if (datatype is Event2312ChristmasData)
                    {
                        if (m_userSlotDataList.ContainsKey("2312Christmas"))
                        {
                            m_userSlotDataList["2312Christmas"] = datatype;
                        }
                    }

                    if (datatype is Event2312FirstAnniversaryData)
                    {
                        if (m_userSlotDataList.ContainsKey("2312FirstAnniversary"))
                        {
                            m_userSlotDataList["2312FirstAnniversary"] = datatype;
                        }
                    }
                }
            }
        }

        public override void AddSaveRequestData(UserJsonDataSaveRequest datalist)
        {
            foreach (var item in m_userSlotDataList)
            {
                // Only slots with dirty set are added, and each is passed its dictionary key as
                // the slot ID.
                if(item.Value.dirty)
                {
                    AddSaveRequestDataJson(datalist, item.Key, item.Value);
                }
            }
        }

        public override void SetDefaultData()
        {
            // A new dictionary replaces any existing one, so calling this after LoadData discards
            // loaded event progress.
            m_userSlotDataList = new Dictionary<string, EventDataBase>();

            // BINGO!
            m_userSlotDataList.Add("2302bingo", new Event2302Data());

            // 桜モチ
            m_userSlotDataList.Add("2303sakuramochi", new Event2303Data());

            // 椿イベント
            m_userSlotDataList.Add("2304Tsubaki", new Event2304Data());

            // 宝探しイベント
            m_userSlotDataList.Add("2305Treasure", new Event2305Data());

            // ウエディングイベント 2023年6月
            m_userSlotDataList.Add("2306Wedding", new Event2306Data());

            // 堂島かき氷会議　2023年7月
            m_userSlotDataList.Add("2307Kakigori", new Event2307Data());

            //神泉ホラー域のQMAイベント
            m_userSlotDataList.Add("2307QMA", new Event2307QMAData());

            // 栄生祭　2023年8月
            m_userSlotDataList.Add("2308Matsuri", new Event2308Data());

            // 木陰野アイドル 2023年9月
            m_userSlotDataList.Add("2309Idol", new Event2309Data());

            // 木陰野アイドル KACコラボ 2023年9月
            m_userSlotDataList.Add("2309TALBETOR2023", new Event2309TALBETOR2023Data());

            // Dictionary.Add throws on a duplicate key, so every slot ID in this method must be
            // distinct. A new event also needs an entry here, or LoadData drops its data.
            m_userSlotDataList.Add("2310Halloween", new Event2310HalloweenData());

            m_userSlotDataList.Add("2311Yocchando", new Event2311YocchandoData());

            m_userSlotDataList.Add("2312Christmas", new Event2312ChristmasData());

            // These fourteen keys are the only ones LoadData can fill and AddSaveRequestData can
            // send.
            m_userSlotDataList.Add("2312FirstAnniversary", new Event2312FirstAnniversaryData());
        }
    }
}
