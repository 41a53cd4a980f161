/*
 * Filters the head-accessory master to rows the player holds and a character may equip. Each
 * filter checks possession by row id first, then finds the equip rule by seriesId, dropping rows
 * that have no rule; the role overloads also match the rule's hitoOni to the role. The New
 * variants narrow those results to ids still flagged new, and every result is lazy, so it is read
 * only when enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame
{
	/// <summary>
	/// キャラ着ぐるみマスタ
	/// </summary>
	public class CharaHeadAccModel : MasterModelBase<CharaHeadAccParam>
	{

		/// <summary>
		/// Returns the first row whose id matches, or null when none does.
		/// </summary>
		public CharaHeadAccParam FindById ( string id ) {
			return param.Find(delegate( CharaHeadAccParam _item ) {
				return _item.id == id;
			});
		}

		public List<CharaHeadAccParam> FindBySeriesId ( string seriesId ) {
			return param.FindAll(delegate( CharaHeadAccParam _item ) {
				return _item.seriesId == seriesId;
			});
		}

		/// <summary>
		/// 所持してキャラ装備可能アクセサリ条件に一致する
		/// </summary>
		public IEnumerable<CharaHeadAccParam> WherePossession ( CharaHeadAccEquipModel equip, UserPossessionData data, int charaID ) {
			return param.Where(x => data.GetAccessaryPossession(x.id)).Where(x => {
				var equipment = equip.Find(x.seriesId);
				return (equipment != null) && equipment.isEquipChara(charaID);
			});
		}

		public IEnumerable<CharaHeadAccParam> WherePossession ( CharaHeadAccEquipModel equip, UserPossessionData data, int charaID, GameConstants.Role role ) {
			return param.Where(x => data.GetAccessaryPossession(x.id)).Where(x => {
				var equipment = equip.Find(x.seriesId);
				if ( equipment != null ) {
					// Hito rules fit only the Getter role, Oni rules only Chaser, and Common rules
					// either; a rule failing this returns false before the character is checked.
					if ( (equipment.hitoOni == CharaEquipRole.Hito && role == GameConstants.Role.Getter) ||
						(equipment.hitoOni == CharaEquipRole.Oni && role == GameConstants.Role.Chaser) ||
						equipment.hitoOni == CharaEquipRole.Common ) {
						return equipment.isEquipChara(charaID);
					}
				}
				return false;
			});
		}

		/// <summary>
		/// 未確認のアクセサリー
		/// </summary>
		public IEnumerable<CharaHeadAccParam> WhereNewPossession ( CharaHeadAccEquipModel equip, UserPossessionData data, int charaID ) {
			return WherePossession(equip, data, charaID).Where(x => data.IsAccessaryNew(x.id));
		}

		public IEnumerable<CharaHeadAccParam> WhereNewPossession ( CharaHeadAccEquipModel equip, UserPossessionData data, int charaID, GameConstants.Role role ) {
			return WherePossession(equip, data, charaID, role).Where(x => data.IsAccessaryNew(x.id));
		}
	}
}
