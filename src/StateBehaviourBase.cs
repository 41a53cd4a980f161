/*
 * Abstract base with empty virtual hooks for entering, exiting (given both state hashes) and
 * updating. Subclasses override only the hooks they need.
 */
using UnityEngine;

/// <summary>
/// ステートビヘイビアの基底。StateBehaviourController がアニメーターのステート変化に合わせて呼ぶ。
/// </summary>
public abstract class StateBehaviourBase
{
	public virtual void OnEnter(Animator animator)
	{
	}

	public virtual void OnExit(Animator animator, int hashFrom, int hashTo)
	{
	}

	public virtual void OnUpdate(Animator animator, AnimatorStateInfo animationStateInfo, float updateTime)
	{
	}
}
