using System;
using ChaseGame;

/// <summary>
/// Skill selection and use for one player, covering a common skill and a unique skill. The Current
/// values reflect whichever of the two is selected. Activate and Finish take the activation id
/// issued for that use, and cancel tells an interrupted end apart from normal expiry.
/// </summary>
public interface IPlayerSkillUseCase : IDisposable
{
    /// <summary>
    /// 現在選択中のスキル
    /// </summary>
    GameConstants.Skill SelectedSkill { get; }

    /// <summary>
    /// プレイヤーが現在使用しているスキルパラメーター
    /// </summary>
    SkillDataParam CurrentSkill { get; }

    /// <summary>
    /// プレイヤーの共通スキルパラメーター
    /// </summary>
    SkillDataParam CommonSkill { get; }

    /// <summary>
    /// プレイヤーのユニークスキルパラメーター
    /// </summary>
    SkillDataParam UniqueSkill { get; }

    /// <summary>
    /// プレイヤーが現在使用しているスキルのレベル
    /// </summary>
    int CurrentSkillLevel { get; }

    /// <summary>
    /// プレイヤーの共通スキルのレベル
    /// </summary>
    int CommonSkillLevel { get; }

    /// <summary>
    /// プレイヤーのユニークスキルのレベル
    /// </summary>
    int UniqueSkillLevel { get; }

    /// <summary>
    /// 使用可能かどうか
    /// </summary>
    /// <returns></returns>
    bool CanUse();

    /// <summary>
    /// スキルが使用可能かどうか判定する
    /// </summary>
    /// <param name="skill"></param>
    /// <returns></returns>
    bool CanUse(GameConstants.Skill skill);

    /// <summary>
    /// ゲージを使用
    /// </summary>
    void GaugeUse();

    /// <summary>
    /// スキル発動
    /// </summary>
	void Activate(int activatedId);

	/// <summary>
	/// スキル終了
	/// </summary>
	void Finish(int activatedId, bool cancel);
}
