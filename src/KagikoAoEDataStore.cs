using ChaseGame;
using UnityEngine;

/// <summary>Area of KagikoRashoGan, owned by the player who set it off.</summary>
public class KagikoAoE : SkillEffectArea, IKagikoAoE
{
    public int ActEntryNumber => ActivatePlayerEntryNumber;
}

/// <summary>
/// Areas of KagikoRashoGan (count, ids = index): each starts where its player stands and lasts time.
/// </summary>
public class KagikoAoEDataStore : SkillAreaDataStore<KagikoAoE>, IKagikoAoEDataStore
{
    // Plain values (nothing in the code gives them; Init gets no stores to count players by): one area for
    // each of six players, an attack area of 5 m that lasts 5 s. The level changes nothing here.
    [SerializeField] int count = 6;
    [SerializeField] float time = 5f;
    [SerializeField] float radius = 5f;

    public void Init()
    {
        CreateAreas(null, count, GameConstants.SkillType.KagikoRashoGan, GameConstants.AreaEffectType.Attack, Vector3.zero, radius);
    }

    public void ActivateEffect(int level, int actEntryNumber, Rigidbody rigidbody)
    {
        SkillObject.Free(areas)?.Begin(actEntryNumber, rigidbody.position, rigidbody.transform.forward, time);
    }
}
