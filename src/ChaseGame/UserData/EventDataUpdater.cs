/*
 * Turns the stored JSON of one event slot into the matching event data object, choosing the
 * concrete class from the slot ID string. Update accepts stored versions up to 230217 and throws
 * UserDataNotSupportException for anything newer. Inside that range each known slot ID is compared
 * in turn. A match deserializes the JSON with Unity's JsonUtility into that slot's class, and the
 * result is collected as EventDataBase so callers handle every event through the shared base type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.UserData
{
    public static class EventDataUpdater
    {
        /// <summary>
        /// イベントデータのアップデータ
        /// </summary>
        /// <param name="version">現在のデータのバージョン</param>
        /// <param name="json">イベントデータの json</param>
        public static EventDataBase[] Update(int version, string slotid, string json)
        {
            // Collects results as the base type; the slot IDs below are all different, so at most
            // one entry is ever added.
            var retUpdateData = new List<EventDataBase>();

            // Every version at or below 230217 takes the same path, so the version only decides
            // between loading and throwing; e.g. 230100 loads and 230218 throws.
            if (230217 >= version)
            {
                // C# string equality is exact and case-sensitive, so a slot ID differing only in
                // letter case matches nothing.
                if(slotid == "2301ekiden")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2301Data>(json));
                }

                if (slotid == "2302bingo")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2302Data>(json));
                }

                if (slotid == "2303sakuramochi")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2303Data>(json));
                }

                if (slotid == "2304Tsubaki")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2304Data>(json));
                }

                if (slotid == "2305Treasure")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2305Data>(json));
                }
                if (slotid == "2306Wedding")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2306Data>(json));
                }
                if (slotid == "2307Kakigori")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2307Data>(json));
                }
                if (slotid == "2307QMA")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2307QMAData>(json));
                }
                if(slotid == "2308Matsuri")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2308Data>(json));

                }
                if (slotid == "2309Idol")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2309Data>(json));

                }

                if (slotid == "2309TALBETOR2023")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2309TALBETOR2023Data>(json));
                }

                if (slotid == "2310Halloween")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2310HalloweenData>(json));
                }
                if (slotid == "2311Yocchando")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2311YocchandoData>(json));
                }
                if (slotid == "2312Christmas")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2312ChristmasData>(json));
                }
                if (slotid == "2312FirstAnniversary")
                {
                    retUpdateData.Add(JsonUtility.FromJson<Event2312FirstAnniversaryData>(json));
                }
            }
            else
            {
                throw new UserDataNotSupportException(string.Format("EventDataUpdater not support version {0}", version));
            }

            // An unknown slot ID leaves the list empty, so the caller gets a zero-length array
            // rather than null.
            return retUpdateData.ToArray();
        }
    }
}
