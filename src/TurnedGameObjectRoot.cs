/*
 * Maps a turn count onto the ordered TurnedGameObject list: entries whose index is below turn get
 * an active turn and the rest do not. For example, turn 2 over four entries activates entries 0
 * and 1; turn 0 activates none.
 */
using UnityEngine;

public class TurnedGameObjectRoot : MonoBehaviour, ITurnedGameObjectRoot
{
	[SerializeField]
	private TurnedGameObject[] FTurnedGameObjects;

	public void ChangeTurn(int turn)
	{
		Debug.Log($"{this.GetType()} ChangeTurn:{turn}");

		if ( this.FTurnedGameObjects == null )
		{
			return;
		}

		for( int i = 0; i < this.FTurnedGameObjects.Length; i++ )
		{
			this.FTurnedGameObjects[i].SetActiveTurn(i < turn);
		}
	}
}
