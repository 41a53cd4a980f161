using System;
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame
{
	/// <summary>
	/// 称号ミッションデータテーブルのデータ
	/// </summary>
	[Serializable]
	public class MissionParam
	{
		public enum MISSION_TYPE
		{
			/// <summary>
			/// 設定なし
			/// </summary>
			NONE = 0,
			/// <summary>
			/// チュートリアルをプレイ
			/// </summary>
			PLAY_TUTORIAL = 1,
			/// <summary>
			/// 練習試合をプレイ
			/// </summary>
			PLAY_PRACTICE = 2,
			/// <summary>
			/// 鍵使用回数
			/// </summary>
			GET_KEYPOWER = 3,
			/// <summary>
			/// たまパワー貯め
			/// </summary>
			CHARGE_POWER = 4,
			/// <summary>
			/// アイテム使用回数
			/// </summary>
			USE_ITEM = 5,
			/// <summary>
			/// 脱出回数
			/// </summary>
			GO_EXIT = 6,
			/// <summary>
			/// 鬼を倒した回数
			/// </summary>
			KILL_ENEMY = 7,
			/// <summary>
			/// スペシャル使用回数
			/// </summary>
			USE_SKILL = 8,
			/// <summary>
			/// スペシャル変更回数
			/// </summary>
			SWITCH_SKILL = 9,
			/// <summary>
			/// 会話使用回数
			/// </summary>
			USE_CHAT = 10,
			/// <summary>
			/// シャッター使用回数
			/// </summary>
			USE_SHUTTER = 11,
			/// <summary>
			/// 移動ポイント使用回数
			/// </summary>
			USE_JUMPPOINT = 12,
			/// <summary>
			/// ワープポイント使用回数
			/// </summary>
			USE_WARPPOINT = 13,
			/// <summary>
			/// 全国対戦試合数
			/// </summary>
			PLAY_ZENKOKU = 14,
			/// <summary>
			/// レベルアップ
			/// </summary>
			CHARACTER_LEVELUP = 15,
			/// <summary>
			/// 称号取得数
			/// </summary>
			CHANGE_SKILL = 16,
			/// <summary>
			/// 称号称号任意変更回数
			/// </summary>
			CHANGE_SHOGO = 17,
			/// <summary>
			/// 着せ替え変更回数
			/// </summary>
			CHANGE_DRES = 18,
			/// <summary>
			/// Cランク以下に５回連続負け
			/// </summary>
			OVER_C_NEGATIVE = 19,
			/// <summary>
			/// Bランク以下に５回連続負け
			/// </summary>
			OVER_B_NEGATIVE = 20
		}

		public int titleId;
		public int missionId;
		public string missionName;
		/// <summary>
		/// This type decides which in-game action adds to the mission counter.
		/// </summary>
		public MISSION_TYPE type; // ①プレイしているゲームで該当タイップの処理をしたら、該当称号取得判定に加算する
		/// <summary>
		/// Target value; the mission counts as cleared once the progress is at least this.
		/// </summary>
		public int count;
		public string path;// UI表示用
	}

	/// <summary>
	/// 称号ミッションテーブルマスタ
	/// </summary>
	public class MissionModel : MasterModelBase<MissionParam>
	{
		/// <summary>
		/// 称号に属するミッション一覧
		/// </summary>
		public List<MissionParam> GetMissionList(int titleId)
		{
			// Returns a new list in table order; empty when the title has no missions.
			return param.Where(x => x.titleId == titleId).ToList();
		}

		/// <summary>
		/// 称号に属するミッション数
		/// </summary>
		public int GetMissionListCount(int titleId)
		{
			// Same filter as GetMissionList, so the two always agree.
			return param.Where(x => x.titleId == titleId).ToList().Count;
		}

		/// <summary>
		/// 称号とミッションIDからミッションデータ取得
		/// </summary>
		public MissionParam GetMissionData(int titleId, int missionId)
		{
			// Returns null when the pair is unknown.
			return param.FirstOrDefault(x => x.titleId == titleId && x.missionId == missionId);
		}

		/// <summary>
		/// 称号とミッションIDからミッション種別を取得
		/// </summary>
		public MissionParam.MISSION_TYPE GetMissionType(int titleId, int missionId)
		{
			// The title and mission pair must exist, since the result is read without a null
			// check.
			var data = GetMissionData(titleId, missionId);
			return data.type;
		}

		/// <summary>
		/// 称号とミッションIDからカウントをもとにクリア判定
		/// </summary>
		public bool IsClearMission(int titleId, int missionId, int count)
		{
			var data = param.FirstOrDefault(x => x.titleId == titleId && x.missionId == missionId);
			// An unknown mission never counts as cleared.
			if (data == null) { return false; }
			// Clears at or above the target, so a target of 0 is cleared at once.
			return (data.count <= count);
		}
		
		/// <summary>
		/// /たまパワー　10で除算して％にして　ほかは回など
		/// </summary>
		public int ConvertRate(MissionParam.MISSION_TYPE type,int count)
		{
			// CHARGE_POWER is stored in tenths of a percent; integer division drops the remainder,
			// e.g. 755 gives 75.
			switch (type)
			{
				case MissionParam.MISSION_TYPE.CHARGE_POWER:
					return count / 10;
				default:
					return count;
			}
		}

		/// <summary>
		/// /たまパワー　除算を％にして　ほかは回など
		/// </summary>
		public string GetUnit(MissionParam.MISSION_TYPE type)
		{
			// The unit label must match the scaling ConvertRate applies to the same type.
			switch (type)
			{
				case MissionParam.MISSION_TYPE.CHARGE_POWER:
					return "％";
				case MissionParam.MISSION_TYPE.USE_CHAT:
					return "試合";
				default:
					return "回";
			}
		}
	}
}
