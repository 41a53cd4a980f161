/*
 * Holds one player's result-screen values and moves them between the game stores and the network
 * form. On the server, ServerFix reads every value from the stores and ServerCollect copies
 * thirteen counters into a ResultPlayerNetInfo for sending. On a client, ClientApply writes a
 * received ResultPlayerNetInfo into the client stores, then RenewResultInfo reads the stores back
 * into these properties. ClientFix fills the identity and display fields such as character, name,
 * team, rank and run distance from local stores. RenewResultInfo can also be called on its own to
 * refresh the properties and report whether anything differed.
 */
using ChaseGame;

/// <summary>
/// リザルト画面で表示する各プレイヤーの情報。MLAPIで実装する。
/// </summary>
public class ResultPlayerInfoMLAPI : IResultPlayerInfo, IResultPlayerNetInfo
{
    /// <summary>
    /// 付与したキーの総合値
    /// </summary>
    public int ChargedKeyPower { get; set; }
    /// <summary>
    /// 一度に奪ったキー量の最大値
    /// </summary>
    public int MaxStealKeyPower { get; set; }
    /// <summary>
    /// 生存時間
    /// </summary>
    public float MaxSurviveTime { get; set; }
    /// <summary>
    /// ゲッターを倒した回数
    /// </summary>
    public int KillGetterCount { get; set; }
    /// <summary>
    /// アシストキル
    /// </summary>
    public int AssistKillCount { get; set; }
    /// <summary>
    /// ゲッターを1バトルで3回連続で倒した回数
    /// </summary>
    public int KillGetter3ComboCount { get; set; }
    /// <summary>
    /// 連鎖回数
    /// </summary>
    public int ChainCount { get; set; }
    /// <summary>
    /// シャッターに攻撃を当てた回数
    /// </summary>
    public int ShutterHitCount { get; set; }
    /// <summary>
    /// シャッターを破壊した回数
    /// </summary>
    public int ShutterDestroyedCount { get; set; }
    /// <summary>
    /// 転んでしまった回数
    /// </summary>
    public int DownCount { get; set; }
    /// <summary>
    /// フルチャージでない状態でダウンしてしまった回数
    /// </summary>
    public int DownCountNonFullCharge { get; set; }
    /// <summary>
    /// ジャンプ台を使った回数
    /// </summary>
    public int JumpPointCount { get; set; }
    /// <summary>
    /// 技を当てた回数
    /// </summary>
    public int HitSkillCount { get; set; }
    /// <summary>
    /// キャラクターのID
    /// </summary>
    public int CharacterId { get; set; }
    /// <summary>
    /// タイトルのID
    /// </summary>
    public int TitleId { get; set; }
    /// <summary>
    /// プレイヤー名。
    /// ネットワークなどのやりとりが可能なテキストのみ使用。
    /// </summary>
    public string Name { get; set; } = "---";
    /// <summary>
    /// チーム
    /// </summary>
    public BattleTeamDefs.EntryTeam Team { get; set; }
    /// <summary>
    /// ワープした回数
    /// </summary>
    public int WarpCount { get; set; }
    /// <summary>
    /// ランク
    /// </summary>
    public GameConstants.MatchingRank MatchingRank { get; set; } = GameConstants.MatchingRank.D3;
    /// <summary>
    /// ランク戦力値
    /// </summary>
    public int MatchingPower { get; set; }
    /// <summary>
    /// 走行距離
    /// </summary>
    public int RunDistance { get; set; }

    /// <summary>
    /// 危険値
    /// </summary>
    public float DangerPoint { get; set; }

    /// <summary>
    /// COMだったか
    /// </summary>
    public bool IsCom { get; set; }

    /// <summary>
    /// バーストマッチ用のフラグ
    /// </summary>
    public bool IsBurst { get; set; }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="entryNumber"></param>
    public ResultPlayerInfoMLAPI(int entryNumber)
    {
        // Placeholder name until a Fix method replaces it: entry number 0 gives the string "1",
        // which ConvertFullWidthChar converts before it is appended.
        Name = "プレーヤー" + TextMeshProUtility.ConvertFullWidthChar((entryNumber + 1).ToString());
    }

