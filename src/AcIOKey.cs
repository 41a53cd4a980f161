using System.Collections.Generic;

/// <summary>
/// Integer ids of the cabinet I/O values that AcIO reads; GetKey maps the AcIOName strings onto them.
/// </summary>
public static class AcIOKey
{
	public const int TEST = 0;
	public const int SERVICE = 1;
	public const int COIN_THROW_COUNT = 2;
	public const int COIN_COUNTER = 3;

	static readonly Dictionary<string, int> s_NameMap = new Dictionary<string, int>()
	{
		{ AcIOName.NAME_TEST,			TEST },
		{ AcIOName.SERVICE,				SERVICE },
		{ AcIOName.COIN_THROW_COUNT,	COIN_THROW_COUNT },
		{ AcIOName.COIN_COUNTER,		COIN_COUNTER },
	};

	/// <summary>
	/// An unknown name gives -1, which no AcIO implementation answers.
	/// </summary>
	public static int GetKey( string name )
	{
		int key;
		return name != null && s_NameMap.TryGetValue( name, out key ) ? key : -1;
	}
}
