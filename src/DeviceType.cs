/// <summary>
/// デバイス動作タイプ
/// </summary>
public enum DeviceType
{
	/// <summary>
	/// ICCC
	/// </summary>
	Iccc,

	/// <summary>
	/// トラックボール
	/// </summary>
	Trackball,
}
