/*
 * Ability condition checks: GetJudgeFunc maps a requirement to a predicate over an entry number
 * and data set, and the two Check methods fill the given bool lists.
 */
using System;
using System.Collections.Generic;
using ChaseGame;

public interface IAbilityJudgement
{
	Func<int, IJudgeAbilityDataSet, bool> GetJudgeFunc(GameConstants.AbilityRequirement requirement);
	void CheckEnableEffect(int entryNumber, IJudgeAbilityDataSet abilityDataSet, List<bool> targetPlayerList);
	void CheckExistLastingEffect(int entryNumber, IJudgeAbilityDataSet abilityDataSet, List<bool> targetList);
}
