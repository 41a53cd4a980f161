/// <summary>
/// State of one digital input in this frame: held, pressed this frame, released this frame.
/// </summary>
public struct AcBitValue
{
	public readonly bool isPress;
	public readonly bool isTrigger;
	public readonly bool isRelease;

	public AcBitValue( bool press, bool down, bool up )
	{
		isPress = press;
		isTrigger = down;
		isRelease = up;
	}

	public static readonly AcBitValue off = new AcBitValue( false, false, false );
}
