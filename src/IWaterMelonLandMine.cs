/*
 * Land mine activated at a position for an owner entry number, optionally exploding at once.
 */
using System;
using UnityEngine;

public interface IWaterMelonLandMine
{
	int Id { get; }
	int ActEntryNumber { get; }
	Action<IWaterMelonLandMine, Collider> OnTriggerEnteredPlayer { get; set; }
	void Activate(int id, int actEntryNum, Vector3 position, bool isImmediateExplosion);
	void Deativate();
}
