/*
 * Battle UI input handlers for skill-switch and chat button presses.
 */
using ChaseGame;

public interface IInputBattleUI
{
	void SkillChangeButtonPressed(GameConstants.Skill skill);
	void ChatButtonPressed(int index);
}
