/// <summary>
/// Escape fields of a world snapshot, written by EscapeButtonStore.ServerCollectWorldSnapshot and read by ClientApply.
/// </summary>
public class NetEscape : IEscapeButtonStore.INetEscape
{
	public bool PhaseIsOk { get; set; }
	public bool ScoreIsOk { get; set; }
	public bool Escaped { get; set; }
	public int FirstEntryNumber { get; set; }
}
