/*
 * Defines the saved ranking record: ranking id, per-character contribution scores, last selected
 * character and mode. RankingDataUpdater parses any version up to 231130 straight into RankingData
 * and throws for newer ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChaseGame.UserData
{
    /// <summary>
    /// キャラクター貢献度スコア
    /// </summary>
    [Serializable]
    public class CharaContributionScore
    {
        public int caraId;
        public long score;
    }

    /// <summary>
    /// ランキング情報
    /// </summary>
    [Serializable]
    public class RankingData
    {
        // ランキングデータバージョン
        // 更新したら更新日時を設定する。 e.g. 200106
        public const int Version = 231130;

        /// <summary>
        /// ランキングID
        /// </summary>
        public string ranking_id;

        //誰の何が貢献度持っているか
        public List<CharaContributionScore> charaContributionScoreList;

        // 選択しているキャラクターID
        public int lastSelectCharaId;

        // 試合を楽しむ編orレートで戦う編
        public int ranking_mode;
    }

    public class RankingDataUpdater
    {
        public static RankingData Update(int version, string json)
        {
            
			RankingData returnValue = null;
			// All supported versions share one layout, so no migration step runs. A version above
			// 231130, the same value as RankingData.Version, throws.
			if (version <= 231130)
			{
				returnValue = JsonUtility.FromJson<RankingData>(json);
			}
			else
			{
				throw new UserDataNotSupportException($"RankingDataUpdater not support version {version}");
			}

			return returnValue;
        }
    }
}
