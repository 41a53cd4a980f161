// サーバでの、breakableObjectの判定入口
public class ServerBreakableObjectJudgement : IBreakableObjectJudgement
{
	// 使用するGameMainのDataStore
	IGameMainDataStores gameMainDataStores;
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ServerBreakableObjectJudgement(IGameMainDataStores iGMDS)
	{
		gameMainDataStores = iGMDS;
	}

	/// <summary>
	/// 攻撃が入った
	/// </summary>
	public bool AttackCheck(int attackerEntryNumber, IBreakableObject iBO)
	{
		// Only an object with positive LifePoint takes one point of damage and counts as hit; an
		// object already at zero or below is left untouched and the attack returns false.
		if (iBO.LifePoint > 0)
		{
			//まだ壊れていないのなら、lifePointを１減らす
			//壊れるなら、壊れる初めにBreakするので、ここでLifePoint減らして判断
			iBO.Damage(1);
			return true;
		}
		return false;
	}
}
