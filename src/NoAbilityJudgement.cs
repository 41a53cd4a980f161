/*
 * Implements the ability judgement with no abilities: both effect checks mark every list entry
 * false, every requirement judge returns false, and applying or updating effects does nothing.
 */
using System.Collections.Generic;
using ChaseGame;
using System;

public class NoAbilityJudgement : IAbilityJudgement
{
    public void CheckEnableEffect(int entryNumber, IJudgeAbilityDataSet abilityDataSet, List<bool> targetList)
    {
        // A null list is left alone; an existing list keeps its length and only has its values
        // overwritten.
        if (targetList == null) { return; }
        for (int i = 0; i < targetList.Count; i++)
        {
            targetList[i] = false;
        }
    }

    public void CheckExistLastingEffect(int entryNumber, IJudgeAbilityDataSet abilityDataSet, List<bool> targetList)
    {
        if (targetList == null) { return; }
        for (int i = 0; i < targetList.Count; i++)
        {
            targetList[i] = false;
        }
    }

    public Func<int, IJudgeAbilityDataSet, bool> GetJudgeFunc(GameConstants.AbilityRequirement requirement)
    {
        // The requirement is ignored, so every requirement gets the same always-false function.
        return (int x, IJudgeAbilityDataSet y) =>
        {
            return false;
        };
    }

    public void ApplyEffect(int actor, int target, IAbilityDataSet param, bool enable) {}
    public void UpdateEffect(int actor, IAbilityDataSet param) {}
}
