using ChaseGame;
using UnityEngine;

/// <summary>
/// One sakura mochi area for each player (index = entry number): it starts where its player stands and lasts
/// the skill's time.
/// </summary>
public class ThrowSakuraMochiDataStore : SkillAreaDataStore<SkillEffectArea>, IThrowSakuraMochiDataStore
{
    // Plain values (nothing in the code gives them): an area of 3 m that halves the speed of the runners in it
    // (a skill area's speed value v makes the rate 1 + v: x for runners, y, here 0, for chasers).
    [SerializeField] float radius = 3f;
    [SerializeField] float speedRate = -0.5f;

    public void Init(IGameMainDataStores iGMDS)
    {
        CreateAreas(iGMDS, Players(iGMDS), GameConstants.SkillType.ThrowSakuraMochi, GameConstants.AreaEffectType.SpeedUp, new Vector3(speedRate, 0f, 0f), radius);
    }

    public void Activate(int actEntryNumber, IPlayerSkill playerSkill) => BeginAtPlayer(actEntryNumber, Duration(playerSkill), false);

    public void Deactivate(int actEntryNumber) => EndOf(actEntryNumber);
}
