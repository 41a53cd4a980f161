/*
 * Land mine store: Activate takes a level, an entry number and a rigidbody, ActivateBlast goes by
 * id, and callbacks report triggers and attacks.
 */
using UnityEngine;
using System;

public interface IWaterMelonLandMineDataStore
{
	ISkillEffectArea[] SkillEffectAreas { get; }
	Action<IWaterMelonLandMine, Collider> OnTriggerEnteredPlayer { get; set; }
	Action<IWaterMelonLandMine> OnAttacked { get; set; }
	Action<IWaterMelonLandMine, Collider> OnStay { get; set;}
	void Activate(int level, int actEntryNumber, Rigidbody rb);
	void ActivateBlast(int id);
	void DeactivateAll();
	void Init(IGameMainDataStores iGMDS);
}
