/*
 * Holds rows of control data for a gimmick: a pattern, speed, position, shake repeat and width,
 * and two LED playback flags; the model adds no lookups.
 */
using System;
using UnityEngine;

namespace ChaseGame
{
	/// <summary>
	/// マスタ：ギミック用制御データ
	/// </summary>
	[Serializable]
	public class GimmickControlDataParam
	{
		public string m_pattern;
		public short m_speed;
		public short m_position;
		public int m_shakeRepeat;
		public short m_shakeWidth;
		public bool m_playLedSameTime;
		public bool m_forcePlayLed;
	}

	/// <summary>
	/// ギミック用制御データ
	/// </summary>
	public class GimmickControlDataModel : MasterModelBase<GimmickControlDataParam>
	{
	}
}
