using System;

/// <summary>
/// クレジット・パセリの状態
/// </summary>
[Serializable]
public enum BillingType
{
	/// <summary>
	/// 無効値
	/// </summary>
	Invalid = 0,

	/// <summary>
	/// クレジット
	/// </summary>
	Credit,

	/// <summary>
	/// パセリ
	/// </summary>
	Paseli,
}
