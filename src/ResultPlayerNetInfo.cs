/*
 * Holds one player's result counters and converts them to compact integer forms for network
 * transfer. The Net properties mirror the plain ones, with survive time carried as an integer in
 * tenths of a second. Two Serialize and Deserialize pairs pack counters into fixed byte positions
 * of a ulong and an int and unpack them from the same positions, so each pair must be changed
 * together.
 */
using System;
using UnityEngine;

/// <summary>
/// 成績取得用のNetInfoクラス
/// </summary>
public class ResultPlayerNetInfo : IResultPlayerNetInfo
{
	/// <summary>
	/// 8bitマスク。
	/// </summary>
	private const int BYTE_MASK = 255;
	/// <summary>
	/// 8bitシフト。
	/// </summary>
	private const int TO_BIT_SIZE = 8;


	// IResultPlayerNetInfo メンバ

	/// <summary>
	/// チャージしたキーパワー
	/// </summary>
	public int ChargedKeyPower { get; set; }
	public int NetChargedKeyPower
	{
		get { return this.ChargedKeyPower; }
		set { this.ChargedKeyPower = value; }
	}

	/// <summary>
	/// 奪ったキーパワーの最大値
	/// </summary>
	public int MaxStealKeyPower { get; set; }
	public int NetMaxStealKeyPower
	{
		get { return this.MaxStealKeyPower; }
		set { this.MaxStealKeyPower = value; }
	}

	/// <summary>
	/// 生存時間
	/// </summary>
	public float MaxSurviveTime { get; set; }
	public int NetMaxSurviveTime
	{
		// Scaled by 10 and floored, so 12.37 seconds becomes 123 and reads back as 12.3; anything
		// below a tenth is lost.
		get { return Mathf.FloorToInt(this.MaxSurviveTime * 10); }
		set { this.MaxSurviveTime = value * 0.1f; }
	}

	/// <summary>
	/// キルした数
	/// </summary>
	public int KillGetterCount { get; set; }
	public int KillGetter3ComboCount { get; set; }

	/// <summary>
	/// チェイン数
	/// </summary>
	public int ChainCount { get; set; }

	/// <summary>
	/// シャッターに当てた数
	/// </summary>
	public int ShutterHitCount {get;set;}

	/// <summary>
	/// シャッターを壊した数
	/// </summary>
	public int ShutterDestroyedCount { get; set; }

	/// <summary>
	/// 転びダメージを受けた数
	/// </summary>
	public int DownCount { get; set; }

	/// <summary>
	/// フルチャージでない時に転びダメージを受けた数
	/// </summary>
	public int DownCountNonFullCharge { get; set; }

	/// <summary>
	/// ジャンプ台の使用回数
	/// </summary>
	public int JumpPointCount { get; set; }

	/// <summary>
	/// アビリティ命中回数
	/// </summary>
	public int HitSkillCount { get; set; }

	/// <summary>
	/// アシストキル数
	/// </summary>
	public int AssistKillCount { get; set; }

	public ulong SerializeContributeData()
	{
		// Each counter keeps only its low 8 bits: 300 is sent as 44 and -1 as 255. Byte 7 is
		// always zero.
		byte[] bytes = System.BitConverter.GetBytes((ulong)0);	// 0 で埋めてビット幅を拡張する。

		bytes[0] = (byte)(this.KillGetterCount & BYTE_MASK);
		bytes[1] = (byte)(this.ChainCount & BYTE_MASK);
		bytes[2] = (byte)(this.DownCount & BYTE_MASK);
		bytes[3] = (byte)(this.DownCountNonFullCharge & BYTE_MASK);

		bytes[4] = (byte)(this.AssistKillCount & BYTE_MASK);
		// AssistKillCount alone gets two bytes, so values up to 65535 survive: 1000 is stored as
		// 232 in byte 4 and 3 in byte 5.
		bytes[5] = (byte)((this.AssistKillCount >> TO_BIT_SIZE) & BYTE_MASK);

		bytes[6] = (byte)(this.ShutterHitCount & BYTE_MASK);

		return System.BitConverter.ToUInt64(bytes, 0);
	}

	public void DeserializeContributeData(ulong val)
	{
		byte[] bytes = System.BitConverter.GetBytes(val);

		this.KillGetterCount = bytes[0] & BYTE_MASK;
		this.ChainCount = bytes[1] & BYTE_MASK;
		this.DownCount = bytes[2] & BYTE_MASK;
		this.DownCountNonFullCharge = bytes[3] & BYTE_MASK;

		this.AssistKillCount = bytes[4] & BYTE_MASK;
		// Rebuilds the 16-bit assist count: 232 | (3 << 8) = 1000.
		this.AssistKillCount |= ((bytes[5] & BYTE_MASK) << TO_BIT_SIZE);

		this.ShutterHitCount = bytes[6] & BYTE_MASK;
	}

	public int SerializeBattleAchivementData()
	{
		// Four single-byte counters fill the whole int, in the byte order BitConverter uses on
		// this platform.
		byte[] bytes = System.BitConverter.GetBytes(0);	// 0 で埋めてビット幅を拡張する。

		bytes[0] = (byte)(this.ShutterDestroyedCount & BYTE_MASK);
		bytes[1] = (byte)(this.KillGetter3ComboCount & BYTE_MASK);
		bytes[2] = (byte)(this.JumpPointCount & BYTE_MASK);
		bytes[3] = (byte)(this.HitSkillCount & BYTE_MASK);

		return System.BitConverter.ToInt32(bytes, 0);
	}

	public void DeserializeBattleAchivementData(int val)
	{
		byte[] bytes = System.BitConverter.GetBytes(val);

		// Each field is restored in the range 0 to 255, whatever it held before packing.
		this.ShutterDestroyedCount = bytes[0] & BYTE_MASK;
		this.KillGetter3ComboCount = bytes[1] & BYTE_MASK;
		this.JumpPointCount = bytes[2] & BYTE_MASK;
		this.HitSkillCount = bytes[3] & BYTE_MASK;
	}
}
