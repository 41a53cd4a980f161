/*
 * Server-side gate for the escape point: a player's entry goes on to the escape button store only
 * when the button is enabled, the battle is not fully over, no role change is pending and the
 * player is a Getter.
 */
using static ChaseGame.GameConstants;
using System;
using System.Linq;

public class ServerEscapeJudgement : IEscapeJudgement, IDisposable
{
	private IGameMainDataStores gameMainDataStores;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public ServerEscapeJudgement(IGameMainDataStores iGMDS)
	{
		gameMainDataStores = iGMDS;
	}
	
	public void Dispose()
	{
			gameMainDataStores = null;
	}
	
	public void EnterCheck(int entryNumber)
    {
		var escapeButtonStore = gameMainDataStores.EscapeButtonStore;
		var gamePhaseStore = gameMainDataStores.RuleJudgements.Phase;
		var roleJudgement = gameMainDataStores.RuleJudgements.Role;

		if ((escapeButtonStore.EscapeButton.Enabled) && 
			!gamePhaseStore.IsOverBattle &&
			!roleJudgement.IsChangeReady &&
			(gameMainDataStores.BattleTeamStore.Member(entryNumber).Role == Role.Getter))
        {
            escapeButtonStore.ServerEnter(entryNumber);
        }
    }

	public void DebugEnter()
	{
		// Takes the first Getter in the member list; First throws when no member is a Getter.
		var Member = gameMainDataStores.BattleTeamStore.Members.First(m => m.Role == Role.Getter);
		EnterCheck(Member.EntryNumber);
	}
}
