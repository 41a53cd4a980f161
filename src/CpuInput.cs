/*
 * Serves as a CPU player's input source: AI code writes button and stick states through
 * SetBoolInput, SetIntInput and SetFloatInput, and the game reads them back through the polling
 * getters of the two input interfaces. Values persist until overwritten or until ClearInput runs,
 * which netInputUpdate triggers in any phase other than matchmaking, normal play, overtime and
 * sudden death.
 */
using ChaseGame;
using UnityEngine;
using static ChaseGame.GameConstants;

public class CpuInput : IChaseBattleNetInput, IChaseBattleInput
{
    /// <summary>
    /// Each button has two flags set independently by SetBoolInput: the On flag read by the Is...On
    /// getters and the Press flag read by the Is...Press getters.
    /// </summary>
    private bool isJumpButtonOn;
    private bool isJumpButtonPress;
    private bool isSlideButtonOn;
    private bool isSlideButtonPress;
    private bool isActionButtonOn;
    private bool isActionButtonPress;
    private bool isDashButtonOn;
    private bool isDashButtonPress;
    private bool isSkillButton;
    private bool isSkillButtonPress;
    private bool isSkillChangeButton;
    private Skill selectedSkill;

    private float horizontal;
    private float vertical;

    public bool IsJumpButtonOn()
    {
        return isJumpButtonOn;
    }

    public bool IsSlideButtonOn()
    {
        return isSlideButtonOn;
    }

    public bool IsActionButtonOn()
    {
        return isActionButtonOn;
    }

    public bool IsDashButtonOn()
    {
        return isDashButtonOn;
    }

    /// <summary>
    /// Backed by the SKILL fields; there is no separate special-button state.
    /// </summary>
    public bool IsSpecialButtonOn()
    {
        return isSkillButton;
    }

    public bool IsSkillChangeButtonOn()
    {
        return isSkillChangeButton;
    }

    public bool IsJumpButtonPress()
    {
        return isJumpButtonPress;
    }

    public bool IsSlideButtonPress()
    {
        return isSlideButtonPress;
    }

    public bool IsDashButtonPress()
    {
        return isDashButtonPress;
    }

    public bool IsActionButtonPress()
    {
        return isActionButtonPress;
    }

    public bool IsSpecialButtonPress()
    {
        return isSkillButtonPress;
    }

    public float GetHorizontal()
    {
        return horizontal;
    }

    public float GetVertical()
    {
        return vertical;
    }

    /// <summary>
    /// Has no effect; IsEnable always reports true.
    /// </summary>
    public void SetEnable(bool isEnable)
    {

    }

    public bool IsEnable { get { return true; } }
    public Skill CurrentSkill()
    {
        return selectedSkill;
    }

    public void netInputUpdate(NetworkingPlayerInput pInput, GameMainPhaseDefine.Phase phase)
    {
        // Inside the four listed phases the stored state is left as the CPU logic set it.
        switch (phase)
        {
            case GameMainPhaseDefine.Phase.MatchMaking:
            case GameMainPhaseDefine.Phase.Normal:
            case GameMainPhaseDefine.Phase.OverTime:
            case GameMainPhaseDefine.Phase.SuddenDeath:
                break;
            default:
                {
                    ClearInput();
                    break;
                }

        }
    }

    public enum BoolInputType
    {
        JUMP,
        JUMP_PRESS,
        SLIDE,
        SLIDE_PRESS,
        ACTION_ON,
        ACTION_PRESS,
        SKILL,
        SKILL_PRESS,
        SKILL_CHANGE,
        DASH,
        DASH_PRESS
    }

    public void SetBoolInput(BoolInputType type, bool value)
    {
        switch (type)
        {
            case BoolInputType.JUMP:
                isJumpButtonOn = value;
                break;
            case BoolInputType.JUMP_PRESS:
                isJumpButtonPress = value;
                break;
            case BoolInputType.SLIDE:
                isSlideButtonOn = value;
                break;
            case BoolInputType.SLIDE_PRESS:
                isSlideButtonPress = value;
                break;
            case BoolInputType.ACTION_ON:
                isActionButtonOn = value;
                break;
            case BoolInputType.ACTION_PRESS:
                isActionButtonPress = value;
                break;
            case BoolInputType.SKILL:
                // SKILL sets the held flag and the press flag together, while SKILL_PRESS changes
                // only the press flag.
                isSkillButton = value;
                isSkillButtonPress = value;
                break;
            case BoolInputType.SKILL_PRESS:
                isSkillButtonPress = value;
                break;
            case BoolInputType.SKILL_CHANGE:
                isSkillChangeButton = value;
                break;
            // DASH sets the held flag that IsDashButtonOn returns.
            case BoolInputType.DASH:
                isDashButtonOn = value;
                break;
            case BoolInputType.DASH_PRESS:
                isDashButtonPress = value;
                break;
        }
    }
    public enum IntInputType
    {
        SKILL_INDEX,
    }

    /// <summary>
    /// SKILL_INDEX stores the given Skill as is for CurrentSkill to return.
    /// </summary>
    public void SetIntInput(IntInputType type, Skill value)
    {
        switch (type)
        {
            case IntInputType.SKILL_INDEX:
                selectedSkill = value;
                break;
        }
    }

    public enum FloatInputType
    {
        HORIZONTAL,
        VERTICAL,
    }

    /// <summary>
    /// Values are stored without clamping, so GetHorizontal and GetVertical return exactly what the
    /// caller wrote.
    /// </summary>
    public void SetFloatInput(FloatInputType type, float value)
    {
        switch (type)
        {
            case FloatInputType.HORIZONTAL:
                horizontal = value;
                break;
            case FloatInputType.VERTICAL:
                vertical = value;
                break;
        }
    }

    /// <summary>
    /// Resets every button flag to false and both axes to 0; selectedSkill keeps its value.
    /// </summary>
    public void ClearInput()
    {
        isJumpButtonOn = false;
        isJumpButtonPress = false;
        isSlideButtonOn = false;
        isSlideButtonPress = false;
        isSkillButton = false;
        isSkillButtonPress = false;
        isSkillChangeButton = false;
        isDashButtonOn = false;
        isDashButtonPress = false;
        isActionButtonOn = false;
        isActionButtonPress = false;
        horizontal = 0.0f;
        vertical = 0.0f;
    }
}
