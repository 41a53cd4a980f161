using System;
using ChaseGame;

/// <summary>
/// Skill rule checks for each player. CanUse weighs rule buffs and curses together with the gauge,
/// so it can return false even when the gauge is full.
/// </summary>
public interface ISkillJudgement : IDisposable
{
    /// <summary>
    /// スキルが発動な状態かどうかを判定、ルールによるスキルバフカースやスキルゲージの量によって判定を行う
    /// </summary>
    /// <returns></returns>
    bool CanUse(int entryNumber);

    /// <summary>
    /// 対象のスキルが発動できるかどうかを判定する
    /// </summary>
    /// <returns></returns>
    bool CanUse(int entryNumber, GameConstants.Skill skill);

    /// <summary>
    /// スキルゲージを使用する
    /// </summary>
    void GaugeUse(int entryNumber);

    /// <summary>
	/// スキルの発動
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="activatedId"></param>
    void Activate(int entryNumber, int activatedId);

    /// <summary>
	/// スキルの終了
    /// </summary>
    void Finish(int entryNumber, int activatedId, bool cancel);
    
    /// <summary>
    /// Pine bomb hits.
    /// </summary>
    IPineBombJudgement PineBombJudgement { get; set; }
    
    /// <summary>
    /// Watermelon land mine hits.
    /// </summary>
    IWaterMelonLandMineJudgement WaterMelonLandMineJudgement { get; set; }
    
    /// <summary>
    /// AilesMauditas skill rules.
    /// </summary>
    IAilesMauditasJugdement AilesMauditasJugdement { get; set; }

    /// <summary>
    /// MiyomiChokurei skill rules.
    /// </summary>
    IMiyomiChokureiJudgement MiyomiChokureiJudgement { get; set; }
}
