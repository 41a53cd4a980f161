/*
 * Extends an ability data set with requirement-judging state: flags, remaining effect time, int
 * and float judge parameters, and a function that judges the timing requirement.
 */
using System;
using System.Collections.Generic;
public interface IJudgeAbilityDataSet : IAbilityDataSet
{
	bool CorrectRequirement { get; set; }
	bool IsTimingRequirementCollected { get; set; }	// 許可条件のフラグを計算対象としたか
	float EffectRemainTime { get; set; }
    List<int> JudgeParamIntList { get; set; }	// 許可条件の判定パラメータ
	List<float> JudgeParamFloatList { get; set; }	// 許可条件の判定パラメータ
	Func<int, IJudgeAbilityDataSet, bool> JudgeTimingRequirementFunc { get; }
	ChaseGame.GameConstants.AbilitySetPosition ParentAbilitySetPos { get; } // 親は尻尾特性固定
}
