using System;
using System.Collections.Generic;
using UnityEngine;
using ChaseGame;

/// <summary>
/// Collects result statistics during the match. OnPreFixResultInfo fires before the result is
/// decided and OnFixResultInfo fires when it is fixed. OnUpdateResultInfo fires on later updates
/// after fixing. The default targetEntryNumber of -1 in CountHitSkill means no specific target. The
/// snapshot pair carries state across a role change.
/// </summary>
public interface IResultInfoStore : IDisposable
{
    /// <summary> 試合終了判定前に実行するイベント </summary>
    Action OnPreFixResultInfo { get; set; }
    /// <summary> 試合終了確定時に実行するイベント </summary>
    Action<IResultInfo> OnFixResultInfo { get; set; }
    /// <summary> 試合終了確定済みの状態で更新処理が通ったら実行するイベント </summary>
    Action<IResultInfo> OnUpdateResultInfo { get; set; }

    /// <summary>プレイ変更により入れ替わった回数</summary>
    int RoleChangeCount { get; set; }

    /// <summary>
    /// IResultInfoの情報から試合結果の表示準備を行う
    /// </summary>
    void FixResult();

    /// <summary>
    /// スキルの命中数を記録する
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="type"></param>
    /// <param name="targetEntryNumber"></param>
    void CountHitSkill(int entryNumber, GameConstants.SkillType type, int targetEntryNumber = -1);

    /// <summary>
    /// [サーバー]ロール変更時の情報を取得する
    /// (スキルパッシブ中の処理を保存する)
    /// </summary>
    void ServerCollectWorldSnapshot(ResultNetInfo wsRI);

    /// <summary>
    /// [クライアント]ロール変更時に保存した情報を適応する
    /// (スキルパッシブ中の処理を保存する)
    /// </summary>
    void ClientApply(ResultNetInfo ri);
    
    /// <summary>
    /// Server fixed-step update.
    /// </summary>
    void OnServerFixedUpdate();

    /// <summary>
    /// 有効な技が敵に当たった回数の取得
    /// </summary>
    /// <returns></returns>
    int GetHitSkillCount(int entryNumber);
    
    /// <summary>
    /// 有効な技が敵に当たった回数の保存
    /// </summary>
    /// <returns></returns>
    void ClientSetHitSkillCount(int entryNumber, int count);

    /// <summary>
    /// プレイヤーリザルト情報を提供
    /// </summary>
    List<IResultPlayerInfo> GetPlayerResultList();
}
