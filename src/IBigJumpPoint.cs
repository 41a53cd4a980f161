/*
 * One big-jump pad: raises events on player trigger entry and enable changes, and exposes
 * usability checks.
 */
using System;
using UnityEngine;

public interface IBigJumpPoint
{
	void ServerFixedUpdate();

	bool MlapiCanUse();
	void MlapiUse();
	void RoleChange();
	void ClientApply(bool canUse);
	event Action<IBigJumpPoint, Collider> OnTriggerEnteredPlayer;
	event Action<bool> OnChangeEnable;
	Transform Transform { get; }
}
