/*
 * Tracks the player's matching rank for a season, keeping both the current rank and the best rank
 * reached, and builds a season record for the server. SetSeasonRank is the only method that marks
 * data as ready to send. AddSaveRequestDataJoin then adds one "_leaguedata" entry keyed by season
 * ID and clears the mark. LoadData replaces the stored LeagueData with what LeagueDataUpdater
 * returns for records named "leaguedata".
 */
using System;
using UnityEngine;
using static JALTEDOR.OblazaXrpcModuleTypes;

namespace ChaseGame.UserData
{
    public class UserLeagueData : BaseXrpcUseSingleData<LeagueData>
    {
        public override string DataTypeName { get { return "leaguedata"; } }
        protected override int LatestVersion { get { return 230317; } }

        /// <summary>
        /// Shape of the JSON in the season record. JsonUtility writes its four instance fields, not
        /// the const Version.
        /// </summary>
        [Serializable]
        private class SeasonJoinData
        {
            public const int Version = 230320;
            public int maxMatchingRank;         // 最高ランク
            public int maxMatchingRankExp;      // 最高ランク昇格 戦績
            public int currentMatchingRank;     // 現在ランク
            public int currentMatchingRankExp;  // 現在ランク昇格戦績
        }

        // メモリ上にデータが存在するとき送信すぺきデータが存在している
        private bool m_bDataSet = false;

        public UserLeagueData()
        {
            SetDefaultData();
        }

        public override void LoadData(UserJsonData data)
        {
            if (data.datatype != DataTypeName)
            {
                return;
            }
            m_userData = LeagueDataUpdater.Update(data.version, data.jsondata);
        }

        /// <summary>
        /// 保存されているシーズンIDを取得
        /// </summary>
        public int SeasonId { get { return m_userData.season_id; } }
        /// <summary>
        /// 保存されている最高ランクを取得
        /// </summary>
        public GameConstants.MatchingRank MaxRank { get { return (GameConstants.MatchingRank)m_userData.maxMatchingRank; } }

        public override void SetDefaultData()
        {
            m_userData = new LeagueData();
            // A season ID of 0 means no season has been set yet, and AddSaveRequestDataJoin
            // refuses to send while it is 0.
            m_userData.season_id = 0;
        }

        public void SetSeasonRank(int seasonId, GameConstants.MatchingRank rank, int rankExp)
        {
            // A different season ID restarts the best rank from the incoming values before the
            // comparison below runs, so even a lower rank becomes the best rank of a new season.
            if (m_userData.season_id != seasonId)
            {
                // シーズンデータが違う場合データクリア
                UnityEngine.Debug.Log($"シーズンIDが異なるのでクリアします {m_userData.season_id} {seasonId}");
                m_userData.season_id = seasonId;
                m_userData.maxMatchingRank = (int)rank;
                m_userData.maxMatchingRankExp = rankExp;
            }

            // Ranks are compared by their numeric enum values. A higher rank replaces the best,
            // and the same rank replaces it only with a higher exp. For example, with a best of
            // rank 4 exp 40, a call with rank 4 exp 60 gives 4/60, while rank 3 exp 90 leaves
            // 4/40.
            if (m_userData.maxMatchingRank < (int)rank) {
                m_userData.maxMatchingRank = (int)rank;
                m_userData.maxMatchingRankExp = rankExp;
            }
            else if (m_userData.maxMatchingRank == (int)rank) {
                if (m_userData.maxMatchingRankExp < rankExp) {
                    m_userData.maxMatchingRankExp = rankExp;
                }
            }
            // The current rank always follows the latest call, even when it is below the best.
            m_userData.currentMatchingRank    = (int)rank;
            m_userData.currentMatchingRankExp = rankExp;
            m_bDataSet = true;
        }

        /// <summary>
        /// リーグポイントを計算
        /// </summary>
        /// <param name="rank"></param>
        /// <param name="rankExp"></param>
        /// <returns></returns>
        public static int CalcLeaguePoint(GameConstants.MatchingRank rank, int rankExp)
        {
            // Rank values above S2 are scored as S2.
            if((int)rank > (int)GameConstants.MatchingRank.S2)
            {
                rank = GameConstants.MatchingRank.S2;
            }
            // Each rank step is worth 100 points, so rank value 7 with exp 35 gives 735.
            return (int)rank * 100 + rankExp;
        }

        /// <summary>
        /// ジョイン用データを作成
        /// </summary>
        /// <param name="datalist"></param>
        public void AddSaveRequestDataJoin(UserJsonDataSaveRequest datalist)
        {
            // Nothing is sent unless SetSeasonRank has run since the last send and a season is
            // set.
            if (!m_bDataSet || m_userData.season_id == 0)
            {
                return;
            }

            var json = new SeasonJoinData();
            json.maxMatchingRank = m_userData.maxMatchingRank;
            json.maxMatchingRankExp = m_userData.maxMatchingRankExp;
            json.currentMatchingRank = m_userData.currentMatchingRank;
            json.currentMatchingRankExp = m_userData.currentMatchingRankExp;

            // data_ev carries the league point of the current rank, not the best one.
            int eventval = CalcLeaguePoint((GameConstants.MatchingRank)json.currentMatchingRank, json.currentMatchingRankExp);
            string jsondata = JsonUtility.ToJson(json);

            UserJsonDataSave jsonData = new UserJsonDataSave()
            {
                datatype = "_leaguedata",
                slotid = m_userData.season_id.ToString(),
                version = SeasonJoinData.Version,
                jsondata = jsondata,
                data_ev = eventval
            };
            datalist.savedata.Add(jsonData);
            // Clearing the flag keeps the same season state from being added again until
            // SetSeasonRank runs.
            m_bDataSet = false;
        }
    }
}
