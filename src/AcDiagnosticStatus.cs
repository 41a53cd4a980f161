/// <summary>
/// Statuses of a boot-time self-test item; Invalid is the zero value, so a default-initialized
/// field reads as Invalid.
/// </summary>
public enum AcDiagnosticStatus
{
	/// <summary>
	/// 無効値
	/// </summary>
	Invalid,

	/// <summary>
	/// 待機状態
	/// </summary>
	Wait,

	/// <summary>
	/// 進行状態
	/// </summary>
	Progress,

	/// <summary>
	/// 検査をスキップした状態
	/// </summary>
	Skip,

	/// <summary>
	/// コンフィグ設定でスキップ確認状態
	/// </summary>
	Ea3Confirm,

	/// <summary>
	/// NG状態
	/// </summary>
	Ng,

	/// <summary>
	/// OK状態
	/// </summary>
	Ok,
}
