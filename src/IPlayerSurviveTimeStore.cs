using System;
using UnityEngine;

/// <summary>
/// Server-tracked escape time for each player, in seconds. OnServerFixedUpdate advances it on the
/// server, and ClientSetTime copies the synced value onto clients.
/// </summary>
public interface IPlayerSurviveTimeStore : IDisposable
{
    /// <summary>
    /// サーバーサイドの固定更新処理
    /// </summary>
    void OnServerFixedUpdate();

    /// <summary>
    /// 逃げ切った時間の取得
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns>秒</returns>
    float GetTime(int entryNumber);

    /// <summary>
    /// クライアント側で逃げ切った時間をセットする
    /// </summary>
    void ClientSetTime(int entryNumber, float time);
}
