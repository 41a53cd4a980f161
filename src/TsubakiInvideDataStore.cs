using System.Collections;
using ChaseGame;
using UnityEngine;

/// <summary>
/// One invide area for each player (index = entry number): Activate shows the omen (OnOmenEnable true) for
/// omenTime, then hides it and starts the attack area where the player stood, for the skill's time.
/// </summary>
public class TsubakiInvideDataStore : SkillAreaDataStore<SkillEffectArea>, ITsubakiInvideDataStore
{
    // Plain values (nothing in the code gives them): the omen shows 1 s, the attack area reaches 4 m.
    [SerializeField] float omenTime = 1f;
    [SerializeField] float radius = 4f;
    Coroutine[] omens = new Coroutine[0];

    public System.Action<int, bool> OnOmenEnable { get; set; }

    public void Init(IGameMainDataStores iGMDS)
    {
        CreateAreas(iGMDS, Players(iGMDS), GameConstants.SkillType.TsubakiInvide, GameConstants.AreaEffectType.Attack, Vector3.zero, radius);
        omens = new Coroutine[areas.Length];
    }

    public void Activate(int actEntryNumber, IPlayerSkill playerSkill)
    {
        if (actEntryNumber < 0 || actEntryNumber >= areas.Length) return;
        var body = SkillObject.Unit(gameMainDataStores, actEntryNumber)?.Rigidbody;
        if (body == null) return;
        Deactivate(actEntryNumber);
        omens[actEntryNumber] = StartCoroutine(omen(actEntryNumber, body.position, body.transform.forward, Duration(playerSkill)));
    }

    public void Deactivate(int actEntryNumber)
    {
        if (actEntryNumber < 0 || actEntryNumber >= areas.Length) return;
        if (omens[actEntryNumber] != null)
        {
            StopCoroutine(omens[actEntryNumber]);
            omens[actEntryNumber] = null;
            OnOmenEnable?.Invoke(actEntryNumber, false);
        }
        EndOf(actEntryNumber);
    }

    IEnumerator omen(int actEntryNumber, Vector3 position, Vector3 forward, float time)
    {
        OnOmenEnable?.Invoke(actEntryNumber, true);
        yield return new WaitForSeconds(omenTime);
        omens[actEntryNumber] = null;
        OnOmenEnable?.Invoke(actEntryNumber, false);
        areas[actEntryNumber].Begin(actEntryNumber, position, forward, time);
    }
}
