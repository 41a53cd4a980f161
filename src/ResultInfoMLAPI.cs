/*
 * Holds one match's results for six players and two teams, with index 0 as TeamA and 1 as TeamB in
 * every two-element array. On the server, ServerFixUpdate renews player entries until ServerFix
 * finalises everything from the data stores, and ServerCollect copies the verdict, roles and
 * player entries into a ResultNetInfo. On the client, ClientApply copies received snapshots, and
 * on the first fixed one it calls back so that ClientFix can fill the other fields from local
 * stores. Of the game-log fields, only RoleChangeCount and MainSkillToKill are written inside this
 * class.
 */
using System.Collections.Generic;
using ChaseGame;
using System;

/// <summary>リザルト情報</summary>
public class ResultInfoMLAPI : IResultInfo
{
    // リザルト情報フレームワーク部分
    /// <summary>リザルト情報が最終化されたか</summary>
    public bool IsFixed { get; set; } = false;

    /// <summary>引き分けか</summary>
    public bool IsDraw { get; set; }

    /// <summary>勝利チーム</summary>
    /// <remarks>IsDrawがfalseの時に意味を持つ</remarks>
    public BattleTeamDefs.EntryTeam WinTeam { get; set; }

    /// <summary>AチームBチームそれぞれの役割</summary>
    public GameConstants.Role[] TeamRoles { get; set; }

    /// <summary>両チームのマスター鍵パワー</summary>
    public int[] MasterKeys { get; set; }

    /// <summary>AチームBチームのプレイヤーそれぞれのリザルト情報</summary>
    public List<IResultPlayerInfo> ResultPlayerInfoList { get; set; }

    /// <summary>脱出口解除数</summary>
    public int[] EscapeBlockCount { get; set; }

    /// <summary>最初に脱出したプレイヤーのエントリ番号</summary>
    public int FirstEscapeEntryNumber { get; set; } = int.MinValue;

    /// <summary>リザルト画面遷移用タイムスタンプ</summary>
    public DateTimeOffset ChangeSingleTimestamp { get; set; } = DateTimeOffset.MinValue;

    /// <summary>使用ステージ情報</summary>
    public string StageId { get; set; } = "";

    /// <summary>Client player entry number</summary>
    public int ListIndexClientPlayer { get; set; } = int.MinValue;

    /// <summary>コンストラクタ</summary>
    public ResultInfoMLAPI()
    {
        // Player count is fixed at six, and each entry is built with its own index, which the fix
        // and apply loops pass back as i. Because of this, netInfo.PlayerNetInfos must hold at
        // least six entries.
        this.TeamRoles = new GameConstants.Role[2];
        this.MasterKeys = new int[2];
        this.ResultPlayerInfoList = new List<IResultPlayerInfo>(6);
        for (int i = 0; i < 6; i++)
        {
            var rpi = new ResultPlayerInfoMLAPI(i);
            this.ResultPlayerInfoList.Add(rpi);
        }
        this.EscapeBlockCount = new int[2];
    }

