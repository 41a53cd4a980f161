/// <summary>
/// ByteArrayOutputの各出力の長さ
/// </summary>
public static class ByteArrayOutputLength
{
	/// <summary>
	/// Byte counts for each byte-array output buffer; only TapeLED_TitlePanel, TapeLED_SidePanel
	/// and CardReaderLED have a ByteArrayOutputType member of the same name.
	/// </summary>
	public const int TapeLED_DisplayUp = 195;
	public const int TapeLED_DisplayDown = 195;
	public const int TapeLED_GimmickJ = 135;
	public const int TapeLED_GimmickK = 171;
	public const int TapeLED_TitlePanel = 144;
	public const int TapeLED_SidePanel = 147;
	public const int TapeLED_Trackball = 3;
	public const int CardReaderLED = 3;
}
