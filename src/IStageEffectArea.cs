/*
 * Effect area placed on the stage, with enter and exit events for player colliders, an effect type
 * and values, an optional staging effect and a gimmick motion.
 */
using System;
using ChaseGame;
using UnityEngine;

public interface IStageEffectArea
{
    Action<IStageEffectArea, Collider> OnTriggerEnterPlayer { get; set; }
    Action<IStageEffectArea, Collider> OnTriggerExitPlayer { get; set; }
    
    /// <summary>
    /// 生成に使用したAssetデータID
    /// </summary>
    int Id { get; }
    
    bool IsPlayStagingEffect { get; }
    GameConstants.GimmickMotionType GimmickMotionType { get; }
    GameConstants.AreaEffectType EffectType { get; }
    Vector3 EffectValueVector { get; }
    /// <summary>
    /// Alongside the vector there is a scalar value and a duration.
    /// </summary>
    float EffectVal { get; }
    float EffectTime { get; }

    /// <summary>
    /// FixedUpdateOnServer below moves the area forward on the server side.
    /// </summary>
    Transform Transform { get; }

    /// <summary>
    /// サーバー時のアップデート
    /// </summary>
    void FixedUpdateOnServer();
}
