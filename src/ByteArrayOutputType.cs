/// <summary>
/// ByteArrayOutputの種類を表す
/// </summary>
public enum ByteArrayOutputType
{
	/// <summary> タイトルパネルのテープLED </summary>
	TapeLED_TitlePanel = 0,

	/// <summary> サイドパネルのテープLED </summary>
	TapeLED_SidePanel,

	/// <summary> カードリーダーのLED </summary>
	CardReaderLED,
}
