using System;
/// <summary>
/// Rule-level key-power charge decisions keyed by entry number. It mirrors
/// IPlayerKeyPowerChargeUseCase, with the player passed in as an argument.
/// </summary>
public interface IPlayerKeyPowerRuleJudgement : IDisposable
{
    /// <summary>
    /// チャージが可能かどうか
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    bool CanCharge(int entryNumber);
    
    /// <summary>
    /// キーパワーのチャージを開始する
    /// </summary>
    /// <param name="entryNumber"></param>
    void TryCharge(int entryNumber);
    
    /// <summary>
    /// チャージを終了する
    /// </summary>
    /// <param name="entryNumber"></param>
    void TryCancel(int entryNumber);
    
    /// <summary>
    /// オートチャージを開始する
    /// </summary>
    void TryAutoCharge(int entryNumber);
    
    /// <summary>
    /// オートチャージを終了する 
    /// </summary>
    void TryCancelAutoCharge(int entryNumber);
}
