using System;
using UnityEngine;

/// <summary>Ghosts around the player who set them off: players entering raise OnTriggerEnteredPlayer.</summary>
public class BotanEquipGhostEffect : SkillObject, IBotanEquipGhostEffect
{
    public Action<IBotanEquipGhostEffect, Collider> OnTriggerEnteredPlayer { get; set; }
    public float Radius { get; set; } = 1f;
    IGameMainDataStores gameMainDataStores;

    public void Init(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        AddTrigger("Ghost", Radius).onTriggerEnter.AddListener(c => { if (c.tag == "Player") OnTriggerEnteredPlayer?.Invoke(this, c); });
    }

    /// <summary>Follows the player until Deactivate.</summary>
    public void Activate(int actEntryNumber)
    {
        var body = Unit(gameMainDataStores, actEntryNumber)?.Rigidbody;
        if (body != null) Begin(actEntryNumber, body.position, body.transform.forward, 0f, body.transform);
    }

    public void Deactivate() => End();
}

/// <summary>
/// One ghost effect for each player (index = entry number), on from Activate until Deactivate (the skill's finish).
/// </summary>
public class BotanEquipGhostDataStore : MonoBehaviour, IBotanEquipGhostDataStore
{
    // Plain value (nothing in the code gives it): the ghosts reach 2 m around their player.
    [SerializeField] float radius = 2f;
    BotanEquipGhostEffect[] effects = new BotanEquipGhostEffect[0];

    public Action<IBotanEquipGhostEffect, Collider> OnTriggerEnteredPlayer { get; set; }

    public void Init(IGameMainDataStores iGMDS)
    {
        if (effects.Length > 0) { foreach (var e in effects) e.Deactivate(); return; }
        effects = SkillObject.CreatePool<BotanEquipGhostEffect>(transform, iGMDS.BattleTeamStore.Members.Length);
        foreach (var e in effects)
        {
            e.Radius = radius;
            e.Init(iGMDS);
            e.OnTriggerEnteredPlayer = (ghost, c) => OnTriggerEnteredPlayer?.Invoke(ghost, c);
        }
    }

    public void Activate(int actEntryNumber)
    {
        if (actEntryNumber >= 0 && actEntryNumber < effects.Length) effects[actEntryNumber].Activate(actEntryNumber);
    }

    public void Deactivate(int actEntryNumber)
    {
        if (actEntryNumber >= 0 && actEntryNumber < effects.Length) effects[actEntryNumber].Deactivate();
    }

    public void Dispose()
    {
        foreach (var e in effects) e.Deactivate();
        OnTriggerEnteredPlayer = null;
    }
}
