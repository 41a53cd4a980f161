using System;
using UnityEngine;
using UnityEngine.Networking;

namespace ChaseGame.UserData {
    /// <summary>
    /// JsonUtility reads and writes only public or serialized fields of a Serializable class, so
    /// these fields must keep that form.
    /// </summary>
    [Serializable]
    public class TALBETORData
    {
        /// <summary>
        /// Highest stored version TALBETORDataUpdater accepts; raise both together when the layout
        /// changes.
        /// </summary>
        public const int Version = 230822;

        public string talbetorId;  //KACID
        public string teamId; //チームID
        public bool isLeader; //リーダー
        public long entryDate; //エントリーを行った年月日
        public int charaId;
        public int maxTalbetorScore;
        public long updateScoreDate;
    }

    public class TALBETORDataUpdater
    {
        /// <summary>
        /// KACデータのアップデータ
        /// </summary>
        /// <param name="version">現在のデータのバージョン</param>
        /// <param name="json">KACデータの json</param>
        public static TALBETORData Update(int version, string json)
        {
            TALBETORData retUpdateData = null;

            // Versions up to 230822 share the current layout, so the JSON maps straight onto
            // TALBETORData. Anything newer throws instead of loading.
            if (version <= 230822)
            {
                retUpdateData = JsonUtility.FromJson<TALBETORData>(json);
            }
            else
            {
                throw new UserDataNotSupportException(string.Format("LeagueDataUpdater not support version {0}", version));
            }
            return retUpdateData;
        }
    }
}
