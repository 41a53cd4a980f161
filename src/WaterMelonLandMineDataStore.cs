using System;
using ChaseGame;
using UnityEngine;

/// <summary>
/// A placed land mine: a player stepping on it raises OnTriggerEnteredPlayer, a weapon striking it the store's
/// OnAttacked, and players near it the store's OnStay; Blast swaps it for its blast area.
/// </summary>
public class WaterMelonLandMine : SkillObject, IWaterMelonLandMine
{
    public int ActEntryNumber => ActivatePlayerEntryNumber;
    public Action<IWaterMelonLandMine, Collider> OnTriggerEnteredPlayer { get; set; }
    WaterMelonLandMineDataStore store;
    SkillEffectArea blast;

    public void Init(WaterMelonLandMineDataStore store, SkillEffectArea blast, float radius, float nearRadius)
    {
        this.store = store;
        this.blast = blast;
        AddTrigger("Body", radius).onTriggerEnter.AddListener(c =>
        {
            if (c.tag == "Player") OnTriggerEnteredPlayer?.Invoke(this, c);
            else if (c.GetComponent<PlayerCharaWeapon>() != null) store.OnAttacked?.Invoke(this);
        });
        AddTrigger("Near", nearRadius).onTriggerStay.AddListener(c => { if (c.tag == "Player") store.OnStay?.Invoke(this, c); });
    }

    public void Activate(int id, int actEntryNum, Vector3 position, bool isImmediateExplosion)
    {
        Begin(actEntryNum, position, Vector3.zero, store.MineTime);
        if (isImmediateExplosion) Blast();
    }

    /// <summary>Ends the mine and starts its blast area where it lay.</summary>
    public void Blast()
    {
        if (!IsActive) return;
        blast.transform.localScale = transform.localScale;
        blast.Begin(ActEntryNumber, transform.position, Vector3.zero, store.BlastTime);
        End();
    }

    public void Deativate() => End();
}

/// <summary>
/// Pool of land mines (count, ids = index), each with the blast area of the same index in SkillEffectAreas.
/// </summary>
public class WaterMelonLandMineDataStore : MonoBehaviour, IWaterMelonLandMineDataStore
{
    // Plain values (nothing in the code gives them): one mine for each of six players, a mine waits 20 s,
    // its blast lasts 0.5 s and stuns for 1 s (the stun judgement's time for a skill it does not list);
    // the mine is 1 m wide, players within 2 m are near it, the blast reaches 3 m.
    [SerializeField] int count = 6;
    [SerializeField] float mineTime = 20f;
    [SerializeField] float blastTime = 0.5f;
    [SerializeField] float stunTime = 1f;
    [SerializeField] float radius = 1f;
    [SerializeField] float nearRadius = 2f;
    [SerializeField] float blastRadius = 3f;
    WaterMelonLandMine[] mines = new WaterMelonLandMine[0];
    SkillEffectArea[] areas = new SkillEffectArea[0];

    public float MineTime => mineTime;
    public float BlastTime => blastTime;
    public ISkillEffectArea[] SkillEffectAreas => areas;
    public Action<IWaterMelonLandMine, Collider> OnTriggerEnteredPlayer { get; set; }
    public Action<IWaterMelonLandMine> OnAttacked { get; set; }
    public Action<IWaterMelonLandMine, Collider> OnStay { get; set; }

    public void Init(IGameMainDataStores iGMDS)
    {
        if (mines.Length > 0) { DeactivateAll(); return; }
        areas = SkillEffectArea.Kind(SkillObject.CreatePool<SkillEffectArea>(transform, count), GameConstants.SkillType.WaterMelonLandMine,
            GameConstants.AreaEffectType.Confuse, new Vector3(stunTime, 0f, 0f), blastRadius);
        mines = SkillObject.CreatePool<WaterMelonLandMine>(transform, count);
        foreach (var m in mines)
        {
            m.Init(this, areas[m.Id], radius, nearRadius);
            m.OnTriggerEnteredPlayer = (mine, c) => OnTriggerEnteredPlayer?.Invoke(mine, c);
        }
    }

    public void Activate(int level, int actEntryNumber, Rigidbody rb)
    {
        var mine = SkillObject.Free(mines);
        if (mine == null) return;
        mine.transform.localScale = Vector3.one * Mathf.Max(1, level);
        mine.Activate(mine.Id, actEntryNumber, rb.position, false);
    }

    public void ActivateBlast(int id)
    {
        mines[id].Blast();
    }

    public void DeactivateAll()
    {
        foreach (var m in mines) m.Deativate();
        foreach (var a in areas) a.End();
    }
}
