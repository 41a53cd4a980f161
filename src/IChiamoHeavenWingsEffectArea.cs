/*
 * Effect area reporting player trigger entries and its activating player's entry number.
 */
using System;

public interface IChiamoHeavenWingsEffectArea
{
    Action<ISkillEffectArea, UnityEngine.Collider, bool> OnTriggerEnteredPlayer { get; set; }
	int ActivatePlayerEntryNumber { get; }
}
