using System;
using System.Collections.Generic;
using System.Linq;

namespace ChaseGame
{
	/// <summary>
	/// マスタ：坂様塔専用ゲームルール データ
	/// </summary>
	[Serializable]
	public class SakasamaTowerParam
	{
		/// <summary>
		/// 必要守護星個数を変化させる条件
		/// </summary>
		public enum TYPE
		{
			/// <summary>
			/// 特殊ルール無し
			/// </summary>
			NONE = 0,
			/// <summary>
			/// 敵のたま初期有効化
			/// </summary>
			ENEMY_GET_START_CHARGE_BONUS = 1,
			/// <summary>
			/// 特定イベント、例.情報の祠文字出現での勝利条件増加
			/// </summary>
			CLEAR_NEED_BY_ENEMY_LESS_THAN_SCORE = 2,
			/// <summary>
			/// 自チームのたまステータス加算減衰
			/// </summary>
			FRIENDS_CHARGE_SCORE_DECREASE_CONTINUOUS = 3,
			/// <summary>
			/// 敵チームのたまステータス加算
			/// </summary>
			ENEMY_CHARGE_SCORE_INCREASE_CONTINUOUS = 4,
			/// <summary>
			/// 明鏡試合用
			/// </summary>
			CLEAR_NEED_BY_ONE_CHANCE = 5,
			/// <summary>
			/// 再配達試試合用
			/// </summary>
			CHANGE_MAX_TAMASHII_COUNT = 6,
			/// <summary>
			/// 天中試合用
			/// </summary>
			ALL_CHARGE_CONVERT_RATE = 7,
			/// <summary>
			/// Values from here on are stored as ints in ruleType, so the existing numbers must not
			/// be changed or reused.
			/// </summary>
			ALL_CHARGE_SPEED_RATE = 8,
			CLEAR_NEED_BY_REMAIN_TIME = 9,
			BLOCK_FRIENDS_SKILL = 10,
			BLOCK_FRIENDS_ABILITY = 11,
			BLOCK_FRIENDS_ITEM = 12,
			BLOCK_FRIENDS_MINIMAP = 13,
			FRIENDS_DASH_COST_RATE = 14,
			ENEMY_DASH_COST_RATE = 15,
			FRIENDS_DASH_RECHARGE_RATE = 16,
			ENEMY_DASH_RECHARGE_RATE = 17,
			FRIENDS_SKILL_GAUGE_CHARGE_RATE = 18,
			ENEMY_SKILL_GAUGE_CHARGE_RATE = 19,
			ALL_SKILL_GAUGE_CHARGE_RATE = 20,
			ALL_MOVE_SPEED_RATE = 21,
			ALL_HIGH_JUMP = 22,
			FRIENDS_CHARGE_ADJUST_MAX_RATE = 23,
			ENEMY_CHARGE_ADJUST_MAX_RATE = 24,
			FRIENDS_CHARGE_ADJUST_MIN_RATE = 25,
			ENEMY_CHARGE_ADJUST_MIN_RATE = 26,
			FRIENDS_CHARGE_ADJUST_MEMBER_MAX_RATE = 27,
			FRIENDS_CHARGE_ADJUST_MEMBER_MIN_RATE = 28,
			FRIENDS_GET_KEYPOWER_RATE = 29,
			BLOCK_JUMP_ALL_MEMBER = 30,
			BLOCK_SLIDING_ALL_MEMBER = 31,
			HEAVY_WEIGHT_ALL_MEMBER = 32,
			BLOCK_SHUTTER_ACTION = 33,
			CLEAR_NEED_BY_ROLE_CHANGE = 34,
			CLEAR_NEED_BY_DOWN_MEMBER = 35,
			CLEAR_NEDD_BY_CHARGE_RATE = 36,
			CLEAR_NEED_BY_HIT_SHUTTER_ACTION = 37,
			CLEAR_NEED_BY_CHAIN_COUNT = 38,
			NO_RESET_KEY_POWER_ON_ROLE_CHANGE = 39,
			WHEN_USE_UP_DASH_GAGE_TO_STUN = 40,
			CHARGE_NEED_BY_KEY_POWER_ONE = 41,
			BLOCK_CANCEL_KEY_POWER_CHARGE = 42,
			ALL_MOON_JUMP = 43,
			BLOCK_RESPAWN = 44,
			FRIENDS_USER_ONLY = 45,
			FRIENDS_CHARGE_CONVERT_RATE = 46,
			FRIENDS_NOT_AFFECTED_WATER_FLOW = 47,
			ENEMY_NOT_AFFECTED_WATER_FLOW = 48,
			FRIENDS_STUN_REDUCE_KEY_POWER = 49,
			ENEMY_CHANGE_MAX_TAMASHII_COUNT = 50,
			FRIEND_MOVE_SPEED_RATE = 51,
			GAME_END_TIME = 52,
			FRIEND_GET_START_CHARGE_BONUS = 53,
			/// <summary>
			/// SPECIAL_TYPE.SOLO_ONI shares this value (54); renumbering it changes what
			/// specialMode detects.
			/// </summary>
			CHASERMODE = 54,
			MESSAGE1 = 55,
			MESSAGE2 = 56,
		}

