/*
 * Server-side decision on whether a player may check a check point, answered by invoking a
 * callback rather than by returning a value. A per-player flag blocks checking while the item
 * effect with id 8 is enabled and allows it again when that effect ends; the constructor
 * subscribes to the item store so the flag follows those changes. Check accepts only Getters on
 * unchecked points in the match-making and team-making phases, and in the normal, overtime and
 * sudden-death phases it also requires that the team's master keys are not full.
 */
using static ChaseGame.GameConstants;
using System;

public class ServerCheckPointJudgement : ICheckPointJudgement, IDisposable
{
	/// <summary>
	/// プレイヤー毎の情報
	/// </summary>
	private class ByPlayer
	{
		public bool isCheckable;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ByPlayer()
		{
			isCheckable = true;
		}
	}

	/// <summary>
	/// 使用するGameMainのDataStore
	/// </summary>
	private IGameMainDataStores gameMainDataStores;
	/// <summary>
	/// プレイヤー情報
	/// </summary>
	private IBattleTeamMember[] battleTeamMembers;
	private ICheckPointStore checkPointStore;
	private ICheckPoint[] checkPoints;
	private ByPlayer[] byPlayers;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ServerCheckPointJudgement (IGameMainDataStores iGMDS)
	{
		gameMainDataStores = iGMDS;
		battleTeamMembers = gameMainDataStores.BattleTeamStore.Members;
		checkPointStore = gameMainDataStores.CheckPointStore;
		checkPoints = checkPointStore.CheckPoints;

		// Per-player state has six fixed entries, independent of the member count in the team
		// store; entry numbers outside 0 to 5 get no ByPlayer and are always refused.
		byPlayers = new ByPlayer[6];
		for (int i = 0; i < byPlayers.Length; i++)
		{
			byPlayers[i] = new ByPlayer();
		}
		
		IItemDataStore itemStore = gameMainDataStores.ItemDataStore;
		itemStore.OnChangeEffect += OnChangeItemEffect;
	}


	public void Dispose()
	{
		gameMainDataStores = null;
		battleTeamMembers = null;
		checkPointStore = null;
		checkPoints = null;
		for (int i = 0; i < byPlayers.Length; i++)
		{
			byPlayers[i] = null;
		}
		byPlayers = null;
	}
	
	/// <summary>
	/// Check the specified entryNumber, role, team, checkPointId, and callback.
	/// </summary>
	/// <param name="entryNumber">Entry number.</param>
	/// <param name="role">Role.</param>
	/// <param name="team">Team.</param>
	/// <param name="checkPointId">Check point identifier.</param>
	/// <param name="okCallback">Callback.</param>
	public void Check(int checkPointId, int entryNumber, Role role, BattleTeamDefs.EntryTeam team, Action okCallback)
	{
		var gamePhase = gameMainDataStores.PhaseStore.Phase;
		if ((gamePhase == GameMainPhaseDefine.Phase.Normal) ||
			(gamePhase == GameMainPhaseDefine.Phase.OverTime) ||
			(gamePhase == GameMainPhaseDefine.Phase.SuddenDeath))
		{
			// An entry number out of range yields null here, so the condition below fails instead
			// of indexing past the array.
			ByPlayer bpl = (null != byPlayers) && (0 <= entryNumber) && (entryNumber < byPlayers.Length) ? byPlayers[entryNumber] : null;
	
			if ((role == Role.Getter) &&
				(!gameMainDataStores.MasterKeyStore.IsFull(team)) &&
				(null != bpl) &&
				bpl.isCheckable &&
				!checkPoints[checkPointId].Checked)
			{
				if (null != okCallback)
				{
					okCallback();
				}
			}
		}
		else if ((gamePhase == GameMainPhaseDefine.Phase.MatchMaking) ||
			(gamePhase == GameMainPhaseDefine.Phase.MatchTeamMaking))
		{
			ByPlayer bpl = (null != byPlayers) && (0 <= entryNumber) && (entryNumber < byPlayers.Length) ? byPlayers[entryNumber] : null;

			if ((role == Role.Getter) &&
				(null != bpl) &&
				bpl.isCheckable &&
				!checkPoints[checkPointId].Checked)
			{
				if (null != okCallback)
				{
					okCallback();
				}
			}
		}
	}
	
	/// <summary>
	/// Grants unconditionally: any non-null callback is invoked at once, with no phase, role or
	/// player check.
	/// </summary>
	public void CheckFull(Action okCallback)
	{
		if (null != okCallback)
		{
			okCallback();
		}
	}

	public void OnChangeItemEffect(int entryNumber, int itemId, bool enable)
	{
		// Testing byPlayers for null lets this handler return quietly once Dispose has cleared the
		// array.
		ByPlayer bpl = (null != byPlayers) && (0 <= entryNumber) && (entryNumber < byPlayers.Length) ? byPlayers[entryNumber] : null;
		if (null == bpl)
		{
			return;
		}

		if (itemId == 8)
		{
			// Enabling the effect blocks checking and disabling it allows checking again; effects
			// with other item ids leave the flag alone.
			bpl.isCheckable = !enable;
		}
	}
}
