using System;
/// <summary>
/// Slowdown from skill effects, given per player.
/// </summary>
public interface ISpeedrateNonMultiplayUpJudgement : IDisposable
{
    /// <summary>
    /// スキルエフェクトの影響で移動速度が低下する
    /// </summary>
    /// <returns></returns>
    float Value(int entryNumber);
}
