/*
 * Server-side item checks that hand each call to the item data store; possession also requires the
 * player's unit to be a Getter.
 */
using static ChaseGame.GameConstants;

// ServerでItemを判定する処理
public class ServerItemJudgement : IItemJudgement
{
	// 使用するGameMainのDataStore
	IGameMainDataStores gameMainDataStores;
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ServerItemJudgement(IGameMainDataStores iGMDS)
	{
		gameMainDataStores = iGMDS;
	}

	public bool CanUseItem(int entryNumber)
	{
		return gameMainDataStores.ItemDataStore.CanUse(entryNumber);
	}
	
	public bool CheckIsPossessItem(int entryNumber)
	{
		// The role comes from the battle player unit's team member rather than the team store, so
		// this relies on a unit existing for the entry.
		var member1IsGetter = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit (entryNumber).TeamMember.Role == Role.Getter;
        return member1IsGetter && gameMainDataStores.ItemDataStore.GetIsAllowd(entryNumber);
	}
	public void UseItem(int entryNumber)
	{
		gameMainDataStores.ItemDataStore.UseItem(entryNumber);
	}

	public void Activate(int entryNumber, int activatedId)
	{
		gameMainDataStores.ItemDataStore.ActivateItem(entryNumber, activatedId);
	}
}
