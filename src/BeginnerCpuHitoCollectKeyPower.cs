/*
 * Chooses where a CPU unit moves while key power is being collected, and which action it reports.
 * RenewTarget first asks whether this unit is the opponent nearest to the first non-CPU unit. If
 * it is, it shadows that unit and picks the charge points and unchecked check points closest to
 * it. Otherwise it tracks an enemy through RenewTargetEnemy and either collects around itself or,
 * when that enemy is within RunawaySqrDistance, flees toward a check point. TargetPosition,
 * TargetBPU and targetKeyPowerIndex persist between calls, so a wait keeps the previous position
 * and a chosen check point is kept until it is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class BeginnerCpuHitoCollectKeyPower : ACpuHitoCollectKeyPower
{
    /// <summary>
    /// The incoming action is returned unchanged on every wait branch, so a wait action keeps being
    /// reported on later calls until IsWait turns false.
    /// </summary>
    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList)
    {
        var resultAction = cpuTargetAction;

        var receptionUnit = GetReceptionPlayer();
        // True only when this CPU is the nearest standing opponent of the first human unit, so at
        // most one CPU per team-distance ranking takes the shadowing branch.
        if (IsReceptionPlayer(receptionUnit))
        {
            TargetBPU = receptionUnit;

            var sqrDistanceToEnemy = float.MaxValue;
            if (TargetBPU != null) sqrDistanceToEnemy = situationData.GetSqrDistanceBwCharacters(TargetBPU.EntryNumber, playerUnit.EntryNumber);
            var keyPower = situationData.GetKeyPower(playerUnit.EntryNumber);
            // Waiting takes priority over charging and collecting; Wait returns the current
            // TargetPosition, so the unit stays on its previous goal.
            if (IsWait(resultAction, sqrDistanceToEnemy))
            {
                TargetPosition = Wait();
            }
            else if (IsGoingToChargePoint(keyPower))
            {
                TargetPosition = SearchChargePointNearTargetPlayer(receptionUnit);
                // The wait-charge action is chosen only once the unit is within 0.6 units of the
                // chosen charge point and charging is still allowed 10 seconds ahead.
                resultAction = IsHitoCharge(playerUnit.Rigidbody.position, TargetPosition) ? CpuTargetAction.TO_HITO_COLLECT_WAIT_CHARGE : CpuTargetAction.TO_HITO_COLLECT_CHARGE;
            }
            else
            {
                // targetKeyPowerIndex holds a CheckPointID that is used directly as an index into
                // CheckPoints, so this lookup relies on IDs matching array positions.
                ICheckPoint currentCheckPoint = targetKeyPowerIndex.HasValue ? gameMainDataStores.CheckPointStore.CheckPoints[targetKeyPowerIndex.Value] : null;
                // A new check point is searched for only when none is held or the held one is
                // already checked, so the unit does not switch goals every call.
                if (currentCheckPoint == null || currentCheckPoint.Checked)
                {
                    targetKeyPowerIndex = SearchKeyPowerIndexNearTargetPlayer(receptionUnit);
                }
                // When no unchecked check point is left, TargetPosition keeps its old value but
                // the action still becomes TO_HITO_COLLECT_CHECK.
                if(targetKeyPowerIndex.HasValue)
                    TargetPosition = gameMainDataStores.CheckPointStore.CheckPoints[targetKeyPowerIndex.Value].GetTransform.position;
                resultAction = CpuTargetAction.TO_HITO_COLLECT_CHECK;
            }
        }
        else
        {
            TargetBPU = RenewTargetEnemy(inSightEnemyList);

            var sqrDistanceToEnemy = float.MaxValue;
            if (TargetBPU != null) sqrDistanceToEnemy = situationData.GetSqrDistanceBwCharacters(TargetBPU.EntryNumber, playerUnit.EntryNumber);
            // With no enemy, or one farther than 8 units (squared 64), the unit collects around
            // its own position instead of running away.
            if (TargetBPU == null || sqrDistanceToEnemy > RunawaySqrDistance)
            {
                var keyPower = situationData.GetKeyPower(playerUnit.EntryNumber);
                if (IsWait(resultAction, sqrDistanceToEnemy))
                {
                    TargetPosition = Wait();
                }
                else if (IsGoingToChargePoint(keyPower))
                {
                    TargetPosition = SearchNearChargePoint();
                    resultAction = IsHitoCharge(playerUnit.Rigidbody.position, TargetPosition) ? CpuTargetAction.TO_HITO_COLLECT_WAIT_CHARGE : CpuTargetAction.TO_HITO_COLLECT_CHARGE;
                }
                else
                {
                    ICheckPoint currentCheckPoint = targetKeyPowerIndex.HasValue ? gameMainDataStores.CheckPointStore.CheckPoints[targetKeyPowerIndex.Value] : null;
                    if (currentCheckPoint == null || currentCheckPoint.Checked)
                    {
                        targetKeyPowerIndex = SearchNearKeyPowerIndex();
                    }
                    if (targetKeyPowerIndex.HasValue)
                        TargetPosition = gameMainDataStores.CheckPointStore.CheckPoints[targetKeyPowerIndex.Value].GetTransform.position;
                    resultAction = CpuTargetAction.TO_HITO_COLLECT_CHECK;
                }
            }
            else
            {
                Vector3? setTargetPosistion = null;
                // Clearing the held check point makes the next collect pass search afresh instead
                // of resuming a goal chosen before the escape.
                targetKeyPowerIndex = null;

                // Here the squared distance is at most 64, so a WAIT_CHARGE action (which needs at
                // least 64) can continue only at exactly 64. WAIT_WARP keeps waiting while the
                // enemy is at least 3 units away.
                if (IsWait(resultAction, sqrDistanceToEnemy))
                {
                    setTargetPosistion = Wait();
                }

                if (setTargetPosistion == null)
                {
                    // The runaway search does not skip checked points, so the flight target may be
                    // a check point that is already collected.
                    targetKeyPowerIndex = RunawayKeyPowerIndex();
                    if (targetKeyPowerIndex.HasValue)
                        setTargetPosistion = gameMainDataStores.CheckPointStore.CheckPoints[targetKeyPowerIndex.Value].GetTransform.position;
                    resultAction = CpuTargetAction.TO_HITO_RUNAWAY;
                }

                if (setTargetPosistion != null) TargetPosition = setTargetPosistion.Value;
            }
        }
        return resultAction;
    }

    public override bool IsCloseShutter(Vector3 currentPos, Vector3 target, int enemyEntryNumber)
    {
        return false;
    }

    public override bool IsHitoCharge(Vector3 currentPos, Vector3 target)
    {
        // Uses true distance rather than squared distance, so the 0.6 threshold is in world units.
        return IsEnableChargeAction(10f) && Vector3.Magnitude(currentPos - target) < NEAR_CHARGE_POINT_THRESHOLD_DISTANCE;
    }

    public override bool IsHitoDashInput(float sqrDistance, CpuTargetAction cpuTargetAction, bool dashableInAction)
    {
        return false;
    }

    public override bool OnCrisis(IBattlePlayerUnit targetBPU)
    {
        return false;
    }

    /// <summary>
    /// Falls back to the current TargetPosition when the store has no charge points. Ties keep the
    /// first point found, because the comparison is strict.
    /// </summary>
    public Vector3 SearchNearChargePoint()
    {
        var minDistance = float.MaxValue;
        var targetPosition = TargetPosition;

        IChargePoint[] chargePoints = gameMainDataStores.ChargePointStore.ChargePoints;
        foreach (var chargePoint in chargePoints)
        {
            var distance = situationData.GetSqrDistanceBwCharaAndChargePoint(playerUnit.EntryNumber, chargePoint.Id);

            if (distance < minDistance)
            {
                targetPosition = chargePoint.Transform.position;
                minDistance = distance;
            }
        }
        return targetPosition;
    }

    /// <summary>
    /// Same search as SearchNearChargePoint, but distances are measured from the given unit rather
    /// than from this CPU.
    /// </summary>
    public Vector3 SearchChargePointNearTargetPlayer(IBattlePlayerUnit unit)
    {
        var minDistance = float.MaxValue;
        var targetPosition = TargetPosition;

        IChargePoint[] chargePoints = gameMainDataStores.ChargePointStore.ChargePoints;
        foreach (var chargePoint in chargePoints)
        {
            var distance = situationData.GetSqrDistanceBwCharaAndChargePoint(unit.EntryNumber, chargePoint.Id);

            if (distance < minDistance)
            {
                targetPosition = chargePoint.Transform.position;
                minDistance = distance;
            }
        }
        return targetPosition;
    }
    /// <summary>
    /// Returns the CheckPointID of the nearest unchecked check point, or null when every check
    /// point is checked.
    /// </summary>
    public int? SearchNearKeyPowerIndex()
    {
        var minDistance = float.MaxValue;
        int? targetPosition = null;

        foreach (var item in gameMainDataStores.CheckPointStore.CheckPoints)
        {
            if (item.Checked) continue;
            var distance = situationData.GetSqrDistanceBwCharaAndCheckPoint(playerUnit.EntryNumber, item.CheckPointID);

            if (distance < minDistance)
            {
                targetPosition = item.CheckPointID;
                minDistance = distance;
            }
        }
        return targetPosition;
    }

    public int? SearchKeyPowerIndexNearTargetPlayer(IBattlePlayerUnit unit)
    {
        var minDistance = float.MaxValue;
        int? targetPosition = null;

        foreach (var item in gameMainDataStores.CheckPointStore.CheckPoints)
        {
            if (item.Checked) continue;
            var distance = situationData.GetSqrDistanceBwCharaAndCheckPoint(unit.EntryNumber, item.CheckPointID);

            // The guard tests the running minimum, not the candidate, so no replacement happens
            // once a point within squared 4 (2 units) is held. For example, with points at squared
            // 9, 3 and 1, the point at 9 is taken, then the point at 3 replaces it, and the point
            // at 1 is skipped because 3 > 4 is false.
            if (distance < minDistance && minDistance > IGNORE_RECEPTION_PLAYER_KEYPOWER_THRESHOLD_SQR_DISTANCE)
            {
                targetPosition = item.CheckPointID;
                minDistance = distance;
            }
        }
        return targetPosition;
    }

    /// <summary>
    /// Tries to keep a stable target. A freshly seen enemy replaces the current target only if it
    /// is the same unit, ThinkLevel is 3 or less, or it is closer than the remembered distance.
    /// Otherwise the old target is kept during the lose-sight grace period.
    /// </summary>
    private IBattlePlayerUnit RenewTargetEnemy(List<IBattlePlayerUnit> inSightEnemyList)
    {
        IBattlePlayerUnit renewTargetBDU = null;
        IBattlePlayerUnit searchEnemyInfo = SearchNearEnemyInSight(inSightEnemyList, SettingTargetDistance);

        if (searchEnemyInfo != null && !searchEnemyInfo.TeamMember.IsDown)
        {
            var sqrDistanceToEnemy = situationData.GetSqrDistanceBwCharacters(searchEnemyInfo.EntryNumber, playerUnit.EntryNumber);

            if (TargetBPU != null && !TargetBPU.TeamMember.IsDown)
            {
                if (TargetBPU.EntryNumber == searchEnemyInfo.EntryNumber || ThinkLevel <= 3 || recognizingTargetDist > sqrDistanceToEnemy)
                {
                    renewTargetBDU = searchEnemyInfo;
                    recognizingTargetDist = sqrDistanceToEnemy;
                    // int.MinValue marks the lose-sight timer as not running; IsLoseSightOfTarget
                    // starts it on its next call.
                    loseSightOfTargetStartTime = int.MinValue;
                }
                else if (!IsLoseSightOfTarget())
                {
                    renewTargetBDU = TargetBPU;
                }
            }
            else
            {
                renewTargetBDU = searchEnemyInfo;
                recognizingTargetDist = sqrDistanceToEnemy;
                loseSightOfTargetStartTime = int.MinValue;
            }
        }
        else if (TargetBPU != null && !TargetBPU.TeamMember.IsDown && !IsLoseSightOfTarget())
        {
            renewTargetBDU = TargetBPU;
        }

        // Dropping the target also forgets its remembered distance, so the next enemy seen is
        // accepted at any distance.
        if (renewTargetBDU == null)
        {
            recognizingTargetDist = float.MaxValue;
            loseSightOfTargetStartTime = int.MinValue;
        }

        return renewTargetBDU;
    }

    private bool IsLoseSightOfTarget()
    {
        var result = true;

        // Any value of 0 or less counts as not started, so the timer starts at the current
        // TimeLeft.
        if (loseSightOfTargetStartTime <= 0)
        {
            loseSightOfTargetStartTime = gameMainDataStores.BattleTimerStore.TimeLeft;
        }

        // TimeLeft counts down, so the elapsed time is start minus now. For example, starting at
        // 120, the target is still held at 119 (1 ≤ 1) and is lost at 118.
        if (loseSightOfTargetStartTime - gameMainDataStores.BattleTimerStore.TimeLeft <= LoseSightTime)
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Only the two wait actions can continue. A charge wait needs the enemy at least 8 units away
    /// and some own key power; a warp wait needs the enemy at least 3 units away (squared 9).
    /// </summary>
    public bool IsWait(CpuTargetAction action, float sqrDistanceToEnemy)
    {
        if (action == CpuTargetAction.TO_HITO_COLLECT_WAIT_CHARGE)
        {
            return sqrDistanceToEnemy >= RunawaySqrDistance && situationData.GetKeyPower(playerUnit.EntryNumber) > 0f;
        }

        return (action == CpuTargetAction.TO_HITO_COLLECT_WAIT_WARP && sqrDistanceToEnemy >= 9f);
    }

    public Vector3 Wait()
    {
        return TargetPosition;
    }

    public bool IsReceptionPlayer(IBattlePlayerUnit target)
    {
        if(target == null)
            return false;

        // Ranks the target's standing opponents, excluding the target itself, by squared distance
        // and compares the nearest one's entry number with this unit's. With no candidate,
        // FirstOrDefault yields a default tuple whose entry number is 0.
        return gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits
            .Where(x=>target.TeamMember.Team != x.TeamMember.Team && target.EntryNumber != x.EntryNumber && !x.TeamMember.IsDown )
            .Select(x=>(situationData.GetSqrDistanceBwCharacters(target.EntryNumber, x.EntryNumber), x.EntryNumber))
            .OrderBy(x => x.Item1)
            .FirstOrDefault()
            .Item2 == playerUnit.EntryNumber;
    }

    public IBattlePlayerUnit GetReceptionPlayer()
    {
        // Returns the first non-CPU unit in the list, or null when every unit is a CPU.
        return gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits
            .FirstOrDefault(x => x != null && !x.IsCpu);
    }

    /// <summary>
    ///   現在いる場所にある ChargePoint を探して動く
    ///   一定以下の ChargePoint を回収したら、残り時間を考慮し ChargePoint の回収を止める
    /// </summary>
    /// <param name="keyPower">現在のキーパワー</param>
    /// <returns></returns>
    private bool IsGoingToChargePoint(float keyPower)
    {
        // The unit's own key power must be at least 2.5, on top of the team-wide time limit.
        return IsEnableChargeAction() && keyPower >= TO_CHARGE_KEY_POWER_THRESHOLD_POINT;
    }


    public int? RunawayKeyPowerIndex()
    {
        int? result = null;

        // Picks the check point whose direction from this unit has the smallest XZ-plane angle to
        // the vector between the enemy and this unit. Only check points farther than 15 units
        // (squared 225) are considered.
        var enemyVector = situationData.GetCharaToCharaVectores(TargetBPU.EntryNumber, playerUnit.EntryNumber);
        var checkPointAngle = float.MaxValue;

        foreach (var item in gameMainDataStores.CheckPointStore.CheckPoints)
        {
            var distance = situationData.GetSqrDistanceBwCharaAndCheckPoint(playerUnit.EntryNumber, item.CheckPointID);

            var targetVector = item.GetTransform.position - playerUnit.Rigidbody.position;
            var angle = CalcXZPlaneAngle(enemyVector, targetVector);
            // If every check point lies within 15 units, the result stays null, and RenewTarget
            // then keeps the old TargetPosition.
            if (angle < checkPointAngle && distance > IGNORE_KEYPOWER_THRESHOLD_SQR_DISTANCE)
            {
                result = item.CheckPointID;
                checkPointAngle = angle;
            }
        }

        return result;
    }

    /// <summary>
    /// 思考レベルによって強制で更新される情報を初期化する
    /// </summary>
    public override void ResetState()
    {
        // Clearing both forces a fresh enemy choice and a fresh check point search on the next
        // RenewTarget call.
        TargetBPU = null;
        targetKeyPowerIndex = null;
    }

    public bool IsEnableChargeAction(float adjustTime = 0)
    {
        var point = gameMainDataStores.MasterKeyStore.MasterKeyPower(playerUnit.TeamMember.Team);
        // The team's allowed key power grows with elapsed time. With TimeLeft 170 and no
        // adjustment, useTime is 130 and the cap is 1000 × 130 / 260 = 500. An adjustTime of 10
        // raises it to about 538. At TimeLeft 300 the cap is 0.
        var useTime = 300 - (gameMainDataStores.BattleTimerStore.TimeLeft - adjustTime);
        var initTime = 260;

        var maxchargePoint = 1000f * (useTime / initTime);

        return point < maxchargePoint;
    }

    /// <summary>
    /// Squared radius of 8 units; an enemy inside it triggers running away, and a charge wait needs
    /// the enemy outside it.
    /// </summary>
    float RunawaySqrDistance { get; set; } = Mathf.Pow(8, 2);
    float SettingTargetDistance { get; set; } = 10;
    /// <summary>
    /// int.MinValue is the not-running sentinel; the value is compared against TimeLeft.
    /// </summary>
    int loseSightOfTargetStartTime = int.MinValue;
    /// <summary>
    /// Squared distance to the current target when it was last chosen. float.MaxValue lets any
    /// newly seen enemy win.
    /// </summary>
    float recognizingTargetDist = float.MaxValue;
    const float NEAR_CHARGE_POINT_THRESHOLD_DISTANCE = 0.6f;
    const float IGNORE_RECEPTION_PLAYER_KEYPOWER_THRESHOLD_DISTANCE = 2f;
    const float IGNORE_RECEPTION_PLAYER_KEYPOWER_THRESHOLD_SQR_DISTANCE = 4f;   // SqrMagnitude なので distance * distance する
    const int LoseSightTime = 1; // 見失ってから思い直すまでにかかる時間(秒)
    /// <summary>
    /// Holds a CheckPointID that is used as an index into CheckPoints; null means no check point is
    /// chosen.
    /// </summary>
    Nullable<int> targetKeyPowerIndex = null;

    const float TO_CHARGE_KEY_POWER_THRESHOLD_POINT = 2.5f;    // キーパワー
    const float IGNORE_KEYPOWER_THRESHOLD_DISTANCE = 15;    // キーパワー拾得の断念最短距離
    const float IGNORE_KEYPOWER_THRESHOLD_SQR_DISTANCE = IGNORE_KEYPOWER_THRESHOLD_DISTANCE * IGNORE_KEYPOWER_THRESHOLD_DISTANCE;
    const float TargetScoreMaxTime = 40.0f;
}
