/*
 * Syncs stage object animation: the server gathers the switch and animator indexes, the start and
 * elapsed times and the animation hash.
 */
using System;
using UnityEngine;

public interface ISyncStageObjectAnimationDataStore : IDisposable
{
    void ServerCollectWorldSnapShot(out byte switchIndex, out byte animatorIndex, out float targetSwitchStartTime,
        out float erapsedTime, out int animationHash);
    
    /// <summary>
    /// Takes the same five values, in the same order, that ServerCollectWorldSnapShot hands out.
    /// </summary>
    void ClientApplyWorldSnapShot(byte switchIndex, byte animatorIndex, float targetSwitchStartTime,
        float erapsedTime, int animationHash);

    /// <summary>
    /// サーバー側のupdateで呼び出す処理
    /// </summary>
    void OnServerFixedUpdate();
}
