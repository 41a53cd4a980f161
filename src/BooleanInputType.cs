/// <summary>
/// BooleanInputの種類を表す
/// </summary>
/// /// <remarks>
/// 各デバイスの最終的なInputの値から取るようにする。
/// HIDの値はリンクの更新からは取らない。
/// </remarks>
public enum BooleanInputType
{
	/// <summary> テストボタン </summary>
	Test = 0,

	/// <summary> サービスボタン </summary>
	Service,

	/// <summary> コイン投入（正確にはコインレバーの戻し動作にD3Pを設定してある） </summary>
	Coin,

	/// <summary> ダッシュボタン </summary>
	Dash,

	/// <summary> スキルボタン </summary>
	Skill,

	/// <summary> コマンドボタン </summary>
	Attack,

	/// <summary> ジャンプボタン </summary>
	Jump,

	/// <summary> スライディングボタン </summary>
	Sliding,

	/// <summary> ヘッドホン挿入 </summary>
	Headphone,

	/// <summary>
	/// Four stick directions as buttons: P and M pair with plus and minus on the X and Y axes.
	/// </summary>
	StickClickPX,

	StickClickMX,

	StickClickPY,

	StickClickMY,

	/// <summary> 割り当てなし（対応するボタンがない） </summary>
	Nothing,
}
