/*
 * Holds the reward for each title and, for overall titles, the list of titles already cleared;
 * each lookup takes the first row with the given titleId.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame
{
	/// <summary>
	/// 称号ミッションタイプデータテーブルのデータ
	/// </summary>
	[Serializable]
	public class MissionRewardParam
	{
		public int titleId;
		public string titleName;
		public List<int> clearedTitle;// 総合評価称号の場合、この配列に登録された称号を取得していています
		public string reward;
		public int rewardCount;
	}

	/// <summary>
	/// 称号ミッション報酬テーブルマスタ
	/// </summary>
	public class MissionRewardModel : MasterModelBase<MissionRewardParam>
	{
		/// <summary>
		/// タイトルから報酬名をもらう
		/// </summary>
		public string GetMissionReward(int titleId)
		{
			var data = param.FirstOrDefault(x => x.titleId == titleId);
			// An unknown title gives a null reward name.
			if (data == null) { return null ; }
			return data.reward;
		}

		/// <summary>
		/// チャットの場合はタイトルからパラメータをもらう
		/// </summary>
		public MissionRewardParam GetMissionRewardParam(int titleId)
		{
			return param.FirstOrDefault(x => x.titleId == titleId);
		}

		/// <summary>
		/// 総合評価の場合はタイトルから取得済称号をもらう
		/// </summary>
		public List<int> GetClearedTitle(int titleId)
		{
			var data = param.FirstOrDefault(x => x.titleId == titleId);
			// An unknown title gives a new empty list rather than null; a known title returns the
			// row's own list, so changing it changes the table.
			if (data == null) { return new List<int>(); }
			return data.clearedTitle;
		}
	}
}
