/// IUJKHardwareIOインターフェース
/// 値取得メソッド群
public interface IUJKHardwareIOGetValue
{
	bool GetTest();
	bool GetService();
	bool GetCoin();
	bool GetDash(); //[SubPanel]
	bool GetSkill(); //[Start]
	bool GetAttack(); //ATTACK
	bool GetJump(); //JUMP
	bool GetSliding(); //WARP
	bool GetHeadphone();
	int GetStickX();
	int GetStickY();
	/// <summary>
	/// From here on the members set outputs rather than read values.
	/// </summary>
	void SetSkillLamp(bool on);
	void SetCoinBlocker(bool on);
	void SetCoinCoounter(int val);
	void SetAmpVolume(int val);
	/// <summary>
	/// A byte return limits the coin count to 0 through 255.
	/// </summary>
	byte GetCoinCount();
}
