/*
 * Input source that never reports a press, a stick movement or an emote. It always counts as
 * enabled and always gives the Unique skill. Readers that check IsEnable still process it, and
 * they get zero movement.
 */
using static ChaseGame.GameConstants;

public class NopPlayerInput : IChaseBattleInput
{
    public bool IsJumpButtonOn() { return false; }
    public bool IsSlideButtonOn() { return false; }
    public bool IsActionButtonOn() { return false; }
    public bool IsDashButtonOn() { return false; }
    public bool IsSpecialButtonOn() { return false; }
    public bool IsSkillChangeButtonOn() { return false; }
    public bool IsJumpButtonPress() { return false; }
    public bool IsSlideButtonPress() { return false; }
    public bool IsDashButtonPress() { return false; }
    public bool IsActionButtonPress() { return false; }
    public bool IsSpecialButtonPress() { return false; }
    public int CurrentEmote() { return 0; }
    public float GetHorizontal() { return 0.0f; }
    public float GetVertical() { return 0.0f; }
    /// <summary>
    /// The flag is not stored, so IsEnable stays true after SetEnable(false).
    /// </summary>
    public void SetEnable(bool isEnable) { }
    public bool IsEnable => true;
    public Skill CurrentSkill() { return Skill.Unique; }
}
