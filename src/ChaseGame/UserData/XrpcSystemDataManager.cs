using System.Collections;
using System.Collections.Generic;
using JALTEDOR;

namespace ChaseGame.UserData
{
    /// <summary>
    /// Holds the gacha schedule fetched from the server for the current session.
    /// </summary>
    public class XrpcSystemDataManager
    {
        static XrpcSystemDataManager m_instance;
        public static XrpcSystemDataManager Instance => m_instance ?? (m_instance = new XrpcSystemDataManager());

        List<GachaScheduleData> m_gachaScheduleDataList = new List<GachaScheduleData>();
        public IEnumerable<GachaScheduleData> GachaScheduleDataList => m_gachaScheduleDataList;

        /// <summary>True when the last schedule request succeeded.</summary>
        public bool IsGachaScheduleDataSuccess { get; private set; }

        /// <summary>Fetches the schedule, leaving out the gacha ids in avoidList.</summary>
        public IEnumerator CoGetGachaInfoRequest(List<string> avoidList)
        {
            var net = new NetSystemData();
            yield return net.CoGetGachaSchedule(avoidList, list => m_gachaScheduleDataList = list);
            IsGachaScheduleDataSuccess = !net.isError;
        }
    }
}
