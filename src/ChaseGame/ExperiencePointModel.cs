/*
 * Maps each level to its total experience points.
 */
using System;
using UnityEngine;

namespace ChaseGame
{
	/// <summary>
	/// 合計経験値ポイントクラス
	/// </summary>
	[Serializable]
	public class ExperiencePointParam
	{
		public int level;
		public int experiencePoint;
	}

	/// <summary>
	/// プレイヤーモデル.
	/// </summary>
	public class ExperiencePointModel : MasterModelBase<ExperiencePointParam> {

		public int GetExperiencePoint(int level)
		{
			// Reads by position, not by the level field: level 1 reads param[0], so the rows must
			// be stored in order starting from level 1.
			return param[level-1].experiencePoint;
		}

	}
}
