/*
 * Skill store for throwing sakura mochi, toggled per player entry number.
 */
using UnityEngine;

public interface IThrowSakuraMochiDataStore
{
	ISkillEffectArea[] SkillEffectAreas { get; }
	void Init(IGameMainDataStores iGMDS);
	void Activate(int actEntryNumber, IPlayerSkill playerSkill);
	void Deactivate(int actEntryNumber);
}