    /// <summary>サーバー側でリザルト情報を最終化する</summary>
    public void ServerFix(IGameMainDataStores iGMDS)
    {
        // Set first. ServerCollect sends this flag, ClientApply keys its one-time fixed callback
        // on it, and ServerFixUpdate stops renewing once it is true.
        this.IsFixed = true;

        // 勝敗情報
        this.IsDraw = iGMDS.RuleJudgements.WinLoseTeamJudgement.IsDraw;
        if (!this.IsDraw)
        {
            // On a draw, WinTeam is left with whatever value it held before rather than being
            // reset.
            this.WinTeam = iGMDS.RuleJudgements.WinLoseTeamJudgement.WinTeam;
        }

        // 役割変更回数
        this.RoleChangeCount = iGMDS.ResultInfoStore.RoleChangeCount;

        // 役割
        IBattleTeamStore bts = iGMDS.BattleTeamStore;
        this.TeamRoles[0] = bts.ServerGetRole(BattleTeamDefs.EntryTeam.TeamA);
        this.TeamRoles[1] = bts.ServerGetRole(BattleTeamDefs.EntryTeam.TeamB);

        //マスター鍵獲得
        IMasterKeyStore mks = iGMDS.MasterKeyStore;
        this.MasterKeys[0] = mks.ServerGetMasterKeyPower(BattleTeamDefs.EntryTeam.TeamA);
        this.MasterKeys[1] = mks.ServerGetMasterKeyPower(BattleTeamDefs.EntryTeam.TeamB);

        // プレイヤー毎のリザルト情報
        for (int i = 0; i < this.ResultPlayerInfoList.Count; i++)
        {
            // Each player entry finalises itself, using its list index as the entry number.
            this.ResultPlayerInfoList[i].ServerFix(iGMDS, i);
        }

        // 取得対象
        if (iGMDS.BattleTeamStore.ClientPlayerEntryNumber >= 0)
        {
            // A negative entry number leaves ListIndexClientPlayer at its initial int.MinValue.
            this.ListIndexClientPlayer = iGMDS.BattleTeamStore.ClientPlayerEntryNumber;
        }

        // 脱出口情報
        IEscapeButtonStore ebs = iGMDS.EscapeButtonStore;

        // 最初の脱出者
        this.FirstEscapeEntryNumber = ebs.ServerGetFirstEscapeEntryNumber();

        // 脱出口解除数
        this.EscapeBlockCount[0] = ebs.ServerGetEscapeBlockCount(BattleTeamDefs.EntryTeam.TeamA);
        this.EscapeBlockCount[1] = ebs.ServerGetEscapeBlockCount(BattleTeamDefs.EntryTeam.TeamB);

        // メインスキルでのヒット数
        if (iGMDS.BattleTeamStore.ClientPlayerEntryNumber >= 0)
        {
            // The client entry number must be below six to index the list. The value taken is that
            // player's hit count, while the log line below prints the skill and ability use
            // counts.
            this.MainSkillToKill = this.ResultPlayerInfoList[iGMDS.BattleTeamStore.ClientPlayerEntryNumber].HitSkillCount;
        }
        UnityEngine.Debug.Log($"{this.GetType()} skill hit count {this.MainSkillCount} ability count {this.MainAbilityCount}");

        // Sakasama data
        if (iGMDS.SakasamaDataStore.IsSakasamaMode)
        {
            this.SakasamaResult = new ResultSakasamaTower();
            // Built fresh on every call, so a repeated fix replaces the tower results instead of
            // merging them.
            this.SakasamaResult.CollectResultFix(iGMDS.SakasamaDataStore);
        }
    }

    /// <summary>クライアント側でリザルト情報を最終化する</summary>
    public void ClientFix(IGameMainDataStores iGMDS, DateTimeOffset changeSingleTimestamp)
    {
        // マスター鍵獲得
        IMasterKeyStore mks = iGMDS.MasterKeyStore;
        // Master keys, role-change count and escape data are not part of the net info
        // ServerCollect fills, so the client reads them here from its own stores.
        this.MasterKeys[0] = mks.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamA);
        this.MasterKeys[1] = mks.MasterKeyPower(BattleTeamDefs.EntryTeam.TeamB);

        // 役割変更回数
        this.RoleChangeCount = iGMDS.ResultInfoStore.RoleChangeCount;

        // 取得対象
        this.ListIndexClientPlayer = iGMDS.BattleTeamStore.ClientPlayerEntryNumber;

        // プレイヤー毎のリザルト情報
        for (int i = 0; i < this.ResultPlayerInfoList.Count; i++)
        {
            this.ResultPlayerInfoList[i].ClientFix(iGMDS, i);
        }

        // 脱出口情報
        IEscapeButtonStore ebs = iGMDS.EscapeButtonStore;
        this.FirstEscapeEntryNumber = ebs.ServerGetFirstEscapeEntryNumber();
        this.EscapeBlockCount[0] = ebs.ServerGetEscapeBlockCount(BattleTeamDefs.EntryTeam.TeamA);
        this.EscapeBlockCount[1] = ebs.ServerGetEscapeBlockCount(BattleTeamDefs.EntryTeam.TeamB);

        // メインスキルでのヒット数
        if (iGMDS.BattleTeamStore.ClientPlayerEntryNumber >= 0)
        {
            this.MainSkillToKill = this.ResultPlayerInfoList[iGMDS.BattleTeamStore.ClientPlayerEntryNumber].HitSkillCount;
        }
        UnityEngine.Debug.Log($"{this.GetType()} skill hit count {this.MainSkillCount} ability count {this.MainAbilityCount}");

        // さかさまタワーモード情報
        if (iGMDS.SakasamaDataStore.IsSakasamaMode)
        {
            this.SakasamaResult = new ResultSakasamaTower();
            this.SakasamaResult.CollectResultFix(iGMDS.SakasamaDataStore);
        }

