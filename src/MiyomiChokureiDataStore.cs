using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The chokurei on each target (index = entry number): Activate puts it on every target in the list at once
/// (OnSkillActivate with the target's collider), and it comes off (OnSkillDeactivate) after time, when the
/// target goes down, or at a role change.
/// </summary>
public class MiyomiChokureiDataStore : MonoBehaviour, IMiyomiChokureiDataStore
{
    // Plain value (nothing in the code gives it): the chokurei stays on a target 5 s.
    [SerializeField] float time = 5f;
    IGameMainDataStores gameMainDataStores;
    Coroutine[] effects = new Coroutine[0];
    Collider[] colliders = new Collider[0];

    public event Action<Collider, int, int> OnSkillActivate;
    public event Action<Collider> OnSkillDeactivate;

    public void Init(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        RoleChange();
        effects = new Coroutine[iGMDS.BattleTeamStore.Members.Length];
        colliders = new Collider[effects.Length];
    }

    public void Activate(int entryNumber, int skillLevel, BattleTeamDefs.EntryTeam team, List<int> targetList)
    {
        foreach (var target in targetList)
        {
            var col = SkillObject.Unit(gameMainDataStores, target)?.CurrentCollider;
            if (col == null || target < 0 || target >= effects.Length) continue;
            Down(target);
            colliders[target] = col;
            effects[target] = StartCoroutine(effect(target));
            OnSkillActivate?.Invoke(col, entryNumber, skillLevel);
        }
    }

    /// <summary>Takes the chokurei off the entry number.</summary>
    public void Down(int entryNumber)
    {
        if (entryNumber < 0 || entryNumber >= effects.Length || effects[entryNumber] == null) return;
        StopCoroutine(effects[entryNumber]);
        off(entryNumber);
    }

    public void RoleChange()
    {
        for (int i = 0; i < effects.Length; i++) Down(i);
    }

    IEnumerator effect(int entryNumber)
    {
        yield return new WaitForSeconds(time);
        off(entryNumber);
    }

    void off(int entryNumber)
    {
        effects[entryNumber] = null;
        var col = colliders[entryNumber];
        colliders[entryNumber] = null;
        OnSkillDeactivate?.Invoke(col);
    }
}
