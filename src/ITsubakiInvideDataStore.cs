/*
 * Skill store toggled per player entry number, with a settable OnOmenEnable callback that takes an
 * int and a bool.
 */
using System;
using UnityEngine;

public interface ITsubakiInvideDataStore
{
	System.Action<int, bool> OnOmenEnable { get; set; }
	ISkillEffectArea[] SkillEffectAreas { get; }
	void Init(IGameMainDataStores iGMDS);
	void Activate(int actEntryNumber, IPlayerSkill playerSkill);
	void Deactivate(int actEntryNumber);
}