        // リザルト画面遷移用タイムスタンプ
        this.ChangeSingleTimestamp = changeSingleTimestamp;
    }

    /// <summary>サーバー側の送信内容収集</summary>
    public void ServerCollect(ResultNetInfo netInfo)
    {
        netInfo.IsFixed = this.IsFixed;
        netInfo.IsDraw = this.IsDraw;
        netInfo.WinTeam = this.WinTeam;
        // Copies TeamRoles.Length (two) elements, so netInfo.TeamRoles must already be allocated
        // with at least that many slots.
        Array.Copy(this.TeamRoles, netInfo.TeamRoles, this.TeamRoles.Length);

        for (int i = 0; i < this.ResultPlayerInfoList.Count; i++)
        {
            this.ResultPlayerInfoList[i].ServerCollect(netInfo.PlayerNetInfos[i]);
        }
    }

    /// <summary>クライアント側の受信内容適用</summary>
    public void ClientApply(IGameMainDataStores iGMDS, ResultNetInfo netInfo, Action fixedCall, Action updateCall)
    {
        // Takes effect once: the first fixed snapshot sets IsFixed, after which neither branch
        // matches and later snapshots are ignored. Example: a sequence of unfixed, unfixed, fixed,
        // fixed gives two update calls, then one fixed call, then nothing.
        if (netInfo.IsFixed && netInfo.IsFixed != this.IsFixed)
        {
            // 最終処理完了してる
            this.IsFixed = netInfo.IsFixed;
            this.IsDraw = netInfo.IsDraw;
            this.WinTeam = netInfo.WinTeam;
            Array.Copy(netInfo.TeamRoles, this.TeamRoles, this.TeamRoles.Length);

            // プレイヤー毎のリザルト情報
            for (int i = 0; i < this.ResultPlayerInfoList.Count; i++)
            {
                this.ResultPlayerInfoList[i].ClientApply(iGMDS, i, netInfo.PlayerNetInfos[i]);
            }

            // リザルト設定終わったよ通知
            fixedCall?.Invoke();
        }
        else if (!this.IsFixed)
        {
            // 設定中
            for (int i = 0; i < this.ResultPlayerInfoList.Count; i++)
            {
                this.ResultPlayerInfoList[i].ClientApply(iGMDS, i, netInfo.PlayerNetInfos[i]);
            }

            // 途中通知
            updateCall?.Invoke();
        }
    }

    /// <summary>サーバー用情報更新</summary>
    public void ServerFixUpdate(IGameMainDataStores iGMDS, Action updateCall)
    {
        if (!this.IsFixed)
        {
            bool isUpdate = false;
            for (int i = 0; i < this.ResultPlayerInfoList.Count; i++)
            {
                IResultPlayerInfo prp = this.ResultPlayerInfoList[i];
                // `|=` on bool evaluates both operands, so every player entry is renewed even
                // after an earlier one reported a change.
                isUpdate |= prp.RenewResultInfo(iGMDS, i);
            }

            // 更新あり
            if (isUpdate)
            {
                // 途中通知
                updateCall?.Invoke();
            }
        }
    }

    /// <summary>さかさまタワーモード追加情報</summary>
    public IResultSakasamaTower SakasamaResult { get; set; }


    // 以下ゲームログ送信用
    /// <summary>マッチ番号</summary>
    public int MatchingId { get; set; }

    /// <summary>人間プレイヤー人数</summary>
    public int HumCount { get; set; }

    /// <summary>ゲーム開始時 チームAの役割</summary>
    public GameConstants.Role aFirstRole { get; set; }

    /// <summary>ゲーム開始時 チームBの役割</summary>
    public GameConstants.Role bFirstRole { get; set; }

    /// <summary>ゲーム終了時 残り時間</summary>
    public int TimeRemain { get; set; }

    /// <summary>本人視点 マスター鍵パワー獲得回数</summary>
    public int KeyPowertGetCount { get; set; }

    /// <summary>本人視点 メインスキル発動回数</summary>
    public int MainSkillCount { get; set; }

    /// <summary>本人視点 サブスキル発動回数</summary>
    public int SubSkillCount { get; set; }

    /// <summary>役割変更回数</summary>
    public int RoleChangeCount { get; set; }

    /// <summary>本人視点 メインスキルのヒット数</summary>
    public int MainSkillToKill { get; set; }

    /// <summary>本人視点 アビリティ発動回数</summary>
    public int MainAbilityCount { get; set; }

    /// <summary>本人視点 ダッシュ回数</summary>
    public int DashCount { get; set; }

    /// <summary>本人視点 チャット回数</summary>
    public int ChatCount { get; set; }

    /// <summary>1ターン3キル</summary>
    public int OneTurn3Kill { get; set; }

    /// <summary>脱出妨害</summary>
    public int EscapeObstruction { get; set; }

    //--- 性能計測用パラメータ

    /// <summary>ネットトラフィック</summary>
    public LogValue Trafic { get; set; }

    /// <summary>レイテンシ</summary>
    public LogValue Latency { get; set; }

    /// <summary>フレーム時間</summary>
    public LogValue FrameTime { get; set; }
}
