/*
 * Holds one battle's result on the client: match-wide fields, a list of per-player results and
 * logging counters, plus a nested ResultPlayerInfo class for each player's stats. ClientFix
 * records which entry is the local player and the mid-join timestamp. MedalJudger,
 * IResultInfoSupport and BattleStatusViewSupport read these values. CalcExp turns a player's
 * contribution and earned medals into experience capped at 999.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChaseGame
{

    /// <summary>
    /// バトル リザルト情報
    /// </summary>
    public class ResultInfo : IResultInfo
    {
        /// <summary>
        /// リザルト確定したか
        /// </summary>
        public bool IsFixed        { get; set; } = false;
        /// <summary>
        /// These defaults give each field a usable value before any result arrives: an empty stage
        /// id, no draw, two-slot role and key arrays, and index 0.
        /// </summary>
        public string          StageId      { get; set; } = "";
        public bool            IsDraw      { get; set; } = false;
        public GameConstants.Role[]    TeamRoles    { get; set; } = new GameConstants.Role[ 2 ];
        public int[]           MasterKeys   { get; set; } = new int[ 2 ];
        /// <summary>
        /// Init, which the constructor calls, replaces this with a new empty list, so it is
        /// non-null after construction.
        /// </summary>
        public List<IResultPlayerInfo> ResultPlayerInfoList { get; set; }
        public int             MvpEntryNumber     { get; set; } = 0;
        /// <summary>
        /// Both SetClientEntryNumber and ClientFix store an entry number here, and MedalJudger uses
        /// it to index ResultPlayerInfoList.
        /// </summary>
        public int             ListIndexClientPlayer { get; set; } = 0;

        //途中参加した際の時間
        public DateTimeOffset  ChangeSingleTimestamp { get; set; } = DateTimeOffset.MinValue;

        /// <summary>
        /// MedalJudger compares this with ListIndexClientPlayer to decide the first-escape medal.
        /// </summary>
        public int      FirstEscapeEntryNumber { get; set; }
        public int[]    EscapeBlockCount { get; set; }
        public int      RoleChangeCount { get; set; }

        public void SetClientEntryNumber(int cEN)
        {
            ListIndexClientPlayer = cEN;
        }

        private ResultInfo()
        {
            Init();
        }
        /// <summary>
        /// Calling Init again discards every player result collected so far.
        /// </summary>
        public void Init()
        {
            ResultPlayerInfoList = new List<IResultPlayerInfo>();
        }

        /// <summary>
        /// GetBattleSettlement compares this with the player's own team, but only after IsDraw is
        /// checked.
        /// </summary>
        public BattleTeamDefs.EntryTeam WinTeam { get; set; }

        public void ServerFix( IGameMainDataStores iGMDS )
        { }
        public void ClientFix( IGameMainDataStores iGMDS, DateTimeOffset changeSingleTimestamp )
        {
            // Reads the client's entry number from the battle team store; ChangeSingleTimestamp
            // stays MinValue until this runs.
            ListIndexClientPlayer = iGMDS.BattleTeamStore.ClientPlayerEntryNumber;
            ChangeSingleTimestamp = changeSingleTimestamp;
        }

        public void ServerFixUpdate( IGameMainDataStores iGMDS, Action updateCall )
        { }

        public void ServerCollect( ResultNetInfo netInfo )
        { }
        public void ClientApply( IGameMainDataStores iGMDS, ResultNetInfo netInfo, Action fixedCall, Action updateCall )
        { }

        public void DebugDump()
        {
        }

        public IResultSakasamaTower      SakasamaResult       { get; set; } = null;
        
        public int   MatchingId { get; set; }
        public int   HumCount   { get; set; } = 0;
        public int   TimeRemain { get; set; } = 0;

        /// 参戦したプレイヤーの初期役割(A)
        public GameConstants.Role aFirstRole { get; set; }
        /// 参戦したプレイヤーの初期役割(B)
        public GameConstants.Role bFirstRole { get; set; }

        /// シンクログ使用中に取得された鍵の数
        public int KeyPowertGetCount { get; set; } = 0;

        /// メインスキルの使用回数
        public int MainSkillCount { get; set; } = 0;

        /// サブスキルの使用回数
        public int SubSkillCount { get; set; } = 0;

        /// メインスキルで参加者を何人倒せたかの数
        public int MainSkillToKill { get; set; } = 0;

        /// 能力を発動させた数
        public int MainAbilityCount { get; set; } = 0;

        /// ダッシュの使用回数
        public int DashCount { get; set; } = 0;

        /// チャットを送信した回数
        public int ChatCount { get; set; } = 0;

        /// 参加者を1ターン(キル回数に関係なく、前回転と今回転の間)で3人処理(キル＆売却)した回数
        public int OneTurn3Kill { get; set; } = 0;

        /// シャッター破壊でエスケープを妨害した回数
        public int EscapeObstruction { get; set; } = 0;

        /// 通信量
        public LogValue Trafic { get; set; }

        /// レイテンシ
        public LogValue Latency { get; set; }

        /// フレーム時間
        public LogValue FrameTime { get; set; }

        //==============================================================================
        //リザルト送信用
        public class ResultPlayerInfo : IResultPlayerInfo, IResultPlayerNetInfo
        {
            /// <summary>
            /// Shown as "---" until a real name is assigned.
            /// </summary>
            public string Name { get; set; } = "---";
            /// <summary>
            /// Raw value: BattleStatusViewSupport and the charge tiers divide it by 10, and
            /// contribution scoring divides its weighted term by 10.
            /// </summary>
            public int ChargedKeyPower { get;set; }
            public int MaxStealKeyPower { get; set; }
            /// <summary>
            /// Seconds as a float; the status view and survive tiers floor it, while the top-medal
            /// check compares the raw float.
            /// </summary>
            public float MaxSurviveTime { get; set; }
            

            public int KillGetterCount { get; set; }
            public int KillGetter3ComboCount { get; set; }
            public int ChainCount { get; set; }
            public int ShutterHitCount { get;set; }
            public int ShutterDestroyedCount { get; set; }
            public int DownCount { get; set; }
            /// <summary>
            /// The contribution pre-score uses this instead of DownCount, while the medals use
            /// DownCount.
            /// </summary>
            public int DownCountNonFullCharge { get; set; }
            public int JumpPointCount { get; set; }
            public int HitSkillCount { get; set; }
            public bool IsMVP { get; set; }
            public int CharacterId { get;set; }
            public int TitleId { get; set; }
            public int MatchMakeRank { get; set; }
            public int WarpCount { get; set; }
            public BattleTeamDefs.EntryTeam Team { get; set; }
            /// <summary>
            /// CalcExp halves this and rounds it down into experience.
            /// </summary>
            public int ContributePoint { get;set; }
            public GameConstants.MatchingRank MatchingRank { get; set; }
            public int MatchingPower { get; set; }
            public int RunDistance { get; set; }
            public float DangerPoint { get; set; }
            public bool IsCom { get; set; } = false;
            public bool IsBurst { get; set; } = false;
            /// <summary>
            /// Raw value: the status view divides it by 10, while the medal thresholds use it
            /// undivided.
            /// </summary>
            public int AssistKillCount { get; set; }

            public ResultPlayerInfo(int playerID)
            {

            }

            public void ServerFix( IGameMainDataStores iGMDS, int entryNumber )
            {
            }
            public void ClientFix( IGameMainDataStores iGMDS, int entryNumber )
            {
            }

            public void ServerCollect( ResultPlayerNetInfo netInfo )
            { }
            public void ClientApply( IGameMainDataStores iGMDS, int entryNumber, ResultPlayerNetInfo netInfo )
            { }

            public bool RenewResultInfo( IGameMainDataStores iGMDS, int entryNumber )
            {
                return false;
            }
        }


        /// <summary>
        /// Experience is 200 for a win or 100 otherwise, plus half of ContributePoint rounded down,
        /// plus each medal's exp, capped at 999. For example, a win with ContributePoint 333 and
        /// medals worth 50 and 30 gives 200 + 166 + 80 = 446.
        /// </summary>
        public static int CalcExp(ResultPlayerInfo resultPlayerInfo , bool isWin, List<MedalDataParam> medalList)
        {
            int exp = 0;
            if (isWin)
            {
                exp += 200;
            }
            else
            {
                exp += 100;
            }
            // Float division then floor: 333 becomes 166.
            exp += Mathf.FloorToInt(resultPlayerInfo.ContributePoint / 2.0f);
            // medalList must not be null; an empty list adds nothing.
            foreach (var medalData in medalList)
            {
                exp += medalData.exp;
            }
            // The cap applies after the medals are summed, so any medal exp beyond 999 is lost.
            exp = Mathf.Min(exp, 999);
            return exp;
        }
    }
}
