/*
 * Server-side handling of players entering, staying in and leaving charge points, passing each
 * event on to the player key-power store. Enter filters out players who are not Getters and teams
 * whose master keys are already full, and only then fires OnEnter and starts charging. Stay and
 * Leave apply no such filter, and Leave updates the key-power store before it raises OnLeave.
 */
using System;

public class ServerChargePointJudgement : IChargePointJudgement, IDisposable
{
	/// <summary>
	/// 使用するGameMainのDataStore
	/// </summary>
	IGameMainDataStores gameMainDataStores;

	/// <summary>
	/// 誰のどこに入ったか通知
	/// </summary>
	public Action<int, int> OnEnter { get; set; }

	/// <summary>
	/// 誰が離れたか通知
	/// </summary>
	public Action<int> OnLeave { get; set; }
	
 	public ServerChargePointJudgement(IGameMainDataStores iGMDS)
	{
		gameMainDataStores = iGMDS;
	}
    
	public void Dispose()
	{
		// Only the store reference is dropped; Enter, Stay and Leave all read it, so they are not
		// meant to be called after Dispose.
		gameMainDataStores = null;
	}
    
	/// <summary>
	/// チャージポイントに入った
	/// </summary>
	/// <param name="entryNumber">Number.</param>
	/// <param name="chargePointId">Charge point identifier.</param>
	public void Enter(int entryNumber, int chargePointId)
	{
		var team = gameMainDataStores.BattleTeamStore.Member(entryNumber);
		if (team.Role != ChaseGame.GameConstants.Role.Getter)
		{
			return;
		}

		if (gameMainDataStores.MasterKeyStore.IsFull(team.Team))
		{
			return;
		}
		
		if (OnEnter != null)
		{
			OnEnter(entryNumber, chargePointId);
		}
		
    	var cp = gameMainDataStores.ChargePointStore.ChargePoints[chargePointId];
	    gameMainDataStores.PlayerKeyPowerStore.ServerGetterEnterChargePoint(entryNumber, cp);
    }
	
	/// <summary>
	/// チャージポイントに入っている 
	/// </summary>
	/// <param name="entryNumber">Number.</param>
	/// <param name="chargePointId">Charge point identifier.</param>
	public void Stay(int entryNumber, int chargePointId)
	{
		// Stay does not repeat the role and full-key checks from Enter, so the key-power store
		// gets stay updates for whichever entry number the caller passes.
		var cp = gameMainDataStores.ChargePointStore.ChargePoints[chargePointId];
		gameMainDataStores.PlayerKeyPowerStore.ServerGetterStayChargePoint(entryNumber, cp);
	}
	
	/// <summary>
	/// チャージポイントから離れた
	/// </summary>
	/// <param name="entryNumber">Number.</param>
	public void Leave(int entryNumber)
	{
		gameMainDataStores.PlayerKeyPowerStore.ServerGetterLeaveChargePoint(entryNumber);
		
		if (OnLeave != null)
		{
			OnLeave(entryNumber);
		}
	}
}
