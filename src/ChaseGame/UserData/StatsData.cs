/*
 * Defines per-character, per-stage play statistics and loads them into a dictionary keyed by slot.
 * Saves up to version 230704 held every stage in one JSON grouped by stage. StatsDataUpdater
 * flattens them into one CharaStats per stage and character, keyed by MakeKey, plus a StatsNoSlot
 * under "noSlot". Saves up to 230728 hold one CharaStats per slot and are keyed by the slot name
 * the caller passes. Newer versions throw.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using ChaseGame.Utility;


namespace ChaseGame.UserData
{
	[Serializable]
	public class IntIdCount {
		public int id;
		public long count;
	}

	[Serializable]
	public class StringIdCount
	{
		public string id;
		public long count;
	}

	////////////////////////////////////////////////////////////////////////////
	// 統計データ
	////////////////////////////////////////////////////////////////////////////
	[Serializable]
	public class StatsBase {
	}

	[Serializable]
	public class StatsNoSlot : StatsBase {
	}

	[Serializable]
	public class CharaStats : StatsBase {
		public int chara_id;
		public string stage_id;
		
		//---------------
		//  統計項目
		//---------------
		public long play;
		public long win;
		public long lose;
		public long draw;
		public long mvp;
		public long kill;
		public long assistKill;
		public long down; //落下死
		public long keypower_get; //キーパワー回収
		public long chain; //累計チェイン
		public long max_chain; //累計最大チェイン
		public long shutter_destroy; //シャッター破壊
		public long shutter_attack; //シャッター経由で逃走者バフ破壊
		public long one_turn_3kill; //1ターンに3人以上キル
		public long escape_block; //残りHP0で防いだ数
		public long all_same_chara_match; //全員同キャラ対戦
		public long chat_battle; // バトル中チャット
		public long chat; // タイトルからチャット
		public long warp; // ワープ使用回数
		public long jump_point; // ジャンプ台回数
		public long skill; // スキル使用回数
		public long ability; // アビリティ使用回数
		public long runDistance;
		public float dangerPoint = 0; //危険度
		public List<StringIdCount > medal = new List<StringIdCount >();
	}

	[Serializable]
	public class StageStats
	{
		public string stage_id;
		public List<CharaStats> chara = new List<CharaStats>();
	}

	[Serializable]
	public class StatsData230704
	{
		/// <summary>
		/// 統計データバージョン
		/// 更新したら更新日時を設定する。 e.g. 211130
		/// </summary>
		public const int Version = 230704;

		/// <summary>
		/// ステージ別統計
		/// </summary>
		public List<StageStats> stage_stats = new List<StageStats>();
	}

	/// <summary>
	/// 統計データ
	/// </summary>
	public class StatsData
	{
		/// <summary>
		/// 統計データバージョン
		/// 更新したら更新日時を設定する。 e.g. 211130
		/// </summary>
		public const int Version = 230728;

		/// <summary>
		/// メダルのハッシュのキーを返します。
		/// </summary>
		/// <param name="stage"></param>
		/// <param name="chara"></param>
		/// <returns></returns>
		public static string MakeKey(string stage, int chara)
		{
			// Joins stage and character with an underscore. For example, stage "s1" and chara 7
			// give "s1_7".
			return $"{stage}_{chara}";
		}
		
	}

	public static class StatsDataUpdater {
		/// <summary>
		/// The shape of the result depends on the version: an old save yields one entry per stage
		/// and character plus "noSlot", and a newer save yields exactly one entry.
		/// </summary>
		public static Dictionary<string,StatsBase> Update(int version, string slot, string json) {

			var ret = new Dictionary<string,StatsBase>();

			if (version <= 230704) {
				var data = JsonUtility.FromJson<StatsData230704>(json);
				foreach (var s in data.stage_stats)
				{
					foreach (var a in s.chara)
					{
						// The flattened record keeps its stage id, since it is no longer nested
						// under a StageStats. A repeated stage and character pair makes Add throw.
						a.stage_id = s.stage_id;
						ret.Add(StatsData.MakeKey(s.stage_id,a.chara_id),a);
					}
				}
				ret.Add("noSlot",new StatsNoSlot());
			} else if (version <= 230728) {
				// The slot argument is used only on this path, and older saves ignore it.
				ret.Add(slot, JsonUtility.FromJson<CharaStats>(json));
			} else {
				throw new UserDataNotSupportException($"StatsDataUpdater not support version {version}");
			}

			return ret;
		}
	}
}
