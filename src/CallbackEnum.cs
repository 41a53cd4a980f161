/// <summary>
/// 課金タイプ
/// </summary>
public enum CreditSaveGachaMode
{
	/// <summary>
	/// None is 0, so a default value means no charge; the other values pair a gacha kind with
	/// credit or e-money.
	/// </summary>
	None, //課金しない
	DressupGachaCredit,
	DressupGachaPaseli,
	DressupGacha5Credit,
	DressupGacha5Paseli
}

/// <summary>
/// ゲームの課金タイプ
/// </summary>
public enum CreditSaveGameMode
{
	/// <summary> 課金しない </summary>
	None,

	/// <summary> クレジットプレイ </summary>
	GameCredit,

	/// <summary> パセリプレイ </summary>
	GamePaseli
}
