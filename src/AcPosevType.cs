/// <summary>
/// ポス処理のタイプ
/// </summary>
public enum AcPosevType
{
	/// <summary>
	/// Values are numbered implicitly from zero in declaration order, so Coin is 0 and
	/// PpDressGacha5 is 20; inserting a member shifts every later value.
	/// </summary>
	Coin,
	Service,
	GameIn,
	TestIn,
	GameStart,
	GameStartFree,
	GameEnd,
	Continuation,
	ContinuationFree,
	DressGacha,
	DressGacha5,
	EntryIn,
	PlayerDataCreate,
	PlayerDataRead,
	PlayerDataWrite,
	MathingComplete,
	UpdateReady,
	UpdateDownloaded,
	PpPlay,
	PpDressGacha,
	PpDressGacha5,
}
