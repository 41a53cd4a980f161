/*
 * Activates this skill at a level for an acting entry's rigidbody after Init; trigger entries
 * report their skill effect type.
 */
using System;
using ChaseGame;
public interface IKurehaIssenDataStore
{
	int ActPlayerEntryNumber { get; }
	void Activate(int level, int actEntryNumber, UnityEngine.Rigidbody rigidbody);
	void Init(IGameMainDataStores iGMDS, ISkillDataStore iSDS);
	Action<IKurehaIssenManager, UnityEngine.Collider, GameConstants.SkillEffectType> OnTriggerEnteredPlayer { get; set; }
}
