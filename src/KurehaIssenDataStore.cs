using System;
using ChaseGame;
using UnityEngine;

/// <summary>
/// One slash: players entering its inner trigger raise OnTriggerEnteredPlayer with Attack, those entering its
/// outer trigger with Confuse. PastTime counts its time.
/// </summary>
public class KurehaIssenManager : SkillObject, IKurehaIssenManager
{
    public Action<IKurehaIssenManager, Collider, GameConstants.SkillEffectType> OnTriggerEnteredPlayer { get; set; }
    public int ActEntryNumber => ActivatePlayerEntryNumber;
    public float AttackRadius { get; set; } = 1f;
    public float ConfuseRadius { get; set; } = 2f;
    float pastTime;

    public void Init()
    {
        AddTrigger("Attack", AttackRadius).onTriggerEnter.AddListener(c => { if (c.tag == "Player") OnTriggerEnteredPlayer?.Invoke(this, c, GameConstants.SkillEffectType.Attack); });
        AddTrigger("Confuse", ConfuseRadius).onTriggerEnter.AddListener(c => { if (c.tag == "Player") OnTriggerEnteredPlayer?.Invoke(this, c, GameConstants.SkillEffectType.Confuse); });
    }

    public float PastTime(float deltaTsime) => pastTime += deltaTsime;

    public void Activate(int id, int actEntryNumber, Vector3 position, Vector3 direction)
    {
        pastTime = 0f;
        Begin(actEntryNumber, position, direction, 0f);
    }

    public void Deactivate() => End();
}

/// <summary>
/// Slashes (count, ids = index): Activate starts one where the player stands, facing its way, and it ends
/// after slashTime.
/// </summary>
public class KurehaIssenDataStore : MonoBehaviour, IKurehaIssenDataStore
{
    // Plain values (nothing in the code gives them): one slash for each of six players, lasting 0.5 s, that
    // catches players within 2 m and stuns those within 4 m.
    [SerializeField] int count = 6;
    [SerializeField] float slashTime = 0.5f;
    [SerializeField] float attackRadius = 2f;
    [SerializeField] float confuseRadius = 4f;
    KurehaIssenManager[] managers = new KurehaIssenManager[0];

    public int ActPlayerEntryNumber { get; private set; } = -1;
    public Action<IKurehaIssenManager, Collider, GameConstants.SkillEffectType> OnTriggerEnteredPlayer { get; set; }

    public void Init(IGameMainDataStores iGMDS, ISkillDataStore iSDS)
    {
        if (managers.Length > 0) { foreach (var m in managers) m.Deactivate(); return; }
        managers = SkillObject.CreatePool<KurehaIssenManager>(transform, count);
        foreach (var m in managers)
        {
            m.AttackRadius = attackRadius;
            m.ConfuseRadius = confuseRadius;
            m.Init();
            m.OnTriggerEnteredPlayer = (issen, c, type) => OnTriggerEnteredPlayer?.Invoke(issen, c, type);
        }
    }

    public void Activate(int level, int actEntryNumber, Rigidbody rigidbody)
    {
        var m = SkillObject.Free(managers);
        if (m == null) return;
        ActPlayerEntryNumber = actEntryNumber;
        m.Activate(m.Id, actEntryNumber, rigidbody.position, rigidbody.transform.forward);
    }

    void Update()
    {
        foreach (var m in managers)
        {
            if (m.IsActive && m.PastTime(Time.deltaTime) >= slashTime) m.Deactivate();
        }
    }
}
