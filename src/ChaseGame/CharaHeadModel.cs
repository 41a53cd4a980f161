/*
 * Holds the table that maps a head item and a character to prefab hints, with one lookup that
 * prefers a character-specific row over a shared one.
 */
using System;
using UnityEngine;

namespace ChaseGame
{
	/// <summary>
	/// キャラ着ぐるみテーブルのデータ
	/// </summary>
	[Serializable]
	public class CharaHeadParam
	{
		public string itemId;    // 着ぐるみ : 種別１ マスタ（CharaHeadAccModel）参照
		public int charaId;      // 着ぐるみ : 種別２
		public string prefabHint;// 着ぐるみ : PREFABヒント
		public CharaHeadParam() {
			itemId = "";
			charaId = 0;
			prefabHint = "";
		}
	}

	/// <summary>
	/// キャラ着ぐるみテーブルマスタ
	/// </summary>
	public class CharaHeadModel : MasterModelBase<CharaHeadParam>{

		public CharaHeadParam FindById( string itemId, int charaId ) {
			var list = param.FindAll(delegate( CharaHeadParam _item ) {
				if( _item.itemId == itemId ) {
					if( _item.charaId == 0 || _item.charaId == charaId ) {
						return true;
					}
				}
				return false;
			});
			if(list == null || list.Count == 0) {
				return null;
			}

			// Rows with charaId 0 match any character. The first match is kept unless a later row
			// matches charaId exactly, and the last such row wins; for example, rows (0, 5) looked
			// up for character 5 return the 5 row.
			var result = list[0];
			for( int i = 1; i < list.Count; i++ ) {
				if( list[i].charaId == charaId ) {
					result = list[i];
				}
			}

			return result;
		}
	}
}
