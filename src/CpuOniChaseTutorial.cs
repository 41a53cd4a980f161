/*
 * Tutorial chaser that always targets the nearest Getter still up, and never attacks or dashes.
 */
using System.Collections.Generic;
using UnityEngine;
using static ChaseGame.GameConstants;
using ChaseGame;

public class CpuOniChaseTutorial : ACpuOniChase {

    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList) {
        var distance        = float.MaxValue;
        foreach(var bpu in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits) {
            if (bpu.TeamMember.Role != Role.Getter || bpu.TeamMember.IsDown)
                continue;
            var searchedDistnace = situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber, bpu.EntryNumber);
            // Strict greater-than keeps the earlier Getter on ties.
            if (distance > searchedDistnace) {
                TargetPosition = bpu.Rigidbody.position;
                distance = searchedDistnace;
                TargetBPU = bpu;
            }
        }

        // TO_ENEMY is returned even when no Getter qualifies; TargetBPU and TargetPosition then
        // keep their previous values.
        return CpuTargetAction.TO_ENEMY;;
    }

    public override bool IsOniAttackInput(int targetEntryNumber, float distance, bool isExternal){
        return false;
    }

    public override bool IsOniDashInput(float distance, bool dashableInAction) {
        return false;
    }
}
