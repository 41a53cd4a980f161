/*
 * Switches two inspector-set groups of transforms in opposite directions. On an active turn,
 * ActivateObjects are turned on and DeactivateObjects off, and the reverse otherwise. A null array
 * skips its group.
 */
using UnityEngine;

public class TurnedGameObject : MonoBehaviour
{
	[SerializeField]
	private Transform[] ActivateObjects;
	[SerializeField]
	private Transform[] DeactivateObjects;
	public void SetActiveTurn( bool isActiveTurn )
	{
		
		changeActive(isActiveTurn);
		changeDeactive(isActiveTurn);
	}

	private void changeActive(bool isActiveTurn)
	{
		if (this.ActivateObjects == null)
		{
			return;
		}

		for( int i = 0; i < this.ActivateObjects.Length; i++)
		{
			this.ActivateObjects[i].gameObject.SetActive( isActiveTurn );
		}
	}

	private void changeDeactive(bool isActiveTurn)
	{
		if (this.DeactivateObjects == null)
		{
			return;
		}

		for (int i = 0; i < this.DeactivateObjects.Length; i++)
		{
			this.DeactivateObjects[i].gameObject.SetActive(!isActiveTurn);
		}
	}
}
