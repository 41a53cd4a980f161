using System.Collections.Generic;

/// <summary>
/// Hit checks between battle player units, keeping the last killer and target.
/// </summary>
public interface IAttackJudgement
{
	/// <summary>
	/// 攻撃をした人（最後の判定で当たった人）この　set が直ぐは出来ないので注意。
	/// </summary>
	BattlePlayerUnit LastKiller { get; }

	/// <summary>
	/// 攻撃をされた人（最後の判定で当たった相手）この　set が直ぐは出来ないので注意。
	/// </summary>
	BattlePlayerUnit LastTarget { get; }
	/// <summary>
	/// Declared as interface types, while LastKiller and LastTarget use the concrete class.
	/// </summary>
	IBattlePlayerUnit SkillKiller { get; }
	List<IBattlePlayerUnit> TargetList { get; }
	void ClearTarget();

	/// <summary>
	/// 攻撃判定する(spread,onceHit等を処理する)
	/// 状態に注意。（死亡フラグ、攻撃対象）
	/// 今回の判定で True ... もう当たらない, False ... 判定は終了してない
	/// </summary>
	bool SingleHitCheck(BattlePlayerUnit attacker, BattlePlayerUnit target);

	/// <summary>
	///  攻撃判定する(multiHitを処理する。定期的に promoterに呼び出される)
	///  状態に注意。（死亡フラグ、攻撃対象）
	/// </summary>
	bool MultiHitCheck(IBattlePlayerUnit attacker, IBattlePlayerUnit target);
	/// <summary>
	/// Switches on or off a mode in which hits do no damage.
	/// </summary>
	void ChangeNoDamageMode(bool enable);
}