    /// <summary>
    /// 最終的な値を確定させる。サーバー側で呼びだす。
    /// </summary>
    /// <param name="iGMDS"></param>
    /// <param name="entryNumber"></param>
    public void ServerFix(IGameMainDataStores iGMDS, int entryNumber)
    {
        // 保険処理
        if (ChargedKeyPower > iGMDS.MasterKeyStore.ServerTotalCharge(entryNumber))
        {
            // Logs an error when the held total is larger than the store's, meaning the value
            // would go down, but the store value still replaces it on the next line.
            UnityEngine.Debug.LogError(string.Format("{0} ChargedKeyPower {1} => {2}", GetType(), ChargedKeyPower, iGMDS.MasterKeyStore.ServerTotalCharge(entryNumber)));
        }
        ChargedKeyPower = iGMDS.MasterKeyStore.ServerTotalCharge(entryNumber);
        // Each counter below is read from the store that owns it for this entry, so entryNumber
        // must be valid for every one of those stores.
        MaxStealKeyPower = iGMDS.PlayerKeyPowerStore.ServerGetMaxStealKeyPower(entryNumber);
        MaxSurviveTime = iGMDS.PlayerSurviveTimeStore.GetTime(entryNumber);
        KillGetterCount = iGMDS.BattleTeamStore.ServerKillCount(entryNumber);
        AssistKillCount = iGMDS.BattleTeamStore.ServerAssistKillCount(entryNumber);
        KillGetter3ComboCount = iGMDS.BattleTeamStore.ServerKill3ComboCount(entryNumber);
        ChainCount = iGMDS.PlayerKeyPowerStore.ServerChainCount(entryNumber);
        ShutterHitCount = iGMDS.ShutterStore.ServerResultHitCount(entryNumber);
        ShutterDestroyedCount = iGMDS.ShutterStore.ServerResultDestroyedCount(entryNumber);
        DownCount = iGMDS.BattleTeamStore.ServerDownCount(entryNumber);
        HitSkillCount = iGMDS.ResultInfoStore.GetHitSkillCount(entryNumber);
        // These three lookups feed the identity fields below; BattlePlayerUnits and
        // MatchingStore.Players are indexed directly by entryNumber, so both must cover every
        // entry.
        IBattleTeamMember iBTM = iGMDS.BattleTeamStore.Member(entryNumber);
        IBattlePlayerUnit battlePlayerUnit = iGMDS.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];
        IBattlePlayerForUI battlePlayerForUI = iGMDS.BattlePlayerForUIDataStore.BattlePlayerForUI(entryNumber);

