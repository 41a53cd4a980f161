/*
 * Adapts the GamePad singleton to the battle input interfaces by mapping each action query to a
 * GAME_KEY and movement to the left stick. The ...On methods call IsButtonOn with true as the
 * second argument, while the ...Press methods call GetButton, so the two groups may answer
 * differently for the same key. The enable flag is only stored and reported here, and none of the
 * button or axis queries consult it. Skill-change callbacks are not held in this object; they are
 * read from and written to GamePad.Instance.
 */
using UnityEngine;
using UnityEngine.Events;
using static ChaseGame.GameConstants;
using ChaseGame;

public class ChaseBattleInputGamePad : IChaseBattleInput, IInputBattleShortCut
{
    #region ボタンギミック

    /// <summary>
    /// ボタンジャンプギミック
    /// </summary>
    /// <returns>成立すれば[true]を返す</returns>
    public bool IsJumpButtonOn() {
        return GamePad.Instance.IsButtonOn(GamePad.GAME_KEY.JUMP, true);
    }

    /// <summary>
    /// ボタンスライディングギミック
    /// </summary>
    /// <returns>成立すれば[true]を返す</returns>
    public bool IsSlideButtonOn() {
        return GamePad.Instance.IsButtonOn(GamePad.GAME_KEY.SLIDE, true);
    }
    /// <summary>
    /// ボタンアクション(行動)ギミック
    /// </summary>
    /// <returns>成立すれば[true]を返す</returns>
    public bool IsActionButtonOn() {
        return GamePad.Instance.IsButtonOn(GamePad.GAME_KEY.ACTION, true);
    }

    /// <summary>
    /// ボタンダッシュ(コース出現)ギミック
    /// </summary>
    /// <returns>成立すれば[true]を返す</returns>
    public bool IsDashButtonOn() {
        return GamePad.Instance.IsButtonOn(GamePad.GAME_KEY.DASH, true);
    }

    /// <summary>
    /// ボタンスペシャルギミック
    /// </summary>
    /// <returns>成立すれば[true]を返す</returns>
    public bool IsSpecialButtonOn() {
        // The special action is read from the SKILL key, not from a key of its own.
        return GamePad.Instance.IsButtonOn(GamePad.GAME_KEY.SKILL, true);
    }

    /// <summary>
    /// ボタンスキル入力を変更ギミック
    /// </summary>
    /// <returns>成立すれば[true]を返す</returns>
    public bool IsSkillChangeButtonOn() {
        return GamePad.Instance.IsButtonOn(GamePad.GAME_KEY.SKILL_CHANGE, true);
    }

    #endregion

    /// <summary>
    /// ボタン押下ギミック
    /// </summary>
    /// <returns>成立すれば[true]を返す</returns>
    public bool IsJumpButtonPress() {
        return GamePad.Instance.GetButton(GamePad.GAME_KEY.JUMP);
    }

    /// <summary>
    /// ボタンスライディング押下ギミック
    /// </summary>
    /// <returns>成立すれば[true]を返す</returns>
    public bool IsSlideButtonPress() {
        return GamePad.Instance.GetButton(GamePad.GAME_KEY.SLIDE);
    }

    /// <summary>
    /// ボタンダッシュ押下ギミック
    /// </summary>
    /// <returns>成立すれば[true]を返す</returns>
    public bool IsDashButtonPress() {
        return GamePad.Instance.GetButton(GamePad.GAME_KEY.DASH);
    }

    /// <summary>
    /// ボタンアクション押下ギミック
    /// </summary>
    /// <returns>成立すれば[true]を返す</returns>
    public bool IsActionButtonPress() {
        return GamePad.Instance.GetButton(GamePad.GAME_KEY.ACTION);
    }

    /// <summary>
    /// ボタンスペシャル押下ギミック
    /// </summary>
    /// <returns>成立すれば[true]を返す</returns>
    public bool IsSpecialButtonPress() {
        // Uses the same SKILL key as IsSpecialButtonOn, but reads it through GetButton.
        return GamePad.Instance.GetButton(GamePad.GAME_KEY.SKILL);
    }

    /// <summary>
    /// 水平入力
    /// </summary>
    /// <returns>入力した値を返す</returns>
    public virtual float GetHorizontal() {
        return GamePad.Instance.GetLeftHorizontal();
    }

    /// <summary>
    /// 垂直入力
    /// </summary>
    /// <returns>入力した値を返す</returns>
    public virtual float GetVertical() {
        return GamePad.Instance.GetLeftVertical();
    }
    
	/// <summary>
    /// 現在のスキルを返す
    /// </summary>
    /// <returns>現在のスキル</returns>
    public ChaseGame.GameConstants.Skill CurrentSkill()
	{
	    // Always reports Skill.Unique, whatever the input and whatever is assigned to
	    // OnChangeSkill.
	    return Skill.Unique;
	}

    #region IChaseBattleInput

    /// <summary>
    /// Starts true, so input reports as enabled until SetEnable(false) is called.
    /// </summary>
    bool isEnable = true;

    public void SetEnable(bool isEnable) {
        this.isEnable = isEnable;
    }
    public bool IsEnable { get { return this.isEnable; } }

    /// <summary>
    /// The getter yields null when there is no GamePad instance. Assignment goes directly to the
    /// instance's OnChangeSkill, so the callback is stored on the singleton.
    /// </summary>
    public UnityAction<Skill> OnChangeSkill { get { return GamePad.Instance == null ? null : GamePad.Instance.OnChangeSkill; } set { GamePad.Instance.OnChangeSkill = value; } }

    #endregion IChaseBattleInput
}
