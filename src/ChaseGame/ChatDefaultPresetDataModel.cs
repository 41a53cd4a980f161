using System;
using UnityEngine;

namespace ChaseGame
{
	/// <summary>
	/// チャットマスタ
	/// キャラごとのチャット全種
	/// </summary>
	[Serializable]
	public class ChatDefaultPresetDataParam
	{
		/// <summary>
		/// キャラクターID
		/// </summary>
		public int charaID;
		/// <summary>
		/// 逃役追役の区別
		/// </summary>
		public GameConstants.Role role;
		/// <summary>
		/// プリセットの番号
		/// </summary>
		public byte index;
		/// <summary>
		/// チャットのカテゴリ
		/// </summary>
		public GameConstants.ChatCategory category;
	}

	/// <summary>
	/// チャットデータモデル.
	/// </summary>
	public class ChatDefaultPresetDataModel : MasterModelBase<ChatDefaultPresetDataParam>
	{
		/// <summary>
		/// index is compared after widening the byte field, so values above 255 never match.
		/// </summary>
		public ChatDefaultPresetDataParam Find(int charaID, GameConstants.Role role, int index)
		{
			return param.Find(delegate (ChatDefaultPresetDataParam _item)
			{ return (_item.charaID == charaID) && (_item.role == role) && (_item.index == index); });
		}
	}
}
