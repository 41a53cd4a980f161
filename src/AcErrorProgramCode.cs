/// <summary>
/// エラー発生箇所
/// </summary>
//「ACを固める」文書に記載されている番号に沿って番号をふっていること
//処理数をあらわす6桁の数字のうち、先頭の２桁として使用されます。
//BMSのリポジトリだけ、BMSモードを使用する際に使う番号ですが、全作品共通で運用する項目です。
public enum AcErrorProgramCode
{
	/// <summary>
	/// BOOTROM
	/// </summary>
	BootRom = 1,

	/// <summary>
	/// BOOTSTRAP
	/// </summary>
	BootStrap = 2,

	/// <summary>
	/// アプリ(クライアント）
	/// </summary>
	ApplicationClient = 5,

	/// <summary>
	/// アプリ(センタ）
	/// </summary>
	ApplicationCenter = 6,

	/// <summary>
	/// BMS処理
	/// </summary>
	Bms = 7,
}
