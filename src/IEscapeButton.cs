/*
 * Escape button that reports player trigger entries, can be enabled or disabled, and reacts to
 * battle start and reset.
 */
using System;
using UnityEngine;

public interface IEscapeButton
{
	Action<IEscapeButton, Collider> OnTriggerEnteredPlayer { get; set; }
	void SetEnable(bool enable);
	bool Enabled { get; }
	void OnBattleStart();
	void OnReset();
	Transform Transform { get; }
}
