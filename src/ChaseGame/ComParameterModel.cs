/*
 * Holds one row per computer-controlled player, giving its name, character, matching rank, think
 * levels for each behaviour, and the skill and ability ids with the levels it uses.
 */
using System;
using UnityEngine;

namespace ChaseGame
{
	/// <summary>
	/// COMパラメータ
	/// </summary>
	[Serializable]
	public class ComParameterParam
	{
		public int id;
		public string playerName;
		public int charaId;
		public GameConstants.MatchingRank matchingRank;
		public int thinkLevel;
		public int thinkHitoCollectKeyLevel;
		public int thinkHitoGotoGoalLevel;
		public int thinkOniChaseLevel;
		public int thinkOniDefenceLevel;
		public int thinkUseItemTimingLevel;
		public int thinkUseSkillTimingLevel;
		public int uniqueSkillLv;
		public int commonSkillId;
		public int commonSkillLv;
		public int ability1Id;
		public int ability1Lv;
		public int ability2Id;
		public int ability2Lv;
		public int ability3Id;
		public int ability3Lv;
	}

	/// <summary>
	/// Adds no lookups; callers read param directly.
	/// </summary>
	public class ComParameterModel : MasterModelBase<ComParameterParam>
	{
	}
}
