using System;
using ChaseGame;
using UnityEngine;

/// <summary>Area of the heaven wings: players entering raise OnTriggerEnteredPlayer with true, leaving with false.</summary>
public class ChiamoHeavenWingsEffectArea : SkillEffectArea, IChiamoHeavenWingsEffectArea
{
    public Action<ISkillEffectArea, Collider, bool> OnTriggerEnteredPlayer { get; set; }

    protected override void Entered(Collider c)
    {
        base.Entered(c);
        OnTriggerEnteredPlayer?.Invoke(this, c, true);
    }

    protected override void Exited(Collider c)
    {
        base.Exited(c);
        OnTriggerEnteredPlayer?.Invoke(this, c, false);
    }
}

/// <summary>
/// One heaven wings area for each player (index = entry number): it follows its player for the skill's time,
/// or until Deactivate.
/// </summary>
public class ChiamoHeavenWingsDataStore : SkillAreaDataStore<ChiamoHeavenWingsEffectArea>, IChiamoHeavenWingsDataStore
{
    // Plain value (nothing in the code gives it): an area of 3 m whose players are made to jump high.
    [SerializeField] float radius = 3f;

    public ISkillEffectArea[] ChiamoHeavenWingsEffects => areas;

    public void Init(IGameMainDataStores iGMDS)
    {
        CreateAreas(iGMDS, Players(iGMDS), GameConstants.SkillType.ChiamoHeavenWings, GameConstants.AreaEffectType.ForceHiJump, Vector3.right, radius);
    }

    public void Activate(int actEntryNumber, IPlayerSkill playerSkill) => BeginAtPlayer(actEntryNumber, Duration(playerSkill), true);

    public void Deactivate(int actEntryNumber) => EndOf(actEntryNumber);
}
