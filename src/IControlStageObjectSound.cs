/// <summary>
/// Stage objects whose sound can be turned on and off.
/// </summary>
public interface IControlStageObjectSound
{
	bool EnableSound { get; }
    /// <summary>
	/// true: サウンドを有効にする／false: サウンドを無効にする
	/// </summary>
	/// <param name="enable">サウンドを制御するフラグ</param>
	void SetEnableSound(bool enable);
}
