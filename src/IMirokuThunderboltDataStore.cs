/*
 * Holds two sets of skill effect areas, speed change and attack, which are deactivated by id or
 * all at once.
 */
using ChaseGame;
using System.Collections.Generic;
using UnityEngine;

public interface IMirokuThunderboltDataStore
{
    ISkillEffectArea[] SkillSpeedChangeAreaEffectAreas { get; }
    ISkillEffectArea[] SkillAtttackEffectAreas { get; }
    void Init(IGameMainDataStores iGMDS);
    /// <summary>
    /// objCount defaults to 4 when omitted.
    /// </summary>
    List<int> Activate(int actor, Transform actorTransform, Transform target, int objCount = 4);//サンダーボルトの数をListにして返す

    void Deactivate(int aId);
    void DeactivateAll();
}
