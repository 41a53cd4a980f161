/*
 * Defines the equip rule for each series of other accessories, with role and character checks, and
 * a model that finds a rule by seriesId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ChaseGame
{
	/// <summary>
	/// キャラ装備その他マスタ
	/// </summary>
	[Serializable]
	public class CharaOthersEquipParam
	{
		public string seriesId;
		public CharaEquipRole hitoOni;
		public List<int> equipCharacterList;
		public CharaOthersEquipParam () {
			seriesId = "";
			hitoOni = CharaEquipRole.Invalid;
			equipCharacterList = new List<int>();
		}
		/// <summary>
		/// A 0 in the list marks the series as equippable by every character.
		/// </summary>
		public bool isEquipChara ( int charaID ) { return equipCharacterList.Contains(charaID) || equipCharacterList.Contains(0); }
		/// <summary>
		/// A Common rule passes any role check.
		/// </summary>
		public bool isEquipRole ( CharaEquipRole role ) { return hitoOni == role || hitoOni == CharaEquipRole.Common; }
	}
	

	/// <summary>
	/// キャラ装備その他データモデル.
	/// </summary>
	public class CharaOthersEquipModel : MasterModelBase<CharaOthersEquipParam>
	{

		public CharaOthersEquipParam Find( string seriesId ) {

			return param.Find(delegate( CharaOthersEquipParam _item ) {
				return _item.seriesId == seriesId;
			});
		}

	}

}
