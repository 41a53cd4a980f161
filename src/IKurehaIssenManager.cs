/*
 * One skill instance with an id, activated at a position and direction, advanced by PastTime, and
 * deactivated.
 */
using System;
using ChaseGame;
using UnityEngine;

public interface IKurehaIssenManager
{
    Action<IKurehaIssenManager, UnityEngine.Collider, GameConstants.SkillEffectType> OnTriggerEnteredPlayer { get; set; }
	int Id { get; }
	int ActEntryNumber { get; }
	void Init();
	float PastTime(float deltaTsime);
	void Activate(int id, int actEntryNumber, Vector3 position, Vector3 direction);
	void Deactivate();
}
