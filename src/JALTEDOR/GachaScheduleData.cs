using CYNEBEX;
using System;
using System.Collections.Generic;

namespace JALTEDOR
{
	/// <summary>
	/// ガチャスケジュールのデータ
	/// </summary>
	[Serializable]
	public class GachaScheduleData
	{
		public string gachaID;                 // ガチャID
		public string gachaType;               // ガチャタイプ
		public DateTimeOffset startTime;       // 開始時刻
		public DateTimeOffset endTime;         // 終了時刻
		/// <summary>
		/// Rate for the bonus items listed in omakeBaseIDs.
		/// </summary>
		public float omakeRate;                // おまけ排出率
		public List<string> omakeBaseIDs;      // おまけIDのリスト
	}
}
