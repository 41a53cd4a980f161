/*
 * Holds the chat master, one row per chat per character, with lookups by chat id or by character,
 * role and category. The possession filters ask the user data whether each chatID is held, then
 * match the character and optionally the role; the New variants keep only chats that the user data
 * still flags new.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ChaseGame.UserData;

namespace ChaseGame
{

	/// <summary>
	/// チャットマスタ
	/// キャラごとのチャット全種
	/// </summary>
	[Serializable]
	public class ChatDataParam
	{
		public int chatID;
		public GameConstants.ChatCategory category;
		public string name;
		public int charaID;
		public GameConstants.Role role;
		public bool isDefault;//初期解放済みかどうか
		public string callLabel;
		public string baseImagePath;
		public string textImagePath;
	}

	/// <summary>
	/// チャットデータモデル.
	/// </summary>
	public class ChatDataModel : MasterModelBase<ChatDataParam>
	{
		/// <summary>
		/// Returns the first row with this chatID, or null.
		/// </summary>
		public ChatDataParam Find(int chatID)
		{
			return param.Find(delegate (ChatDataParam _item)
			{ return _item.chatID == chatID; });
		}

		/// <summary>
		/// Returns only the first row that matches all three keys; any later matches are ignored.
		/// </summary>
		public ChatDataParam Find(int charaID, GameConstants.Role role, GameConstants.ChatCategory category)
		{
			return param.Find(
				delegate (ChatDataParam _item) {
					return _item.charaID == charaID && _item.role == role && _item.category == category;
				}
			);
		}

		public IEnumerable<ChatDataParam> WherePossession(
			UserPossessionData data,
			int charaID)
		{
			// Possession is tested before the character match, so it is queried for every row in
			// the table.
			return param.Where(x => data.GetChatPossession(x.chatID)).Where(x => x.charaID == charaID);
		}

		public IEnumerable<ChatDataParam> WherePossession(
			UserPossessionData data,
			int charaID,
			GameConstants.Role role) {
			return
				param.Where(x => data.GetChatPossession(x.chatID))
					.Where(x => x.charaID == charaID && x.role == role);
		}

		/// <summary>
		/// 未確認のチャット。
		/// </summary>
		public IEnumerable<ChatDataParam> WhereNewPossession( UserPossessionData data, int charaID ) {
			return WherePossession(data, charaID).Where(x => data.IsChatNew(x.chatID));
		}

		public IEnumerable<ChatDataParam> WhereNewPossession(
			UserPossessionData data,
			int charaID,
			GameConstants.Role role) {
			return WherePossession(data, charaID, role).Where(x => data.IsChatNew(x.chatID));
		}

	}
}
