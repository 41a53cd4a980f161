/// <summary>
/// シーンモード
/// </summary>
public enum AcSceneMode
{
	/// <summary>
	/// Values follow declaration order from zero, so inserting a member shifts the number of every
	/// later one.
	/// </summary>
	Initial,
	Diagnostic, //検査（検査モードはFinal設定とオプション設定の保存が無くなる）
	Game,
	Test, //テスト
	Qc, //製品検査
	Error, //エラー
}
