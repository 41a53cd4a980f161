using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutine helpers that wait for an Animator to play its current state out.
/// </summary>
public static class AnimatorUtil
{
	/// <summary>
	/// Waits a frame for a trigger to take effect, then until layer 0 has left any transition and
	/// its state has played once through. A missing or inactive animator does not wait.
	/// </summary>
	public static IEnumerator CoWaitForAnimation( Animator animator )
	{
		yield return null;
		while( animator != null && animator.isActiveAndEnabled &&
			( animator.IsInTransition( 0 ) || animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime < 1f ) )
		{
			yield return null;
		}
	}

	public static IEnumerator CoTriggerAndWaitForAnimation( Animator animator, string trigger )
	{
		if( animator != null ) animator.SetTrigger( trigger );
		yield return CoWaitForAnimation( animator );
	}
}
