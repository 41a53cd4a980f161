/*
 * Checks land mine hits on players, attack hits, and booting from input.
 */
using UnityEngine;

public interface IWaterMelonLandMineJudgement
{
	bool CheckPlayerHit(int entryNumber, BattleTeamDefs.EntryTeam team);
	bool CheckAttackHit();
	bool CheckBooting(IChaseBattleInput input);
}
