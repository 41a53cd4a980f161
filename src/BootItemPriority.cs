/// <summary>
/// 起動時検査項目の優先順
/// </summary>
internal enum BootItemPriority
{
	/// <summary>
	/// Declaration order gives the priority, so Io is 0 and comes first; reordering changes the
	/// check order.
	/// </summary>
	Io,
	Security,
	Clock,
	Calibration,
	Data,
	Network,
	Credit,
}
