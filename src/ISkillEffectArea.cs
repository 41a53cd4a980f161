/*
 * Describes an area spawned by a skill: who activated it, its skill and effect type, its effect
 * values and its transform, and it raises events as player colliders enter and leave.
 */
using System;
using ChaseGame;
using UnityEngine;

public interface ISkillEffectArea
{
    Action<ISkillEffectArea, Collider> OnTriggerEnterPlayer { get; set; }
    Action<ISkillEffectArea, Collider> OnTriggerExitPlayer { get; set; }
    
    /// <summary>
    /// 生成に使用したAssetデータID
    /// </summary>
    int Id { get; }
    
    /// <summary>
    /// 誰がスキルを発動したのか
    /// </summary>
    int ActivatePlayerEntryNumber { get; }
    
    GameConstants.SkillType SkillType { get; }
    GameConstants.AreaEffectType EffectType { get; }
    /// <summary>
    /// Three effect values are packed into one Vector3.
    /// </summary>
    Vector3 EffectValues { get; }

    Transform Transform { get; }
}