		/// <summary>
		/// 特殊モード種別
		/// </summary>
		public enum SPECIAL_TYPE
		{
			/// <summary>
			/// なし
			/// </summary>
			NONE = 0,
			/// <summary>
			/// ソロ鬼
			/// </summary>
			SOLO_ONI = (int) TYPE.CHASERMODE
		}

		/// <summary>
		/// 外壁的な形状
		/// </summary>
		public enum TOWER_WAKU_TYPE
		{
			/// <summary>
			/// 超形状
			/// </summary>
			FIRST = 1,
			/// <summary>
			/// XIV形状
			/// </summary>
			SECOND = 2,
		}

		/// <summary>
		/// ID
		/// </summary>
		public int id;
		/// <summary>
		/// 塔ID
		/// </summary>
		public int towerID;
		/// <summary>
		/// 塔名
		/// </summary>
		public string towerName;
		/// <summary>
		/// 形状種別
		/// </summary>
		public int towerWakuType;
		/// <summary>
		/// 階層番号
		/// </summary>
		public int floorNumber;
		/// <summary>
		/// 星ID
		/// </summary>
		public List<string> stageID;
		/// <summary>
		/// 報酬ID
		/// </summary>
		public string rewardID;
		/// <summary>
		/// 難易度レベル
		/// </summary>
		public int difficultyLevel;
		/// <summary>
		/// 敵CPUレベル
		/// 天中階専用
		/// </summary>
		public int enemyCPULevel;
		/// <summary>
		/// 味方CPUレベル
		/// 天中階専用
		/// </summary>
		public int friendCPULevel;
		/// <summary>
		/// 敵CPUセット
		/// 再配達階専用
		/// </summary>
		public string enemySet;
		/// <summary>
		/// 追いかける試合かのフラグ
		/// </summary>
		public bool isChaser;
		/// <summary>
		/// 特殊ルール
		/// </summary>
		public int[] ruleType;
		/// <summary>
		/// 有効ルール
		/// </summary>
		public bool[] isOpenRule;
		/// <summary>
		/// 特殊ルール用の数値
		/// </summary>
		public float[] ruleValue;
		/// <summary>
		/// 特殊ルールの説明文１
		/// </summary>
		public string[] ruleInfo;

		/// <summary>
		/// ルールの特定の種別を確認
		/// </summary>
		public SPECIAL_TYPE specialMode
		{
			// Scans ruleType for the value 54 shared with TYPE.CHASERMODE; isOpenRule is not
			// checked, so any listed entry counts.
			get
			{
				if (ruleType.Contains((int) SPECIAL_TYPE.SOLO_ONI))
					return SPECIAL_TYPE.SOLO_ONI;
				// No special mode when 54 is absent.
				return SPECIAL_TYPE.NONE;
			}
		}
	}
}
