using System;
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;

/// <summary>
/// Respawn point choice. The server picks a pattern index plus chaser and getter indices, and
/// clients reproduce the same choice from those three ints, so the index meanings must match on
/// both sides. RenewPlayRank takes tuples of entry number, rank, distance and find count for the
/// given round. SetupTeamRanking builds the team ranking from that data, so it comes after
/// RenewPlayRank.
/// </summary>
public interface IRespawnPositionStore : IDisposable
{
    /// <summary> リヴェルドール用のリスポーン位置リスト </summary>
    List<Transform> ChaserRespawnTransformList { get; }
    
    /// <summary> ペインティアスパイ用のリスポーン位置リスト </summary>
    List<Transform> GetterRespawnTransformList { get; }
    
    /// <summary> ペインティアスパイ用のリスポーン位置SOのリスト </summary>
    RespawnPointList GetterRespawnList { get; }
    
    /// <summary> リヴェルドール用のリスポーン位置SOのリスト </summary>
    RespawnPointList ChaserRespawnList { get; }
    
    /// <summary>
    /// 選択したリスポーン位置のインデックス一覧を提供 同期用
    /// </summary>
    /// <param name="patternIndex"></param>
    /// <param name="chaserIndex"></param>
    /// <param name="getterIndex"></param>
    void ServerCollectWorldSnapshot(out int patternIndex, out int chaserIndex, out int getterIndex);
    
    /// <summary>
    /// 選択されたリスポーン位置をサーバーから受け取った値で有効にする 同期用
    /// </summary>
    /// <param name="patternIndex"></param>
    /// <param name="chaserIndex"></param>
    /// <param name="getterIndex"></param>
    void ClientApplyWorldSnapShot(int patternIndex, int chaserIndex, int getterIndex);

    /// <summary>
	/// プレイランキングからチームランキングを作る
    /// </summary>
    void SetupTeamRanking();
    
    /// <summary>
    /// リスポーン位置を再設定する
    /// </summary>
    void RenewRespawnPos();

    /// <summary>
    /// プレイヤー番号からリスポーン位置を取得する
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    RespawnPoint GetRespawnPoint(int entryNumber);
    
    /// <summary>
    /// ターゲット(対象)の番号を取得
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    int GetTargetEntryNumber(int entryNumber);

    /// <summary>
	/// プレイランキングを更新
    /// </summary>
    /// <param name="list">読み込みリスト</param>
    /// <param name="turnChangeCount">ラウンド </param>
    void RenewPlayRank(List<(int entryNumber, int rank, float dist, int findCount)> list, int turnChangeCount);
}
