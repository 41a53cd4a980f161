using System;
using System.Linq;

namespace ChaseGame
{
	/// <summary>
	/// エモートデータモデル
	/// </summary>
	[Serializable]
	public class EmoteParam
	{
		/// <summary>
		/// 識別番号
		/// </summary>
		public int id;
		/// <summary>
		/// ゲーム内で使用するアイコンのパス
		/// </summary>
		public string icon_path;
		/// <summary>
		/// エモートの説明
		/// </summary>
		public string description;
		/// <summary>
		/// エモートの再生制限
		/// </summary>
		public EmotePlayType playType;
		/// <summary>
		/// 所持確認を無視してエモートを使用可能にするか
		/// </summary>
		public bool is_default;
	}

	/// <summary>
	/// エモートデータモデル.
	/// </summary>
	public class EmoteModel : MasterModelBase<EmoteParam>
	{
		/// <summary>
		/// Falls back to the NONE_EMOTE_ID row when the id is unknown; returns null only if that
		/// row is missing too.
		/// </summary>
		public EmoteParam GetEmoteData( int emoteID )
		{
			//指定のIDが無ければNONE_EMOTE_IDのデータを返す
			EmoteParam getModel = param.FirstOrDefault( x => x.id == emoteID );
			if( null == getModel )
			{
				getModel = param.FirstOrDefault( x => x.id == NONE_EMOTE_ID );
			}
			return getModel;
		}

		/// <summary>
		/// Id of the fallback emote returned for unknown ids.
		/// </summary>
		public const int NONE_EMOTE_ID = 1;
	}
}
