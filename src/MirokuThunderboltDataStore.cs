using System.Collections.Generic;
using ChaseGame;
using UnityEngine;

/// <summary>
/// Thunderbolts (count, ids = index): each is an attack area and a speed change area of the same index that
/// strike around the target and last time.
/// </summary>
public class MirokuThunderboltDataStore : SkillAreaDataStore<SkillEffectArea>, IMirokuThunderboltDataStore
{
    // Plain values (nothing in the code gives them): four bolts for each of six players; a bolt lasts 3 s,
    // strikes 2 m wide and halves the speed of the runners within 4 m (rate 1 + speedRate; chasers unchanged);
    // bolts after the first fall 2 m from the target.
    [SerializeField] int count = 24;
    [SerializeField] float time = 3f;
    [SerializeField] float attackRadius = 2f;
    [SerializeField] float slowRadius = 4f;
    [SerializeField] float speedRate = -0.5f;
    [SerializeField] float spread = 2f;
    SkillEffectArea[] speedAreas = new SkillEffectArea[0];

    public ISkillEffectArea[] SkillSpeedChangeAreaEffectAreas => speedAreas;
    public ISkillEffectArea[] SkillAtttackEffectAreas => areas;

    public void Init(IGameMainDataStores iGMDS)
    {
        CreateAreas(iGMDS, count, GameConstants.SkillType.MirokuThunderbolt, GameConstants.AreaEffectType.Attack, Vector3.zero, attackRadius);
        speedAreas = SkillEffectArea.Kind(SkillObject.CreatePool<SkillEffectArea>(transform, count), GameConstants.SkillType.MirokuThunderbolt,
            GameConstants.AreaEffectType.SpeedUp, new Vector3(speedRate, 0f, 0f), slowRadius);
    }

    public List<int> Activate(int actor, Transform actorTransform, Transform target, int objCount = 4)
    {
        var ids = new List<int>();
        for (int i = 0; i < objCount; i++)
        {
            var bolt = SkillObject.Free(areas);
            if (bolt == null) break;
            var position = target.position + (i == 0 ? Vector3.zero : Quaternion.Euler(0f, 360f * i / objCount, 0f) * Vector3.forward * spread);
            bolt.Begin(actor, position, actorTransform.forward, time);
            speedAreas[bolt.Id].Begin(actor, position, actorTransform.forward, time);
            ids.Add(bolt.Id);
        }
        return ids;
    }

    public void Deactivate(int aId)
    {
        if (aId < 0 || aId >= areas.Length) return;
        areas[aId].End();
        speedAreas[aId].End();
    }

    public void DeactivateAll()
    {
        for (int i = 0; i < areas.Length; i++) Deactivate(i);
    }
}
