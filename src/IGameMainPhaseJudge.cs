using System;

/// <summary>
/// Gameシーンのフェーズごとの判定を行うクラスのインターフェース
/// </summary>
public interface IGameMainPhaseJudge : IDisposable
{
    /// <summary>
    /// バトル終了判定
    /// </summary>
    bool IsOverBattle { get; }
    /// <summary>
    /// オーバータイム判定
    /// </summary>
    bool IsOverTime { get; }
    /// <summary>
    /// サドンデス判定
    /// </summary>
    bool IsSuddenDeath { get; }

    /// <summary>
    /// Sets the over flag directly, unlike BattleIsOvered, which moves the battle into that state.
    /// </summary>
    void SetBattleIsOver(bool isOver);
    void BattleIsOvered();
    void IntoOverTime();
    /// <summary>
    /// Moves the battle into sudden death after overtime.
    /// </summary>
    void IntoSuddenDeath();
}
