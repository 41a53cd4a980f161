/*
 * Serializable record of basic play data: play counts, last play and login information, login day
 * counters, rank and experience, and a few per-feature lists and selections. The constructor fixes
 * the values used when nothing is stored, and PlayDataUpdater builds on these defaults when it
 * converts its oldest supported data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


/// <summary>
/// 基本データ
/// </summary>
namespace ChaseGame.UserData
{
    [Serializable]
    public class PlayData
    {
        public const int Version = 230725;

        // データ受け取りバージョン
        public int acceptVersion;

        // トータルプレイ回数
        public int playCount;

        //イベントごとのプレイ回数
        public string eventPlayCount;

        /// <summary>
        /// 最後にプレイしたハードID
        /// </summary>
        public string lastPlaySoftIdCode;

        /// <summary>
        /// 最後にプレイした店舗ID
        /// </summary>
        public string lastPlayLocationId;

        ///ログイン日時
        public string lastLoginDate;

        //ログインした時の累計ログイン日数
        public uint totalLoginCount;
        //ログインした時の連続ログイン日数
        public uint continueLoginCount;
        //最後にログインした時の最大連続ログイン日数
        public uint maxContinueLoginCount;

        /// <summary>
        /// リーグランク
        /// </summary>
        public int MatchingRank;

        public int MatchExp;

        /// <summary>
        /// 最後に表示した貢献ポイント
        /// </summary>
        public List<int> ContributePointHistory;

        /// <summary>
        /// 坂漫歩数０～３０：0_ステータス　1_今月
        /// </summary>
        public List<int> SakasamaFloorStatus;
        /// <summary>
        /// 坂漫選択状態
        /// </summary>
        public int SakasamaLastSelect;
        /// <summary>
        /// Strings start empty rather than null and lists start empty; rank starts at 1, MatchExp
        /// at 50 and SakasamaLastSelect at 1. Counters keep zero and lastLoginDate keeps null.
        /// </summary>
        public PlayData()
        {
            lastPlaySoftIdCode = "";
            lastPlayLocationId = "";
            eventPlayCount = "";
            MatchingRank = 1;
            MatchExp = 50;
            ContributePointHistory = new List<int>();
            SakasamaFloorStatus = new List<int>();
            SakasamaLastSelect = 1;
        }

    }
}
