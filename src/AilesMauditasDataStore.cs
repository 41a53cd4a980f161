using ChaseGame;
using UnityEngine;

/// <summary>Hit area of the cursed scythe, owned by the player who set it off.</summary>
public class AilesMauditasHitCollider : SkillEffectArea, IAilesMauditasHitCollider
{
}

/// <summary>
/// One scythe area for each player (index = entry number): it follows its player from Activate until
/// Deactivate (the skill's finish); KillerSliding uses it too, at its own size.
/// </summary>
public class AilesMauditasDataStore : SkillAreaDataStore<AilesMauditasHitCollider>, IAilesMauditasDataStore
{
    // Plain value (nothing in the code gives it): an attack area of 1.5 m at size 1.
    [SerializeField] float radius = 1.5f;

    public void Init(IGameMainDataStores IGMDS)
    {
        CreateAreas(IGMDS, Players(IGMDS), GameConstants.SkillType.ChinonAilesMaudites, GameConstants.AreaEffectType.Attack, Vector3.zero, radius);
    }

    public void Activate(int actEntryNumber, float size, GameConstants.SkillType type)
    {
        if (actEntryNumber < 0 || actEntryNumber >= areas.Length) return;
        areas[actEntryNumber].SkillType = type;
        areas[actEntryNumber].Radius = radius * size;
        BeginAtPlayer(actEntryNumber, 0f, true);
    }

    public void Deactivate(int actEntryNumber) => EndOf(actEntryNumber);
}
