/*
 * Holds the weapon master table and filters it to weapons the player holds and a character may
 * equip, using CharaWeaponEquipModel rules found by seriesId. Possession is read through the same
 * accessory check that the other decoration tables use, and the New variant narrows the result to
 * ids still flagged new.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame.UserData;

namespace ChaseGame
{
	/// <summary>
	/// キャラ飾り武器マスタデータ
	/// </summary>
	[Serializable]
	public class CharaWeaponParam
	{
		public string id;	    	// マスタ参照キー
		public string seriesId;		// 連番ならびIDになる
		public string name;			// アイテム名
		public string phonetic;		// よみがな
		public string explain;		// 説明文
		public string prefabHint;	// 武器 : PREFABヒント 武器のモデル
		public string prefabHint2;	// 武器 : PREFABヒント モーション各種セット
		public bool enable;			// 使用可能か
		public bool isDefault;  // キャラ購入時に付属するか
		/// <summary>
		/// The defaults leave an entry disabled and not bundled with a character until the data
		/// sets them.
		/// </summary>
		public CharaWeaponParam() {
			id = "";
			seriesId = "";
			name = "unknown";
			phonetic = "unknown";
			explain = "";
			prefabHint = "";
			prefabHint2 = "";
			enable = false;
			isDefault = false;
		}
	}

	/// <summary>
	/// 武器データモデル.
	/// </summary>
	public class CharaWeaponModel : MasterModelBase<CharaWeaponParam>
	{
		public CharaWeaponParam FindById(string id) {
			return param.Find(delegate(CharaWeaponParam _item) {
				return _item.id == id;
			});
		}
		
		public List<CharaWeaponParam> FindBySeriesId(string seriesId) {
			return param.FindAll(delegate(CharaWeaponParam _item) {
				return _item.seriesId == seriesId;
			});
		}

		/// <summary>
		/// 所持してキャラ装備可能な武器
		/// </summary>
		public IEnumerable<CharaWeaponParam> WherePossession(CharaWeaponEquipModel equip, UserPossessionData data, int charaID) {
			// Entries with no rule for their seriesId are dropped; no role test is applied here.
			return param.Where(x => data.GetAccessaryPossession(x.id)).Where(x => {
				var equipment = equip.Find(x.seriesId);
				return (equipment != null) && equipment.isEquipChara(charaID);
			});
		}

		/// <summary>
		/// 未確認の武器
		/// </summary>
		public IEnumerable<CharaWeaponParam> WhereNewPossession(CharaWeaponEquipModel equip, UserPossessionData data, int charaID) {
			// The result is lazy, so both flags are read only when it is enumerated.
			return WherePossession(equip, data, charaID).Where(x => data.IsAccessaryNew(x.id));
		}
	}

}