        CharacterId = battlePlayerForUI.CharacterId;
        TitleId = iGMDS.MatchingStore.Players[entryNumber].PlayerData.TitleId;
        Name = battlePlayerForUI.PlayerName;
        Team = iBTM.Team;
        WarpCount = iGMDS.WarpPointMlapiStore.WarpedCount(entryNumber);
        MatchingRank = iGMDS.MatchingStore.Players[entryNumber].PlayerData.MatchingRank;
        MatchingPower = iGMDS.MatchingStore.Players[entryNumber].PlayerData.Power;
        RunDistance = battlePlayerUnit.RunDistance.Distance;
        DangerPoint = iGMDS.RuleJudgements.ClientDanger.GetDangerPoint(entryNumber);
        // Any nonzero ComId marks the player as a COM.
        IsCom = iGMDS.MatchingStore.Players[entryNumber].PlayerData.ComId != 0;
        IsBurst = iGMDS.MatchingStore.Players[entryNumber].PlayerData.IsBurst;
    }

    /// <summary>
    /// 最終的な値を確定させる。クライアント側で呼びだす。
    /// </summary>
    /// <param name="iGMDS"></param>
    /// <param name="entryNumber"></param>
    public void ClientFix(IGameMainDataStores iGMDS, int entryNumber)
    {
        // Sets the same identity and display fields as the second half of ServerFix but none of
        // the counters; on a client those come from ClientApply.
        IBattleTeamMember iBTM = iGMDS.BattleTeamStore.Member(entryNumber);
        IBattlePlayerUnit battlePlayerUnit = iGMDS.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];
        IBattlePlayerForUI battlePlayerForUI = iGMDS.BattlePlayerForUIDataStore.BattlePlayerForUI(entryNumber);

        CharacterId = battlePlayerForUI.CharacterId;
        TitleId = iGMDS.MatchingStore.Players[entryNumber].PlayerData.TitleId;
        Name = battlePlayerForUI.PlayerName;
        Team = iBTM.Team;
        WarpCount = iGMDS.WarpPointMlapiStore.WarpedCount(entryNumber);
        MatchingRank = iGMDS.MatchingStore.Players[entryNumber].PlayerData.MatchingRank;
        MatchingPower = iGMDS.MatchingStore.Players[entryNumber].PlayerData.Power;
        RunDistance = battlePlayerUnit.RunDistance.Distance;
        // DangerPoint is read from ClientDanger on both server and client, and it is not part of
        // the network form.
        DangerPoint = iGMDS.RuleJudgements.ClientDanger.GetDangerPoint(entryNumber);
        IsCom = iGMDS.MatchingStore.Players[entryNumber].PlayerData.ComId != 0;
        IsBurst = iGMDS.MatchingStore.Players[entryNumber].PlayerData.IsBurst;
    }

    /// <summary>
    /// サーバーから送信する時にメンバ変数からネットワーク情報をコピーする。
    /// </summary>
    /// <param name="netInfo"></param>
    public void ServerCollect(ResultPlayerNetInfo netInfo)
    {
        // Only these thirteen counters go into the network form; name, team, rank, danger point
        // and the other identity fields are filled on each client by ClientFix and RenewResultInfo
        // instead.
        netInfo.ChargedKeyPower = ChargedKeyPower;
        netInfo.MaxStealKeyPower = MaxStealKeyPower;
        netInfo.MaxSurviveTime = MaxSurviveTime;
        netInfo.KillGetterCount = KillGetterCount;
        netInfo.AssistKillCount = AssistKillCount;
        netInfo.KillGetter3ComboCount = KillGetter3ComboCount;
        netInfo.ChainCount = ChainCount;
        netInfo.ShutterHitCount = ShutterHitCount;
        netInfo.ShutterDestroyedCount = ShutterDestroyedCount;
        netInfo.DownCount = DownCount;
        netInfo.DownCountNonFullCharge = DownCountNonFullCharge;
        netInfo.JumpPointCount = JumpPointCount;
        netInfo.HitSkillCount = HitSkillCount;
    }
    /// <summary>
    /// クライアントでサーバーからの情報を受ける中継ストアから読み出した情報をDataStoreに反映する。
    /// </summary>
    /// <param name="iGMDS"></param>
    /// <param name="entryNumber"></param>
    /// <param name="netInfo"></param>
    public void ClientApply(IGameMainDataStores iGMDS, int entryNumber, ResultPlayerNetInfo netInfo)
    {
        // Each received counter is written into the store that owns it, so other client code
        // reading those stores sees the server's values as well as this object.
        iGMDS.MasterKeyStore.ClientSetTotalCharge(entryNumber, netInfo.ChargedKeyPower);
        iGMDS.PlayerKeyPowerStore.ClientSetMaxStealKeyPower(entryNumber, netInfo.MaxStealKeyPower);
        iGMDS.PlayerSurviveTimeStore.ClientSetTime(entryNumber, netInfo.MaxSurviveTime);
        iGMDS.BattleTeamStore.ClientSetKillCount(entryNumber, netInfo.KillGetterCount);
        iGMDS.BattleTeamStore.ClientSetAssistKillCount(entryNumber, netInfo.AssistKillCount);
        iGMDS.BattleTeamStore.ClientSetKill3ComboCount(entryNumber, netInfo.KillGetter3ComboCount);
        iGMDS.PlayerKeyPowerStore.ClientSetChainCount(entryNumber, netInfo.ChainCount);
        iGMDS.ShutterStore.ClientSetResultHitCount(entryNumber, netInfo.ShutterHitCount);
        iGMDS.ShutterStore.ClientSetResultDestroyedCount(entryNumber, netInfo.ShutterDestroyedCount);
        iGMDS.BattleTeamStore.ClientSetDownCount(entryNumber, netInfo.DownCount);
        iGMDS.BattleTeamStore.ClientSetDownCountNonFullCharge(entryNumber, netInfo.DownCountNonFullCharge);
        // JumpPointCount goes to BigJumpPointStore, the same store RenewResultInfo reads it back
        // from.
        iGMDS.BigJumpPointStore.ClientSetBigJumpCount(entryNumber, netInfo.JumpPointCount);
        iGMDS.ResultInfoStore.ClientSetHitSkillCount(entryNumber, netInfo.HitSkillCount);
        // Reading the stores back here refreshes these properties from the values just written,
        // plus DangerPoint, which comes from the client's own ClientDanger.
        RenewResultInfo(iGMDS, entryNumber);
    }

    /// <summary>
    /// 記録を更新する場合に呼ぶ処理
    /// </summary>
    /// <param name="iGMDS"></param>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    public bool RenewResultInfo(IGameMainDataStores iGMDS, int entryNumber)
    {
        // 保持している値とストアの値に差があるか
        int changeFlag = 0;
        // Each comparison ORs in 1 when the held value differs from the store, so changeFlag stays
        // 0 only when all fourteen match. Example: if only ChainCount differs, changeFlag becomes
        // 1 and all fourteen are reread. MaxSurviveTime and DangerPoint are floats compared
        // exactly, so any difference counts.
        changeFlag |=
            (ChargedKeyPower != iGMDS.MasterKeyStore.ServerTotalCharge(entryNumber)) ? 1 : 0;
        changeFlag |=
            (MaxStealKeyPower != iGMDS.PlayerKeyPowerStore.ServerGetMaxStealKeyPower(entryNumber)) ? 1 : 0;
        changeFlag |=
            (MaxSurviveTime != iGMDS.PlayerSurviveTimeStore.GetTime(entryNumber)) ? 1 : 0;
        changeFlag |=
            (KillGetterCount != iGMDS.BattleTeamStore.ServerKillCount(entryNumber)) ? 1 : 0;
        changeFlag |=
            (AssistKillCount != iGMDS.BattleTeamStore.ServerAssistKillCount(entryNumber)) ? 1 : 0;
        changeFlag |=
            (KillGetter3ComboCount != iGMDS.BattleTeamStore.ServerKill3ComboCount(entryNumber)) ? 1 : 0;
        changeFlag |=
            (ChainCount != iGMDS.PlayerKeyPowerStore.ServerChainCount(entryNumber)) ? 1 : 0;
        changeFlag |=
            (ShutterHitCount != iGMDS.ShutterStore.ServerResultHitCount(entryNumber)) ? 1 : 0;
        changeFlag |=
            (ShutterDestroyedCount != iGMDS.ShutterStore.ServerResultDestroyedCount(entryNumber)) ? 1 : 0;
        changeFlag |=
            (DownCount != iGMDS.BattleTeamStore.ServerDownCount(entryNumber)) ? 1 : 0;
        changeFlag |=
            (DownCountNonFullCharge != iGMDS.BattleTeamStore.ServerDownCountNonFullCharge(entryNumber)) ? 1 : 0;
        changeFlag |=
            (JumpPointCount != iGMDS.BigJumpPointStore.ServerBigJumpCount(entryNumber)) ? 1 : 0;
        changeFlag |=
            (HitSkillCount != iGMDS.ResultInfoStore.GetHitSkillCount(entryNumber)) ? 1 : 0;
        changeFlag |=
            (DangerPoint != iGMDS.RuleJudgements.ClientDanger.GetDangerPoint(entryNumber)) ? 1 : 0;

        // 変更がある場合は新しい値のコピーを行う
        if (changeFlag != 0)
        {
            // 保険処理
            if (ChargedKeyPower > iGMDS.MasterKeyStore.ServerTotalCharge(entryNumber))
            {
                // Same warning as in ServerFix: a drop in the charged total is logged, then
                // overwritten regardless.
                UnityEngine.Debug.LogError(
                    string.Format("{0} ChargedKeyPower {1} => {2}",
                    GetType(), ChargedKeyPower,
                    iGMDS.MasterKeyStore.ServerTotalCharge(entryNumber)));
            }
            // The copy rereads every field rather than only the differing ones, so one mismatch
            // refreshes the whole record.
            ChargedKeyPower = iGMDS.MasterKeyStore.ServerTotalCharge(entryNumber);
            MaxStealKeyPower = iGMDS.PlayerKeyPowerStore.ServerGetMaxStealKeyPower(entryNumber);
            MaxSurviveTime = iGMDS.PlayerSurviveTimeStore.GetTime(entryNumber);
            KillGetterCount = iGMDS.BattleTeamStore.ServerKillCount(entryNumber);
            AssistKillCount = iGMDS.BattleTeamStore.ServerAssistKillCount(entryNumber);
            KillGetter3ComboCount = iGMDS.BattleTeamStore.ServerKill3ComboCount(entryNumber);
            ChainCount = iGMDS.PlayerKeyPowerStore.ServerChainCount(entryNumber);
            ShutterHitCount = iGMDS.ShutterStore.ServerResultHitCount(entryNumber);
            ShutterDestroyedCount = iGMDS.ShutterStore.ServerResultDestroyedCount(entryNumber);
            DownCount = iGMDS.BattleTeamStore.ServerDownCount(entryNumber);
            DownCountNonFullCharge = iGMDS.BattleTeamStore.ServerDownCountNonFullCharge(entryNumber);
            JumpPointCount = iGMDS.BigJumpPointStore.ServerBigJumpCount(entryNumber);
            HitSkillCount = iGMDS.ResultInfoStore.GetHitSkillCount(entryNumber);
            DangerPoint = iGMDS.RuleJudgements.ClientDanger.GetDangerPoint(entryNumber);
        }

        // True tells the caller at least one value was replaced; false means the properties
        // already equalled the stores.
        return changeFlag != 0;
    }
}
