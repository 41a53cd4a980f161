/*
 * A minimal pet owner built around one GameObject. The model transform is the root's own
 * transform, and Spawn is the only method here that raises an event (OnSpawn); the other events
 * are declared but never raised in this class.
 */
using System;
using UnityEngine;
using ChaseGame;

internal class PetOwnerDefault : IChasePetOwner, IChasePlayerStateObserver
{
	//-- プロパティ
	public GameObject owner;
	//-- イベント
	public event Action OnUpdatePos;
	public event Action OnBeginJump;
	public event Action OnEndJump;
	public event Action OnBeginBigJump;
	public event Action OnEndBigJump;
	public event Action OnWarpPosition;
	public event Action OnBeginSliding;
	public event Action OnEndSliding;
	public event Action OnAttack;
	public event Action OnBeginCharge;
	public event Action OnEndCharge;
	public event Action<SkillDataParam> OnTriggerSkill;
	public event Action OnBeginDash;
	public event Action OnEndDash;
	public event Action<GameConstants.Role> OnChangeRole;
	public event Action<bool> OnDown;
	public event Action OnSpawn;
	public event Action OnReadyBattle;

	public UnityEngine.Transform ModelTransform()
	{
		// Returns the root's transform, not that of a child model.
		return owner.transform;
	}

	public PetOwnerDefault(GameObject root)
	{
		owner = root;
	}

	public void Spawn()
	{
		// The null-conditional call makes Spawn a no-op when no handler is subscribed.
		this.OnSpawn?.Invoke();
	}
}
