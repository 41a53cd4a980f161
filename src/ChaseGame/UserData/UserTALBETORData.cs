/*
 * Stores the player's TALBETOR registration (ID, team, leader flag and entry time) together with
 * the best score and the character and time it was reached, all in one TALBETORData object.
 * SetEntryData and ResetData set and clear the registration. SetTALBETORData turns a rank and exp
 * into a score and keeps it only if it beats the stored best. AddSaveRequestDataJoin sends a
 * "_talbetorData" record keyed by the TALBETOR ID. LoadData replaces the object with what
 * TALBETORDataUpdater returns for "kacdata" records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static JALTEDOR.OblazaXrpcModuleTypes;

namespace ChaseGame.UserData
{
    /// <summary>
    /// Holds the player's TALBETOR entry and best score. A join record is sent to the server only after
    /// a score update.
    /// </summary>
    public class UserTALBETORData : BaseXrpcUseSingleData<TALBETORData>
    {
        public override string DataTypeName { get { return "kacdata"; } }
        protected override int LatestVersion { get { return 230822; } }

        /// <summary>
        /// JSON shape of the record sent to the server. The player name is supplied by the caller
        /// of AddSaveRequestDataJoin rather than read from m_userData.
        /// </summary>
        [Serializable]
        private class TALBETORJoinData
        {
            public const int Version = 2300810;
            public string playerName;          // プレイヤー名
            public string teamId;              // チームID
            public bool isLeader;              // リーダーかどうか
            public long entryDate;                      // 登録時刻
            public int charaId;                // 使用キャラID…スコア更新時のみ
            public int maxTalbetorScore;            // 使用キャラ時のスコア 登録後に更新しない
            public long updateScoreDate;                    // スコア更新時刻
        }

        // メモリ上にデータが存在するとき送信すぺきデータが存在している
        private bool m_bDataSet = false;
        // スコア基準点
        private readonly Dictionary<GameConstants.MatchingRank, int> BasePointDict = new Dictionary<GameConstants.MatchingRank, int>
        {
            { GameConstants.MatchingRank.D3,    0},
            { GameConstants.MatchingRank.D2,  100},
            { GameConstants.MatchingRank.D1,  200},
            { GameConstants.MatchingRank.C3,  300},
            { GameConstants.MatchingRank.C2,  400},
            { GameConstants.MatchingRank.C1,  500},
            { GameConstants.MatchingRank.B3,  600},
            { GameConstants.MatchingRank.B2,  700},
            { GameConstants.MatchingRank.B1,  800},
            { GameConstants.MatchingRank.A3,  900},
            { GameConstants.MatchingRank.A2, 1000},
            { GameConstants.MatchingRank.A1, 1100},
            { GameConstants.MatchingRank.S2, 1200},
            { GameConstants.MatchingRank.S1, 1200}
        };

        public UserTALBETORData()
        {
            SetDefaultData();
        }

        public override void LoadData(UserJsonData data)
        {
            if (data.datatype != DataTypeName)
            {
                return;
            }
            m_userData = TALBETORDataUpdater.Update(data.version, data.jsondata);
        }

        /// <summary>
        /// 保存されているKAC IDを取得
        /// </summary>
        public string TALBETORId { get { return m_userData.talbetorId; } }
        /// <summary>
        /// 保存されているKAC得点を取得
        /// </summary>
        public int TALBETORPoint { get { return m_userData.maxTalbetorScore; } }

        public override void SetDefaultData()
        {
            m_userData = new TALBETORData();
            // An empty ID means no registration, and AddSaveRequestDataJoin sends nothing while
            // the ID is empty.
            m_userData.talbetorId = string.Empty;
        }

        /// <summary>
        /// KACデータを登録(E501入室時)
        /// </summary>
        /// <param name="talbetorId"></param>
        /// <param name="entryDate"></param>
        /// <param name="generic">"T:L"で T=チーム L=リーダーの有無</param>
        public void SetEntryData(string talbetorId, long entryDate, string generic)
        {
            m_userData.talbetorId = talbetorId;
            m_userData.entryDate = entryDate;
            // generic is used only when it contains exactly one ':'. "3:L" sets team "3" and
            // leader true, and "3:M" sets leader false. "3" or "3:L:x" leave team and leader as
            // they were, while the ID and entry date are still updated.
            var strGeneric = generic.Split(':');
            if (strGeneric != null && strGeneric.Length == 2)
            {
                m_userData.teamId = strGeneric[0];
                m_userData.isLeader = strGeneric[1] == "L";
            }
        }

        /// <summary>
        /// KACデータをクリア(E502退室時)
        /// </summary>
        public void ResetData()
        {
            // Emptying the ID blocks join records until SetEntryData registers again. The other
            // fields are set to -1 or empty.
            m_userData.talbetorId = string.Empty;
            m_userData.entryDate = -1;
            m_userData.teamId = string.Empty;
            m_userData.isLeader = false;
            // A score of -1 lets any first score of 0 or more replace it in SetTALBETORData.
            m_userData.maxTalbetorScore = -1;
            m_userData.charaId = -1;
            m_userData.updateScoreDate = -1;
        }
        /// <summary>
        /// 得点を更新
        /// </summary>
        /// <param name="talbetorId"></param>
        /// <param name="rank"></param>
        /// <param name="rankExp"></param>
        /// <param name="charaId"></param>
        /// <param name="unixTime"></param>
        public void SetTALBETORData(string talbetorId, GameConstants.MatchingRank rank, int rankExp, int charaId, long unixTime)
        {
            var rankVal = CalcTALBETORScore(rank, rankExp);
            // Only a strictly higher score replaces the best, and the character and time are saved
            // with it. An equal score keeps the earlier character.
            if (m_userData.maxTalbetorScore < rankVal)
            {
                m_userData.maxTalbetorScore = rankVal;
                m_userData.charaId = charaId;
                m_userData.updateScoreDate = unixTime;
            }
            // The send flag is set even when the score did not improve, so the next save still
            // sends the current best.
            m_bDataSet = true;
        }

        /// <summary>
        /// 得点を計算
        /// </summary>
        /// <param name="rank"></param>
        /// <param name="rankExp"></param>
        /// <returns></returns>
        private int CalcTALBETORScore(GameConstants.MatchingRank rank, int rankExp)
        {
            // The score is the rank's base point plus exp. Base points rise by 100 per rank from
            // D3 at 0 to A1 at 1100, and S2 and S1 share 1200. B2 with exp 45 gives 745, and S1
            // with exp 30 gives 1230, the same as S2 with exp 30. A rank missing from the table
            // scores exp alone.
            if(BasePointDict.ContainsKey(rank))
            {
                return BasePointDict[rank] + rankExp;
            }
            return rankExp;
        }

        /// <summary>
        /// KACジョイン用データを作成
        /// </summary>
        /// <param name="datalist"></param>
        public void AddSaveRequestDataJoin(string playerName, UserJsonDataSaveRequest datalist)
        {
            // No record is sent without a score update since the last send, or without a
            // registered ID.
            if (!m_bDataSet || m_userData.talbetorId == string.Empty)
            {
                return;
            }

            var json = new TALBETORJoinData()
            {
                playerName = playerName,
                teamId = m_userData.teamId,
                isLeader = m_userData.isLeader,
                entryDate = m_userData.entryDate,
                charaId = m_userData.charaId,
                maxTalbetorScore = m_userData.maxTalbetorScore,
                updateScoreDate = m_userData.updateScoreDate
            };

            // data_ev is the best score, not the score from the latest call.
            int eventval = json.maxTalbetorScore;
            string jsondata = JsonUtility.ToJson(json);

            UserJsonDataSave jsonData = new UserJsonDataSave()
            {
                datatype = "_talbetorData",
                slotid = m_userData.talbetorId,
                version = TALBETORJoinData.Version,
                jsondata = jsondata,
                data_ev = eventval
            };
            datalist.savedata.Add(jsonData);
            // Clearing the flag keeps the record from being sent again until SetTALBETORData runs.
            m_bDataSet = false;
        }
    }
}
