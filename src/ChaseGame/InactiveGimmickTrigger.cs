/*
 * A component with no members; attaching it adds no behavior.
 */
using UnityEngine;

namespace ChaseGame
{
	public class InactiveGimmickTrigger : MonoBehaviour
	{
    }
}
