/// <summary>
/// エラーの状態
/// </summary>
public enum AcErrorLevel
{
	/// <summary>
	/// 停止させてエラー表示
	/// </summary>
	Halt = 0,

	/// <summary>
	/// 停止させないがセッティング確認を促す画面の表示
	/// </summary>
	CheckSettings,

	/// <summary>
	/// キャンセルして進めることが可能なら進める
	/// </summary>
	Operable,
}
