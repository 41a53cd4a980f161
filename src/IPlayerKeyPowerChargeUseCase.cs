/// <summary>
/// Client-side key-power charge requests for a single player. Each Try call is a request, and the
/// rules may refuse it, so callers should read the state afterwards.
/// </summary>
public interface IPlayerKeyPowerChargeUseCase
{
    /// <summary>
	/// チャージが可能かどうか
    /// </summary>
    /// <returns></returns>
    bool CanCharge();

    /// <summary>
    /// キーパワーのチャージを開始する
    /// </summary>
    void TryCharge();

    /// <summary>
    /// チャージを終了する
    /// </summary>
    void TryCancel();
    
    /// <summary>
    /// オートチャージを開始する
    /// </summary>
    void TryAutoCharge();
    
    /// <summary>
    /// オートチャージを終了する 
    /// </summary>
    void TryCancelAutoCharge();
}
