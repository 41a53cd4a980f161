/*
 * Shortcut input raising OnChangeSkill with the skill the player switched to.
 */
using ChaseGame;
using UnityEngine.Events;

public interface IInputBattleShortCut
{
	UnityAction<GameConstants.Skill> OnChangeSkill { get; set; }
}
