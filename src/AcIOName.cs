/// <summary>
/// Keys of the cabinet I/O values, each noted with the type its value is read as (bool or int).
/// </summary>
public static class AcIOName
{
	/// <summary> テストボタン :bool型 </summary>
	public const string NAME_TEST = "TEST";

	/// <summary> サービスボタン :bool型 </summary>
	public const string SERVICE = "SERVICE";

	/// <summary> 投入するコイン数 :int型 </summary>
	public const string COIN_THROW_COUNT = "COIN_THROW_COUNT";

	/// <summary> 投入済みのコイン数 :int型 </summary>
	public const string COIN_COUNTER = "COIN_COUNTER";
}
