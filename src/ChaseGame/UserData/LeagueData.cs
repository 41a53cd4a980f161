using System;
using UnityEngine;
using UnityEngine.UI;

///　リーグ情報
namespace ChaseGame.UserData
{
    [Serializable]
    public class LeagueData
    {
        /// <summary>
        /// Highest stored version LeagueDataUpdater accepts; data above it throws.
        /// </summary>
        public const int Version = 230317;

        public int season_id;

        /// <summary>
        /// これまで到達した最高のパーティランク
        /// </summary>
        public int maxMatchingRank;

        /// <summary>
        /// これまで到達した最大のパーティランク経験値
        /// </summary>
        public int maxMatchingRankExp;

        /// <summary>
        /// 現在のパーティランク
        /// autoPartyと同じランクになる
        /// </summary>
        public int currentMatchingRank;

        /// <summary>
        /// 現在のパーティランク経験値
        /// ただし、gachaPartyの時の値が入る
        /// autoPartyの時はランクゲージが満タンの状態になる
        /// </summary>
        public int currentMatchingRankExp;

    }

    public class LeagueDataUpdater
    {

        /// <summary>
        /// Leagueデータのアップデータ
        /// </summary>
        /// <param name="version">現在のデータのバージョン</param>
        /// <param name="json">Leagueデータの json</param>
        public static LeagueData Update(int version, string json)
        {
            LeagueData retUpdateData = null;

            //リーグデータだけは現状データ更新なしなので Version 無関係に from json
            if (version <= 230317)
            {
                // No field has changed up to 230317, so the JSON maps directly. Fields absent from
                // the JSON keep their default values.
                retUpdateData = JsonUtility.FromJson<LeagueData>(json);
            }
            else
            {
                // Data newer than the known layout is refused rather than read partially.
                throw new UserDataNotSupportException(string.Format("LeagueDataUpdater not support version {0}", version));
            }
            return retUpdateData;
        }
    }
}
