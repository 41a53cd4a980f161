/// <summary>
/// Area of effect exposing the entry number of the player who activated it.
/// </summary>
public interface IKagikoAoE
{
	int ActEntryNumber { get; }
}
