/*
 * Keeps one player's per-character contribution scores for the current ranking and turns them into
 * a ranking entry for saving. LoadData replaces the stored RankingData through RankingDataUpdater,
 * and AddRankingPoint adds score for a character, starting over whenever the ranking id changes.
 * AddRankingPoint also sets the m_bDataSet flag, which AddSaveRequestDataJoin needs before it
 * builds a JSON RankingJoinData entry; the flag is cleared after the entry is added. Points must
 * therefore be added before the save call, and each batch of points yields one entry.
 */
using UnityEngine;
using System;

namespace ChaseGame.UserData
{
    /// <summary>
    /// ユーザーのランキング情報クラス
    /// </summary>
    public class UserRankingData : BaseXrpcUseSingleData<RankingData>
    {
        public override string DataTypeName { get { return "rankingdata"; } }
        protected override int LatestVersion { get { return 231130; } }

        public UserRankingData()
        {
            SetDefaultData();
        }

        public override void LoadData(JALTEDOR.OblazaXrpcModuleTypes.UserJsonData data)
        {
            // Records of another datatype leave the current ranking data untouched.
            if (data.datatype != DataTypeName)
            {
                return;
            }
            // The stored version and JSON go to RankingDataUpdater.Update, and its result replaces
            // the whole RankingData.
            m_userData = RankingDataUpdater.Update(data.version, data.jsondata);
        }

        public override void SetDefaultData()
        {
            // The empty ranking_id set here makes MaxContributionScoreCharacter return 0 and stops
            // AddSaveRequestDataJoin from adding anything until AddRankingPoint sets an id.
            m_userData = new RankingData();
            m_userData.ranking_id = "";
            m_userData.charaContributionScoreList = new global::System.Collections.Generic.List<CharaContributionScore>();
        }

        //送信キャラクターDataの追加
        [Serializable]
        private class RankingJoinData
        {
            /// <summary>
            /// Written to save.version for the join entry, independent of LatestVersion.
            /// </summary>
            public const int Version = 220920;

            public string name;
            public int shogo_id;
            /// <summary>
            /// AddSaveRequestDataJoin assigns the live list here, so the serialized list is the
            /// same list object AddRankingPoint fills.
            /// </summary>
            public global::System.Collections.Generic.List<CharaContributionScore> chara_score_list;
            /// <summary>
            /// Holds the top contributor when RankingMode() is 0 and the last selected character
            /// otherwise.
            /// </summary>
            public int max_score_chara_id;
            public long total_score;
            public bool hideName;
        }

        // 必要なスコアの取得、データの追加
        public string RankingId
        {
            get { return m_userData.ranking_id; }
        }

        public int NowRank
        {
            get;set;
        }

        public void AddRankingPoint(string rankingId, int charaId , int score, int rankingMode)
        {
            // A new ranking id drops the previous ranking's scores: with id "A" holding chara 3 at
            // 500, AddRankingPoint("B", 3, 100, m) leaves only chara 3 at 100.
            if (m_userData.ranking_id != rankingId)
            {
                Debug.Log("ランキングIDが異なるのでクリアします " + m_userData.ranking_id + " " + rankingId);
                m_userData.ranking_id = rankingId;
                m_userData.charaContributionScoreList.Clear();
            }
            // FindIndex yields -1 when the character has no entry yet, which selects the append
            // branch below.
            var charaScore = m_userData.charaContributionScoreList.FindIndex((_item) => _item.caraId == charaId);
            CharaContributionScore cs;
            if (charaScore >= 0)
            {
                cs = m_userData.charaContributionScoreList[charaScore];
            }
            else
            {
                cs = new CharaContributionScore();
                cs.caraId = charaId;
                m_userData.charaContributionScoreList.Add(cs);
            }
            // Each call overwrites the last selected character and the ranking mode, so the most
            // recent call decides both.
            m_userData.lastSelectCharaId = charaId;

            m_userData.ranking_mode = rankingMode;
            cs.score += score;

            // Marks unsent points so that AddSaveRequestDataJoin will add a ranking entry.
            m_bDataSet = true;
        }

        public int MaxContributionScoreCharacter()
        {
            int charaId = 0;
            long total = 0;
            // No active ranking id gives character id 0.
            if(string.IsNullOrEmpty(m_userData.ranking_id))
            {
                return 0;
            }

            var record = m_userData.charaContributionScoreList[0];
            charaId = record.caraId;
            total = record.score;
            foreach (var charaScore in m_userData.charaContributionScoreList)
            {
                // The strict comparison keeps the earlier-listed character on ties: scores (1,
                // 300) and (2, 300) return 1.
                if (total < charaScore.score)
                {
                    charaId = charaScore.caraId;
                    total = charaScore.score;
                }
            }
            return charaId;
        }

        public int LastSelectCharacter()
        {
            return m_userData.lastSelectCharaId;
        }

        public long TotalContributionScore()
        {
            long total = 0;
            foreach (var charaScore in m_userData.charaContributionScoreList)
            {
                total += charaScore.score;
            }
            return total;
        }

        public int RankingMode()
        {
            return m_userData.ranking_mode;
        }

        /// <summary>
        /// Set by AddRankingPoint and cleared once a join entry is queued, so repeated saves
        /// without new points add nothing.
        /// </summary>
        private bool m_bDataSet;

        public void AddSaveRequestDataJoin(
            string playerName, int shogoId, bool hideName
            , JALTEDOR.OblazaXrpcModuleTypes.UserJsonDataSaveRequest datalist )
        {
            if (!m_bDataSet || string.IsNullOrEmpty(m_userData.ranking_id))
            {
                return;
            }

            var data = new RankingJoinData();
            data.name = playerName;
            data.shogo_id = shogoId;
            data.chara_score_list = m_userData.charaContributionScoreList;
        // Mode 0 reports the character with the highest total, and any other mode reports the
        // character used in the latest AddRankingPoint call.
        if (RankingMode() == 0)
        {
            data.max_score_chara_id = MaxContributionScoreCharacter();
        }
        else
        {
            data.max_score_chara_id = LastSelectCharacter();
        }
            data.total_score = TotalContributionScore();
            data.hideName = hideName;

            var json = JsonUtility.ToJson(data);
            var save = new JALTEDOR.OblazaXrpcModuleTypes.UserJsonDataSave();
            // The save datatype has a leading underscore, unlike DataTypeName, and the slot is
            // keyed by the ranking id.
            save.datatype = "_rankingdata";
            save.slotid = m_userData.ranking_id;
            save.version = RankingJoinData.Version;
            save.jsondata = json;
            save.data_ev = (int)data.total_score;
            datalist.savedata.Add(save);
            m_bDataSet = false;
        }
    }
}
