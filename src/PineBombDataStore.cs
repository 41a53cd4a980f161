using System;
using UnityEngine;

/// <summary>
/// A placed pine bomb: a player stepping into its bomb trigger reaches the store's OnTriggerEnteredBombPlayer;
/// Ignite swaps it for its blast trigger, whose players reach OnTriggerEnteredBlastPlayer until the blast ends.
/// </summary>
public class PineBomb : SkillObject, IPineBomb
{
    public int ActEntryNumber => ActivatePlayerEntryNumber;
    public bool IsBlasting => blast.gameObject.activeSelf;
    PhysicsEventReceiver bomb;
    PhysicsEventReceiver blast;
    float blastTime;

    public void Init(PineBombDataStore store, float bombRadius, float blastRadius, float blastTime)
    {
        bomb = AddTrigger("Bomb", bombRadius);
        bomb.onTriggerEnter.AddListener(c => { if (c.tag == "Player" && !IsBlasting) store.OnTriggerEnteredBombPlayer?.Invoke(this, c); });
        blast = AddTrigger("Blast", blastRadius);
        blast.onTriggerEnter.AddListener(c => { if (c.tag == "Player") store.OnTriggerEnteredBlastPlayer?.Invoke(this, c); });
        blast.gameObject.SetActive(false);
        this.blastTime = blastTime;
    }

    public void Ignite()
    {
        if (!IsActive || IsBlasting) return;
        bomb.gameObject.SetActive(false);
        blast.gameObject.SetActive(true);
        Restart(blastTime);
    }

    public override void End()
    {
        base.End();
        if (bomb == null) return;
        bomb.gameObject.SetActive(true);
        blast.gameObject.SetActive(false);
    }
}

/// <summary>
/// Pool of pine bombs on the stage (count bombs, ids = index). ActivateBombs places level bombs around the
/// given player; a bomb lasts bombTime unless a player sets it off, and its blast lasts blastTime.
/// </summary>
public class PineBombDataStore : MonoBehaviour, IPineBombDataStore
{
    // Plain values (nothing in the code gives them): three bombs for each of six players, a bomb waits 10 s,
    // its blast lasts 0.5 s; the blast reaches 3 m, the bomb 1 m, and bombs after the first lie 1.5 m apart
    // around the player.
    [SerializeField] int count = 18;
    [SerializeField] float bombTime = 10f;
    [SerializeField] float blastTime = 0.5f;
    [SerializeField] float bombRadius = 1f;
    [SerializeField] float blastRadius = 3f;
    [SerializeField] float spread = 1.5f;
    PineBomb[] bombs = new PineBomb[0];

    public Action<IPineBomb, Collider> OnTriggerEnteredBombPlayer { get; set; }
    public Action<IPineBomb, Collider> OnTriggerEnteredBlastPlayer { get; set; }

    public void Init(IGameMainDataStores iGMDS)
    {
        if (bombs.Length > 0) { foreach (var b in bombs) b.End(); return; }
        bombs = SkillObject.CreatePool<PineBomb>(transform, count);
        foreach (var b in bombs) b.Init(this, bombRadius, blastRadius, blastTime);
    }

    public void ActivateBombs(int level, int entryNumber, Rigidbody rigidbody)
    {
        var center = rigidbody.position;
        for (int i = 0; i < level; i++)
        {
            var bomb = SkillObject.Free(bombs);
            if (bomb == null) return;
            var offset = i == 0 ? Vector3.zero : Quaternion.Euler(0f, 360f * i / level, 0f) * Vector3.forward * spread;
            bomb.Begin(entryNumber, center + offset, Vector3.zero, bombTime);
        }
    }

    public void IgniteBomb(int bombId)
    {
        bombs[bombId].Ignite();
    }
}
