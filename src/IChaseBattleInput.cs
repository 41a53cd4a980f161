using ChaseGame;

/// <summary> ユーザー入力のインターフェイス </summary>
public interface IChaseBattleInput
{
	/// <summary> ジャンプボタンが押されているか？ </summary>
	bool IsJumpButtonOn();
	/// <summary> スライディングボタンが押されているか？ </summary>
	bool IsSlideButtonOn();
	/// <summary> 通常攻撃ボタンが押されているか？ </summary>
	bool IsActionButtonOn();
	/// <summary> ダッシュボタンが押されているか？ </summary>
	bool IsDashButtonOn();
	/// <summary> 特殊ボタンが押されているか？ </summary>
	bool IsSpecialButtonOn();
	/// <summary> スキル切り替えボタンが押されているか？ </summary>
	bool IsSkillChangeButtonOn();
	/// <summary>
	/// Press methods sit beside the On methods; their difference is not shown here.
	/// </summary>
	bool IsJumpButtonPress();
	/// <summary>
	/// Slide press.
	/// </summary>
	bool IsSlideButtonPress();
	/// <summary>
	/// Action press.
	/// </summary>
	bool IsActionButtonPress();
	/// <summary>
	/// Dash press.
	/// </summary>
	bool IsDashButtonPress();
	/// <summary>
	/// Special press.
	/// </summary>
	bool IsSpecialButtonPress();

	/// <summary> 横移動押し方向の方向(-1.0 から 1.0) </summary>
	float GetHorizontal();

	/// <summary> 縦移動押し方向の方向(-1.0 から 1.0) </summary>
	float GetVertical();

	/// <summary> 現在使用中のスキル （パスコIDの値 ※スキル001Aは登場順に資源を定めていないけど・・・） </summary>
	GameConstants.Skill CurrentSkill();

	/// <summary>
	/// Turns input on or off; the state can be read back through IsEnable.
	/// </summary>
	void SetEnable(bool isEnable);
	/// <summary>
	/// Current enable state.
	/// </summary>
	bool IsEnable { get; }
}
