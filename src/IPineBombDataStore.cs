using System;
using UnityEngine;

/// <summary>
/// Pool of pine bombs for a stage. Init must run after the assets finish loading and before
/// ActivateBombs or IgniteBomb is used. The two trigger callbacks get the bomb and the player
/// collider that entered it.
/// </summary>
public interface IPineBombDataStore
{
    /// <summary>
    /// 爆弾の設置
    /// </summary>
    /// <param name="level">設置する個数</param>
    /// <param name="entryNumber">誰が置いたのか</param>
    /// <param name="rigidbody">設置に使用するもの</param>
    void ActivateBombs(int level, int entryNumber, Rigidbody rigidbody);

    /// <summary>
    /// 爆弾の起爆
    /// </summary>
    /// <param name="bombId">爆弾ID</param>
    void IgniteBomb(int bombId);

    /// <summary>
    /// Assetのロード完了後、初期化を行う
    /// </summary>
    void Init(IGameMainDataStores iGMDS);

    /// <summary>
    /// プレイヤーが爆弾に入った時に実行するイベント
    /// </summary>
    /// <returns></returns>
    Action<IPineBomb, Collider> OnTriggerEnteredBombPlayer { get; set; }

    /// <summary>
    /// プレイヤーが松ぼっくり爆弾の爆発範囲に入った時に実行するイベント
    /// </summary>
    /// <returns></returns>
    Action<IPineBomb, Collider> OnTriggerEnteredBlastPlayer { get; set; }
}
