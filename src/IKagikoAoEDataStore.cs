/*
 * Skill effect areas, activated at a level for an acting entry's rigidbody.
 */
using UnityEngine;

public interface IKagikoAoEDataStore
{
    ISkillEffectArea[] SkillEffectAreas { get; }
    void ActivateEffect(int level, int actEntryNumber, Rigidbody rigidbody);
	void Init();
}
