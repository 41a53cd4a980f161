/*
 * Holds medal rows with a name, info text, experience awarded and texture name, found by medal id.
 */
using ChaseGame;
using System;
using System.Linq;

namespace ChaseGame
{
	/// <summary>
	/// メダルデータテーブルのデータ
	/// </summary>
	[Serializable]
	public class MedalDataParam
	{
		public string medalID;
		public string name; //名前
		public string infoText; //説明文
		public int exp; // 獲得経験値ポイント
		public string textureName;
	}

	/// <summary>
	/// メダルテーブルマスタ
	/// </summary>
	public class MedalDataModel : MasterModelBase<MedalDataParam>
	{
		public MedalDataParam GetMedalData(string medalID)
		{
			// Returns null when no medal has this id.
			return param.FirstOrDefault(x => x.medalID == medalID);
		}
	}
}
