using ChaseGame;

/// <summary>
/// Per-player result. It adds display and log fields on top of the synced IResultPlayerNetInfo
/// values. RenewResultInfo returns whether the entry was updated.
/// </summary>
public interface IResultPlayerInfo : IResultPlayerNetInfo
{
    /// <summary> キャラクターID </summary>
    int CharacterId {get; set;}
    /// <summary> 称号ID </summary>
    int TitleId {get; set;}
    /// <summary> プレイヤー名 </summary>
    string Name { get; set; }
    /// <summary> 試合中のチーム </summary>
    BattleTeamDefs.EntryTeam Team { get; set; }
    /// <summary> 試合中ワープに乗った回数 </summary>
    int WarpCount { get; set; }
    /// <summary> 試合中のログ開始時のマッチングランク </summary>
    GameConstants.MatchingRank MatchingRank { get; set; }
    /// <summary> 試合中のログ開始時のマッチングパワー </summary>
    int MatchingPower { get; set; }
    /// <summary> 移動距離 </summary>
    int RunDistance {get; set;}
    
    /// <summary> 最後に追われていた時間 </summary>
    float DangerPoint {get; set;}
    
    /// <summary> CPUかどうか </summary>
    bool IsCom {get; set;}

    /// <summary> バーストしたかどうか </summary>
    bool IsBurst {get; set;}
    
    /// <summary>
    /// [サーバー]試合結果の確定後にプレイヤー情報を作る
    /// </summary>
    void ServerFix(IGameMainDataStores iGMDS, int entryNumber);

    /// <summary>
    /// [クライアント]試合結果の確定後にプレイヤー情報を作る
    /// </summary>
    void ClientFix(IGameMainDataStores iGMDS, int entryNumber);

    /// <summary>
    /// [サーバー]ResultPlayerInfo の値を収集して ResultPlayerNetInfo にセットする
    /// </summary>
    void ServerCollect(ResultPlayerNetInfo netInfo);

    /// <summary>
    /// [クライアント]ResultNetInfo の値を IResultInfo に適応する
    /// </summary>
    void ClientApply(IGameMainDataStores iGMDS, int entryNumber, ResultPlayerNetInfo netInfo);
    
    /// <summary>
    /// プレイヤーの情報を更新する
    /// </summary>
    /// <param name="iGMDS"></param>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    bool RenewResultInfo(IGameMainDataStores iGMDS, int entryNumber);
}
