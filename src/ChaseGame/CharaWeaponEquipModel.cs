/*
 * Defines which characters may equip each weapon series, and finds that rule by seriesId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChaseGame
{
	/// <summary>
	/// キャラ装備武器マスタ
	/// </summary>
	[Serializable]
	public class CharaWeaponEquipParam
	{
		public string seriesId;
		public List<int> equipCharacterList;
		public CharaWeaponEquipParam () {
			seriesId = "";
			equipCharacterList = new List<int>();
		}
		/// <summary>
		/// A 0 in equipCharacterList allows every character.
		/// </summary>
		public bool isEquipChara ( int charaID ) { return equipCharacterList.Contains(charaID) || equipCharacterList.Contains(0); }
		/// <summary>
		/// Weapons fit only the Oni role, so even Common returns false here.
		/// </summary>
		public bool isEquipRole ( CharaEquipRole role ) { return CharaEquipRole.Oni == role; }
	}
	

	/// <summary>
	/// キャラ装備武器モデル.
	/// </summary>
	public class CharaWeaponEquipModel : MasterModelBase<CharaWeaponEquipParam>
	{

		/// <summary>
		/// Returns null when no rule has this seriesId.
		/// </summary>
		public CharaWeaponEquipParam Find( string seriesId ) {

			return param.Find(delegate( CharaWeaponEquipParam _item ) {
				return _item.seriesId == seriesId;
			});
		}
	}

}
