/// <summary>
/// A game over booked during e-money billing; the next billing dialog only shows the closing
/// message. Cleared when the test menu ends.
/// </summary>
public static class GameOverReserve
{
	/// <summary>
	/// Codes passed to Reserve: 1 the e-money limit (notch) was exceeded, 2 re-authentication
	/// failed, 3 another e-money error. Codes without a name here show the general message.
	/// </summary>
	public enum Reason : uint
	{
		OVER_PASELI_NOTCH = 1,
		IS_SHOP_CLOSED = 4,
	}

	public static bool isReserved { get; private set; }

	public static Reason reason { get; private set; }

	/// <summary>
	/// The first reason booked is kept until Clear.
	/// </summary>
	public static void Reserve( uint code )
	{
		if( isReserved ) return;
		isReserved = true;
		reason = (Reason)code;
	}

	public static void Clear()
	{
		isReserved = false;
		reason = 0;
	}
}
