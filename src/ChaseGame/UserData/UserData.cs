/*
 * A plain serializable record of every customization setting and selection the player has.
 * UserCustomizeData edits it, and UserDataUpdater rebuilds it from JSON. Because JsonUtility maps
 * public fields to JSON keys by name, renaming a field stops records that use the old name from
 * filling it.
 */
using System;
using UnityEngine;

namespace ChaseGame.UserData
{
    [Serializable]
    public class UserData
    {


        /// <summary>
        /// This is the highest version UserDataUpdater accepts, and UserCustomizeData also uses it
        /// as its LatestVersion.
        /// </summary>
        public const int Version = 231101;
        
        public string userName;                                          // ユーザの名前
        public int changeNameCount;                                      // 名前を変更した回数
        /// <summary>
        /// Holds a GameConstants.Mode value stored as an int.
        /// </summary>
        public int selectMode;
        public int selectFloorID;
        public int selectCharacterID;
        public int selectBGM;
        public int selectPracticeModeCPULevel;
        public string selectPracticeModeStage;
        public bool selectPracticeModeFirstOni;
        public int selectDressSortType;
        public int selectDressSortOrderType;
        public int sensitivity;        // 視点感度
        public bool reverseVertical;     // 視点反転(垂直)
        public bool reverseHorizontal;   // 視点反転(水平)
        public bool enableAuto;        // 自動割
        public int headphoneVolume; // ヘッドフォンボリューム
        public bool autochangeskill;
        /// <summary>
        /// Starts true, matching UserCustomizeData.c_defaultSameTeamMatching.
        /// </summary>
        public bool sameTeamMatching = true; // 同軍優先設定
        public bool isMatchingEmoteOpen; // エモートを開いた状態にするかどうか
        public bool isMatchingTipsOpen; // TIPSを開いた状態にするかどうか
        public bool isMatchingBGMOpen;  // BGMを開いた状態にするかどうか

        public int teamResultMode = 0;  // チームリザルト表示コンテンツ モード

        // お知らせバージョン
        public long latestInformationVersion;
        
        public bool hideNameRanking;       // ランキングで名前を隠す
        public bool hideNameBattleMember;  // 対戦メンバーで名前を隠す
        public bool hideNameBattleMyself;  // 対戦プレイヤー（自分～相手）で名前を隠す
    }
}
