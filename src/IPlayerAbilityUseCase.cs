using System;

/// <summary>
/// Ability cost for one player. ConsumeCost returns false when the cost cannot be paid, and callers
/// should not apply the ability in that case.
/// </summary>
public interface IPlayerAbilityUseCase : IDisposable
{
    /// <summary>
    /// ユニークアビリティのスキルID
    /// </summary>
    int UniqueAbilityID { get; }
    
    /// <summary>
    /// アビリティのコストを消費する
    /// </summary>
    /// <param name="timing">消費する形態</param>
    /// <returns>コスト消費に成功した場合はtrue</returns>
    bool ConsumeCost(ChaseGame.GameConstants.AbilityCostTiming timing);
}
