/*
 * Chooses the movement target and action for a CPU unit heading for the goal. RenewTarget finds
 * the nearest opponent with RenewTargetEnemy; when that opponent is within 5 units, the unit flees
 * toward a charge point. Otherwise an ordered chain runs in which the first rule that yields a
 * position wins: carry on to or leave an attack point, keep heading for the escape button, go to
 * an attack point near the end when close to the gate, go to a wait point, and finally go to the
 * escape button. The incoming action decides which early rules apply, so a goal once taken
 * persists across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class BeginnerCpuHitoGoToGoal : ACpuHitoGoToGoal
{
    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList)
    {
        var resultAction = cpuTargetAction;
        Vector3? setTargetPosistion = null;

        TargetBPU = RenewTargetEnemy();
        var sqrDistanceToEnemy = float.MaxValue;
        if (TargetBPU != null) sqrDistanceToEnemy = situationData.GetSqrDistanceBwCharacters(TargetBPU.EntryNumber, playerUnit.EntryNumber);
        // Squared 25 means the unit flees when the nearest opponent is closer than 5 units.
        if (sqrDistanceToEnemy < NEAR_ENEMY_SQR_DISTANCE && TargetBPU != null)   // 近くに敵がいるときは逃げる
        {
            var enemyVector = situationData.GetCharaToCharaVectores(TargetBPU.EntryNumber, playerUnit.EntryNumber);
            var chargePointAngle = float.MaxValue;
            foreach (var chargePoint in gameMainDataStores.ChargePointStore.ChargePoints)
            {
                var distance = situationData.GetSqrDistanceBwCharaAndChargePoint(playerUnit.EntryNumber, chargePoint.Id);

                var chargePointVector = chargePoint.Transform.position - playerUnit.Rigidbody.position;
                var angle = Mathf.Abs(Vector3.Angle(enemyVector, chargePointVector));
                // Only charge points farther than 10 units (squared 100) qualify. If none does,
                // TargetPosition stays unchanged while the action still becomes TO_HITO_RUNAWAY.
                if (angle < chargePointAngle && distance > CHARGEING_RUNAWAY_SQR_DISTANCE_THRESHOLD)
                {
                    setTargetPosistion = chargePoint.Transform.position;
                    chargePointAngle = angle;
                }
            }
            resultAction = CpuTargetAction.TO_HITO_RUNAWAY;
        }
        else
        {
            // TimeLeft counts down, so the attack phase covers the last 10 seconds.
            var isStartAttack = (gameMainDataStores.BattleTimerStore.TimeLeft <= ATTACKABLE_TIME);

            if (cpuTargetAction == CpuTargetAction.TO_HITO_ESCAPE_ATTACKPOINT)
            {
                var item = searchNearAttackPositionIndex();
                var distance = situationData.GetSqrDistanceBwPlayerAndAttackPosition(playerUnit.EntryNumber, (int)item);

                // During the attack phase, coming within 6 units (squared 36) of the nearest
                // attack point switches the goal to the escape button. Otherwise the unit keeps
                // heading to that attack point.
                if (isStartAttack && distance < IGNORE_ATTACK_POINT_SQR_DISTANCE_THRESHOLD)
                {
                    setTargetPosistion = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
                    resultAction = CpuTargetAction.TO_HITO_ESCAPE_GOAL;
                }
                else if(item != null)
                {
                    setTargetPosistion = situationData.AttackPoints[(int)item].position;
                    resultAction = CpuTargetAction.TO_HITO_ESCAPE_ATTACKPOINT;
                }
            }

            // A unit already heading for the escape button keeps that goal, so the later wait
            // point rule cannot pull it back.
            if (setTargetPosistion == null && cpuTargetAction == CpuTargetAction.TO_HITO_ESCAPE_GOAL)
            {
                setTargetPosistion = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
                resultAction = CpuTargetAction.TO_HITO_ESCAPE_GOAL;
            }

            // The gate distance check allows 20 units (squared 400) before the unit turns toward
            // an attack point.
            if (setTargetPosistion == null && isStartAttack && isMyselfNearGoal())
            {
                var index = searchNearAttackPositionIndex();
                if (index.HasValue)
                {
                    setTargetPosistion = situationData.AttackPoints[index.Value].position;
                    resultAction = CpuTargetAction.TO_HITO_ESCAPE_ATTACKPOINT;
                }
            }

            // 近くに敵がいないときはいったん WaitPoint まで移動
            if (setTargetPosistion == null && situationData.WaitPoints.Count() > default(int))
            {
                var index = SearchNearWaitPositionIndex();

                if (index.HasValue)
                {
                    // The wait point position is offset by PlaneNoise with distance 3 before it
                    // becomes the target.
                    setTargetPosistion =  situationData.WaitPoints[index.Value].position + PlaneNoise(NOISE_DISTANCE);
                    resultAction = CpuTargetAction.TO_HITO_ESCAPE_WAIT;
                }
            }

            // The escape button is the final fallback, so the rule chain always yields a position.
            if (setTargetPosistion == null)
            {
                setTargetPosistion = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
                resultAction = CpuTargetAction.TO_HITO_ESCAPE_GOAL;
            }
        }

        if (setTargetPosistion != null)
        {
            TargetPosition = setTargetPosistion.Value;
        }

        return resultAction;
    }

    /// <summary>
    /// Returns null when there are no wait points. Otherwise it returns the index of the smallest
    /// squared distance, keeping the earlier index on ties.
    /// </summary>
    private int? SearchNearWaitPositionIndex()
    {
        if (situationData.WaitPoints.Count() <= default(int))
            return null;

        var minDistance = float.MaxValue;
        var targetPosition = default(int);

        for(int i = 0; i < situationData.WaitPoints.Count(); i++)
        {
            var distance = situationData.GetSqrDistanceBwPlayerAndWaitPosition(playerUnit.EntryNumber, i);

            if (distance < minDistance)
            {
                minDistance = distance;
                targetPosition = i;
            }
        }
        return targetPosition;
    }

    /// <summary>
    /// Same nearest-index search as SearchNearWaitPositionIndex, applied to attack points.
    /// </summary>
    private int? searchNearAttackPositionIndex()
    {
        if (situationData.AttackPoints.Count() <= default(int))
            return null;

        var minDistance = float.MaxValue;
        var targetPosition = default(int);

        for (int i = 0; i < situationData.AttackPoints.Count(); i++)
        {
            var distance = situationData.GetSqrDistanceBwPlayerAndAttackPosition(playerUnit.EntryNumber, i);

            if (distance < minDistance)
            {
                minDistance = distance;
                targetPosition = i;
            }
        }
        return targetPosition;
    }

    private bool isMyselfNearGoal()
    {
        return situationData.GetSqrDistanceBwCharaAndGate(playerUnit.EntryNumber) <= START_ATTACK_SQR_DISTANCE_HITO_TO_GOAL;
    }

    /// <summary>
    /// Scans all units without checking IsDown, so a downed opponent can still count as the nearest
    /// threat. Units on this unit's own team are skipped, which also excludes this unit itself.
    /// </summary>
    private IBattlePlayerUnit RenewTargetEnemy()
    {
        IBattlePlayerUnit[] enemyInfos = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        var nearestEnemyDistance = float.MaxValue;
        IBattlePlayerUnit result = null;

        foreach (var item in enemyInfos)
        {
            if (playerUnit.TeamMember.Team == item.TeamMember.Team) continue;
            var distance = situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber, item.EntryNumber);
            if (distance < nearestEnemyDistance)
            {
                result = item;
                nearestEnemyDistance = distance;
            }
        }
        return result;
    }


    /// <summary>
    /// Squared value: a radius of 5 units.
    /// </summary>
    const float NEAR_ENEMY_SQR_DISTANCE = 25.0f;
    const float NOISE_DISTANCE = 3f;
    const float ATTACKABLE_TIME = 10.0f; // *  秒前
    /// <summary>
    /// Squared, so comparisons use squared distances without a square root.
    /// </summary>
    const float START_ATTACK_SQR_DISTANCE_HITO_TO_GOAL = 20f * 20f;   // ヒトがゴールから 20 メートル以内にいれば
    const float IGNORE_ATTACK_POINT_DISTANCE_THRESHOLD = 6;    
    const float IGNORE_ATTACK_POINT_SQR_DISTANCE_THRESHOLD = IGNORE_ATTACK_POINT_DISTANCE_THRESHOLD * IGNORE_ATTACK_POINT_DISTANCE_THRESHOLD;

    const float CHARGEING_RUNAWAY_DISTANCE_THRESHOLD = 10f;
    const float CHARGEING_RUNAWAY_SQR_DISTANCE_THRESHOLD = CHARGEING_RUNAWAY_DISTANCE_THRESHOLD * CHARGEING_RUNAWAY_DISTANCE_THRESHOLD;
}
