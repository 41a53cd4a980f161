/// <summary>
/// Receives a turn number for a root object to switch to.
/// </summary>
public interface ITurnedGameObjectRoot
{
	void ChangeTurn(int turn);
}
