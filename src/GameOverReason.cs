/// <summary>
/// Held as uint constants, not an enum, so any uint can be passed; 0 means no stop cause and 1 to 7
/// name the causes below.
/// </summary>
public static class GameOverReason
{
	/// <summary> 停止原因がありません </summary>
	public const uint None = (uint)0;

	/// <summary> 停止原因は Paseli残額がないため </summary>
	public const uint PaseliOver = (uint)1;

	/// <summary> 停止原因は Paseli反応不良のため </summary>
	public const uint PaseliReauth = (uint)2;

	/// <summary> 停止原因は Paseli密着確認されたため </summary>
	public const uint PaseliOther = (uint)3;

	/// <summary> 停止原因は 店閉験確認のため </summary>
	public const uint ShopClose = (uint)4;

	/// <summary> 停止原因は ネットワークダウンのため </summary>
	public const uint NetworkDown = (uint)5;

	/// <summary> 停止原因は 保守制御時のため </summary>
	// NOTE この値は今のところ検知せず、gameClosedRequest にて処理を行っている。
	public const uint Maintenance = (uint)6;

	/// <summary> 停止原因は 参加できない状態になったため </summary>
	public const uint ParticipationNotAvailable = (uint)7;
}
