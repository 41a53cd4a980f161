/// <summary>
/// CPUの強さ
/// </summary>
public enum CpuProperty
{
	/// <summary>
	/// Max is the last value declared, and can also stand as the upper bound of the range.
	/// </summary>
	Tutorial,
	Beginner,
	Normal,
	Max,
}
