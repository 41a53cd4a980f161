/*
 * Holds the master table of other accessories and filters it to entries the player holds and a
 * character can equip. Each filter checks possession by id, then finds the CharaOthersEquipModel
 * rule by seriesId; that rule's isEquipChara accepts the character when its list holds the
 * character's id or 0. The role overloads also require the rule's hitoOni to suit the role, and
 * the New variants keep only ids that the possession data still marks new.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;

namespace ChaseGame
{
	/// <summary>
	/// キャラ飾りその他マスタデータ
	/// </summary>
	[Serializable]
	public class CharaOthersParam
	{
		public string id;	    	// マスタ参照キー
		public string seriesId;		// 連番ならびIDになる
		public string name;			// アイテム名
		public string phonetic;		// よみがな
		public string explain;		// 説明文
		public CharaOthersCategoty category;	// その他種別
		public string attach;		// 付随箇所（マスタ参照キー）
		public string prefabHint;	// PREFABヒント
		public SpecialEffect effect; // 特殊効果種別
		public string effectParam;	// 特殊効果パラメータ
		public bool enable;			// 使用可能か
		public bool isDefault;	// キャラ購入時に付属するか
		/// <summary>
		/// An empty string marks effectParam as unused; the constructor also defaults effect to
		/// NORMAL.
		/// </summary>
		public const string EFFECT_PARAM_NONE = ""; // 特殊効果パラメーターの未使用時の値

		public CharaOthersParam() {
			id = "";
			seriesId = "";
			name = "unknown";
			phonetic = "unknown";
			explain = "";
			category = CharaOthersCategoty.Invalid;
			attach = "";
			prefabHint = "";
			effect = SpecialEffect.NORMAL;
			effectParam = EFFECT_PARAM_NONE;
			enable = false;
			isDefault = false;
		}
	}

	/// <summary>
	/// その他データモデル.
	/// </summary>
	public class CharaOthersModel : MasterModelBase<CharaOthersParam>
	{

		/// <summary>
		/// Returns the first entry whose id matches, or null when none does.
		/// </summary>
		public CharaOthersParam FindById(string id) {
			return param.Find(delegate(CharaOthersParam _item) {
				return _item.id == id;
			});
		}
		
		public List<CharaOthersParam> FindBySeriesId(string seriesId) {
			return param.FindAll
				(delegate( CharaOthersParam _item ) { return _item.seriesId == seriesId; } );
		}

		/// <summary>
		/// 所持してキャラ装備可能アクセサリ条件に一致する
		/// </summary>
		public IEnumerable<CharaOthersParam> WherePossession(
			CharaOthersEquipModel equip,
			UserPossessionData data,
			int charaID
		){
			// Possession is checked before the rule lookup, so unheld entries never reach
			// equip.Find, and an entry with no rule is dropped.
			return param
				.Where(x => data.GetAccessaryPossession(x.id))
				.Where(
					x =>
					{
						var equipment = equip.Find(x.seriesId);
						return (equipment != null) && equipment.isEquipChara(charaID);
					}
				);
		}

		public IEnumerable<CharaOthersParam> WherePossession(
			CharaOthersEquipModel equip,
			UserPossessionData data,
			int charaID,
			GameConstants.Role role
		) {
			return param
				.Where(x => data.GetAccessaryPossession(x.id))
				.Where(
					x =>
					{
						var equipment = equip.Find(x.seriesId);
						if (equipment != null) {
							// Hito suits Getter, Oni suits Chaser and Common suits both; any other
							// pairing, including an Invalid hitoOni, returns false.
							if ((equipment.hitoOni == CharaEquipRole.Hito && role == GameConstants.Role.Getter) || (equipment.hitoOni == CharaEquipRole.Oni && role == GameConstants.Role.Chaser) || equipment.hitoOni == CharaEquipRole.Common) {
								return equipment.isEquipChara(charaID);
							}
						}
						return false;
					}
				);
		}

		/// <summary>
		/// 未確認のアクセサリー
		/// </summary>
		public IEnumerable<CharaOthersParam> WhereNewPossession(
			CharaOthersEquipModel equip,
			UserPossessionData data,
			int charaID
		) {
			// Reuses the possession filter, so an entry must pass the equip check before its new
			// flag is read.
			return WherePossession(equip, data, charaID).Where(x => data.IsAccessaryNew(x.id));
		}

		public IEnumerable<CharaOthersParam> WhereNewPossession(
			CharaOthersEquipModel equip,
			UserPossessionData data,
			int charaID,
			GameConstants.Role role
		) {
			return WherePossession(equip, data, charaID, role).Where(x => data.IsAccessaryNew(x.id));
		}
	}

}
