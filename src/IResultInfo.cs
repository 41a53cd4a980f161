using System;
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;

/// <summary>
/// Match result. The server fills it via ServerFix and ServerCollect into ResultNetInfo, and
/// clients rebuild it via ClientApply and ClientFix. ClientApply calls fixedCall when the synced
/// result is already fixed, and otherwise calls updateCall. EscapeBlockCount is indexed by entry
/// number. ListIndexClientPlayer is meaningful only on a client controller. SakasamaResult is used
/// for upside-down tower matches.
/// </summary>
public interface IResultInfo
{
    /// <summary> 試合結果が確定しているかどうか </summary>
    bool IsFixed { get; }
    /// <summary> 試合結果が引き分けかどうか </summary>
    bool IsDraw { get; }
    /// <summary> ステージID </summary>
    string StageId { get; set; }
    /// <summary> 勝利した側 </summary>
    BattleTeamDefs.EntryTeam WinTeam { get; }
    /// <summary> チーム単位でのロールを格納する配列 </summary>
    GameConstants.Role[] TeamRoles { get; }
    /// <summary> マスターキーをint型で格納する配列 </summary>
    int[] MasterKeys { get; }
    
    /// <summary> 試合終了時の各プレイヤーの情報 </summary>
    List<IResultPlayerInfo> ResultPlayerInfoList { get; }
    /// <summary> ResultPlayerInfoList のインデックス番号 (クライアントコントローラーのみ) </summary>
    int ListIndexClientPlayer { get; set; }
    /// <summary> 一番最初に逃げ切ったプレイヤーのエントリー番号 </summary>
    int FirstEscapeEntryNumber { get; set; }
    /// <summary> エントリー番号毎の逃げブロック回数 </summary>
    int[] EscapeBlockCount { get; set; }
    /// <summary> 見つけプレイ切り替え回数 </summary>
    int RoleChangeCount { get; set; }
    
    /// <summary>
    /// [サーバー]試合結果を確定させて各プレイヤー情報を作る
    /// </summary>
    void ServerFix(IGameMainDataStores iGMDS);

    /// <summary>
    /// [クライアント]試合結果を確定させて各プレイヤー情報を作る
    /// </summary>
    void ClientFix(IGameMainDataStores iGMDS, DateTimeOffset changeSingleTimestamp);

    /// <summary>
    /// [サーバー]IResultInfo の値を収集して ResultNetInfo にセットする
    /// </summary>
    void ServerCollect(ResultNetInfo netInfo);

    /// <summary>
    /// [クライアント]ResultNetInfo の値を IResultInfo に適応する
    /// </summary>
    /// <param name="fixedCall">確定済み判定した際に実行する処理</param>
    /// <param name="updateCall">確定済みではなかった際に実行する処理</param>
    void ClientApply(IGameMainDataStores iGMDS, ResultNetInfo netInfo, Action fixedCall, Action updateCall);

    /// <summary>
    /// [サーバー]試合終了演出を行う
    /// </summary>
    void ServerFixUpdate(IGameMainDataStores iGMDS, Action updateCall);
    
    /// <summary> サカサマ塔のリザルト情報 </summary>
    IResultSakasamaTower SakasamaResult { get; set; }
    
    /// <summary> マッチングタイプ </summary>
	int MatchingId { get; set; }
    /// <summary> 人数 </summary>
    int HumCount { get; set; }
    /// <summary> 初期役割 第一陣 </summary>
    GameConstants.Role aFirstRole {get; set;}
    /// <summary> 初期役割 第二陣 </summary>
    GameConstants.Role bFirstRole {get; set;}
    /// <summary> 残り時間 </summary>
    int TimeRemain {get; set;}
    /// <summary> キーパワー取得回数 </summary>
    int KeyPowertGetCount {get; set;}
    /// <summary> メイン集計のアクティブ数 </summary>
    int MainSkillCount {get; set;}
    /// <summary> サブ集計のアクティブ数  </summary>
    int SubSkillCount {get; set;}
    /// <summary> メインスキルで倒した数 </summary>
    int MainSkillToKill {get; set;}
    /// <summary> メインアビリティのアクティブ数  </summary>
    int MainAbilityCount {get; set;}
    /// <summary> ダッシュ回数</summary>
    int DashCount {get; set;}
    /// <summary> チャットカウント</summary>
    int ChatCount {get; set;}
    /// <summary> 逃げ切りが発生したタイムスタンプ</summary>
    DateTimeOffset ChangeSingleTimestamp {get; set;}
    /// <summary>通信量の計測 </summary>
    LogValue Trafic { get; set; }
    /// <summary>レイテンシーの計測 </summary>
    LogValue Latency { get; set; }
    /// <summary>フレームレートの計測</summary>
    LogValue FrameTime { get; set; }
}
