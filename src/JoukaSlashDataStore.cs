using System;
using ChaseGame;
using UnityEngine;

/// <summary>
/// Slash areas (count, ids = index), each kept for one activation id from Prepare (or Activate) until
/// Deactivate of that id (the skill's finish); the area starts where the actor stands at Activate.
/// </summary>
public class JoukaSlashDataStore : SkillAreaDataStore<SkillEffectArea>, IJoukaSlashDataStore
{
    // Plain values (nothing in the code gives them): one slash for each of six players, an attack area of 3 m.
    [SerializeField] int count = 6;
    [SerializeField] float radius = 3f;
    int[] aIds = new int[0];

    public void Init(IGameMainDataStores iGMDS)
    {
        CreateAreas(iGMDS, count, GameConstants.SkillType.JoukaSlash, GameConstants.AreaEffectType.Attack, Vector3.zero, radius);
        aIds = new int[areas.Length];
        for (int i = 0; i < aIds.Length; i++) aIds[i] = -1;
    }

    /// <summary>Keeps an area for aId (the transforms are the art's).</summary>
    public void Prepare(int aId, Transform actTransform, Transform accumulateTransform) => slot(aId);

    public int Activate(int aId, int actor, Rigidbody actorRigidBody)
    {
        var i = slot(aId);
        if (i >= 0) areas[i].Begin(actor, actorRigidBody.position, actorRigidBody.transform.forward, 0f);
        return i;
    }

    public void Deactivate(int aId)
    {
        var i = Array.IndexOf(aIds, aId);
        if (i < 0) return;
        aIds[i] = -1;
        areas[i].End();
    }

    public void DeactivateAll()
    {
        foreach (var aId in aIds) if (aId != -1) Deactivate(aId);
    }

    int slot(int aId)
    {
        var i = Array.IndexOf(aIds, aId);
        if (i < 0 && (i = Array.IndexOf(aIds, -1)) >= 0) aIds[i] = aId;
        if (i < 0) Debug.LogWarning($"{GetType()} all {aIds.Length} in use");
        return i;
    }
}
