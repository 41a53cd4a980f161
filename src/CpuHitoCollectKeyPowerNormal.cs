/*
 * Drives a CPU player that collects key power while keeping away from a chasing enemy, deciding on
 * each call where to move and which CpuTargetAction to report. RenewTarget first settles the
 * chased enemy through RenewTargetEnemy. If no enemy is close enough, it prefers waiting, then a
 * charge point, then an item box, then the nearest unchecked check point. If an enemy is close, it
 * tries item boxes, charge points and shutters that lie away from it, and otherwise falls back to
 * the check point most directly away. TargetPosition, TargetBPU and the remembered check point and
 * shutter persist between calls, so a failed search leaves the previous target in place. Until
 * OnChangeLevel runs, the level-dependent fields keep their initializer values.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 1戦目レベルの Cpu(Normal)
/// </summary>
public class CpuHitoCollectKeyPowerNormal : ACpuHitoCollectKeyPower
{
    /// <summary>
    /// Plain-unit distances and angles. The recognition searches compare distances against the
    /// squared copies below and compare CalcXZPlaneAngle results directly against the angle
    /// constants.
    /// </summary>
    private const float IGNORE_KEYPOWER_THRESHOLD_DISTANCE = 15.0f;
    private const float RECOGNIZE_CHARGE_POINT_THRESHOLD_DISTANCE = 20.0f;
    private const float RECOGNIZE_ITEM_CAPSULE_THRESHOLD_DISTANCE = 10.0f;
    private const float RECOGNIZE_SHUTTER_THRESHOLD_DISTANCE = 15.0f;
    private const float RECOGNIZE_OBJECT_THRESHOLD_ANGLE = 50.0f;
    private const float RECOGNIZE_SHUTTER_THRESHOLD_ANGLE = 65.0f;
    private const float NEAR_CHARGE_POINT_THRESHOLD_DISTANCE = 0.6f; //0.8だと足の位置で待機する可能性が発見されたので調整
    private const float NEAR_SHUTTER_THRESHOLD_DISTANCE = 0.2f;
    /// <summary>
    /// Used squared (81) as the chaser distance, both when IsWait keeps a warp wait going and in
    /// IsCloseShutter.
    /// </summary>
    private const float BOOT_SHUTTER_THRESHOLD_PLAYER_TO_ENEMYDISTANCE = 9.0f;
    private const float ADJUST_SHUTTER_POSITION_DISTNACE = 0.7f; //0.5だと不安 0.7でいいかも
    /// <summary>
    /// Base key power for IsGoingToChargePoint. OnChangeLevel adds a random offset between the MIN
    /// and MAX adjust points below, which puts the threshold between 1.5 and 4.5.
    /// </summary>
    private const float TO_CHARGE_KEY_POWER_THRESHOLD_POINT = 2.5f;
    private const float TO_CHARGE_KEY_POWER_MIN_ADJUST_POINT = -1.0f;
    private const float TO_CHARGE_KEY_POWER_MAX_ADJUST_POINT = 2.0f;
    private const float FORCE_RETHINK_PATH_MIN_DISTANCE = 6.5f;
    private const float FORCE_RETHINK_PATH_MAX_DISTANCE = 9.0f;

    /// <summary>
    /// ThinkLevel gates: map-wide relaxed targeting from level 4, charging while chased from 4,
    /// shutters from 5 and item boxes from 6.
    /// </summary>
    private const int DO_RELAX_THRSHOLD_LEVEL = 4;
    private const int TO_CHARGE_KEYPOWER_ON_RUN_AWAY_THRESHOLD_LEVEL = 4;
    private const int TO_GET_ITEM_ON_RUN_AWAY_THRESHOLD_LEVEL = 6;
    private const int TO_CLOSE_SHUTTER_ON_RUN_AWAY_THRESHOLD_LEVEL = 5;
    
    private const float IGNORE_KEYPOWER_THRESHOLD_SQR_DISTANCE = 225f; //15.0f
    private const float RECOGNIZE_CHARGE_POINT_THRESHOLD_SQR_DISTANCE = 400f; //20.0f
    private const float RECOGNIZE_ITEM_CAPSULE_THRESHOLD_SQR_DISTANCE = 100f; //10.0f
    private const float RECOGNIZE_SHUTTER_THRESHOLD_SQR_DISTANCE = 225f; //15.0f

    /// <summary>
    /// Level-dependent thresholds written by OnChangeLevel. All of them except
    /// SettingTargetDistance are stored squared, so they can be compared with squared distances
    /// without taking a square root.
    /// </summary>
    private float RunawaySqrDistance = 10;
    private float PickItemUpSqrDistance = 10;
    private float ChargeKeyPowerSqrDistance = 10;
    private float SettingTargetDistance = 10;
    private float UnRelaxSqrDistance = 10;
    private float ForceReThinkPathBySqrDistanceToEnmey = 8 * 8;
    /// <summary>
    /// Random offset added to the charge threshold; it is re-rolled on every level change.
    /// </summary>
    private float GoToChargeAdjustVal = 0;

    /// <summary>
    /// Value of BattleTimerStore.TimeLeft when the target was first missed. int.MinValue, or any
    /// non-positive value, means no timer is running.
    /// </summary>
    private int loseSightOfTargetStartTime = int.MinValue;
    /// <summary>
    /// Squared distance at which the current target was adopted. Above level 3, a different
    /// candidate replaces the target only if it is closer than this.
    /// </summary>
    private float recognizingTargetDist = float.MaxValue;
    private const int LoseSightTime = 1; //[sec]

    /// <summary>
    /// CheckPointID of the check point being approached. It is used directly as an index into
    /// CheckPoints.
    /// </summary>
    private int? targetKeyPowerIndex = null;
    /// <summary>
    /// Shutter chosen on an earlier call. It is kept while it stays in the Show state, so the CPU
    /// keeps heading to the same shutter.
    /// </summary>
    private ISwitchedShutter targetShutter = null;

    /// <summary>
    /// Dash thresholds set by setDashJudgeThreshold: gauge rates to start a dash and to keep
    /// dashing. Each has a variant used while the chaser is within dashThrSqrDistance.
    /// </summary>
    private int dashStartGaugeVal = 101;
    private int dashStartGaugeValNearEnemy = 101;
    private float cancelDashThrDistance = 50;
    private float dashThrSqrDistance = 20;
    private float forceDashThrSqrDist = 4;
    /// <summary>
    /// Minimum time between two dash starts, counted down with Time.deltaTime inside
    /// IsHitoDashInput.
    /// </summary>
    private const float NEXT_DASH_INTERVAL_TIME = 0.3f;

    /// <summary>
    /// Dash latch. While it is false, IsHitoDashInput checks the start thresholds; while it is
    /// true, it checks the end thresholds.
    /// </summary>
    private bool doDash = false;
    private int dashEndGaugeVal = 0;
    private int dashEndGaugeValNearEnemy = 0;
    private float dashIntervalTime = 0;
    private bool isRunaway = false;
    /// <summary>
    /// Whether the chaser was inside the force-rethink distance on the last OnCrisis call that had
    /// a target.
    /// </summary>
    private bool inCrisis;
    
    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList)
    {
        // The action starts as the one passed in. Branches that only move the target, such as
        // waiting or heading to an item box, therefore report the previous action unchanged.
        CpuTargetAction renewCpuTargetAction = cpuTargetAction;

        //  Targetの設定
        TargetBPU = RenewTargetEnemy(inSightEnemyList);
        float sqrDistanceToEnemy = float.MaxValue;
        if (TargetBPU != null)
        {
            sqrDistanceToEnemy = situationData.GetSqrDistanceBwCharacters(TargetBPU.EntryNumber, playerUnit.EntryNumber);
        }
        
        // Distant branch: there is no chaser, or it is beyond RunawaySqrDistance. With no chaser
        // the distance stays float.MaxValue, which also lets IsWait keep a charge wait going.
        if (TargetBPU == null || sqrDistanceToEnemy > RunawaySqrDistance)  // 鬼を認知していないとき
        {
            float currentKeyPower = situationData.GetKeyPower(playerUnit.EntryNumber);
            if (IsWait(renewCpuTargetAction, sqrDistanceToEnemy))
            {
                TargetPosition = Wait();
            }
            else if (IsGoingToChargePoint(currentKeyPower))
            {
                // Arrival is judged against the new target. Within 0.6 units the CPU waits there
                // to charge; farther away it travels to the point.
                TargetPosition = SearchNearChargePoint();
                //充電時の処理
                renewCpuTargetAction = IsHitoCharge(playerUnit.Rigidbody.position, TargetPosition)
                    ? CpuTargetAction.TO_HITO_COLLECT_WAIT_CHARGE: CpuTargetAction.TO_HITO_COLLECT_CHARGE;
            }
            else if (!gameMainDataStores.ItemDataStore.CanUse(playerUnit.EntryNumber) && ThinkLevel >= TO_GET_ITEM_ON_RUN_AWAY_THRESHOLD_LEVEL)
            {
                //アイテム取得のために移動
                TargetPosition = SearchNearItemBox();
            }
            else    // 鬼を認知していないが、逃げなくちゃいけないとき(キーパワーバーが下がってきてる)
            {
                // The remembered check point is reused until it becomes checked, so the goal does
                // not switch on every call. A new nearest unchecked point is searched only at that
                // moment.
                ICheckPoint targetKeyPowerCheckPoint = null;
                if(targetKeyPowerIndex != null)
                {
                    targetKeyPowerCheckPoint = gameMainDataStores.CheckPointStore.CheckPoints[targetKeyPowerIndex.Value];
                }
                if(targetKeyPowerCheckPoint == null || targetKeyPowerCheckPoint.Checked)
                {
                    targetKeyPowerIndex = SearchNearKeyPowerIndex();
                }
                // If every check point is checked, TargetPosition keeps its old value even though
                // the action becomes TO_HITO_COLLECT_CHECK.
                if (targetKeyPowerIndex.HasValue)
                {
                    TargetPosition = gameMainDataStores.CheckPointStore.CheckPoints[targetKeyPowerIndex.Value].GetTransform.position;
                }
                renewCpuTargetAction = CpuTargetAction.TO_HITO_COLLECT_CHECK;
            }
        }
        else // 鬼を認知しているとき
        {
            // Chased branch. The options below run in priority order, and each one is tried only
            // while no earlier option has produced a position.
            Vector3? targetPosition = null;
            // Cleared so that, once the chaser is out of range again, the distant branch searches
            // for a fresh nearest unchecked check point.
            targetKeyPowerIndex = null;
            if (IsWait(renewCpuTargetAction, sqrDistanceToEnemy))
            {
                targetPosition = Wait();
            }
            // Item boxes need three things: the CPU cannot use an item, the chaser is farther than
            // PickItemUpSqrDistance, and ThinkLevel is 6 or more. The action becomes
            // TO_HITO_RUNAWAY even when no box lies ahead, and in that case the later options
            // still run.
            if (!gameMainDataStores.ItemDataStore.CanUse(playerUnit.EntryNumber) && !targetPosition.HasValue && sqrDistanceToEnemy > PickItemUpSqrDistance && ThinkLevel >= TO_GET_ITEM_ON_RUN_AWAY_THRESHOLD_LEVEL)
            {
                //アイテム取得のために移動
                targetPosition = SearchNearAngleItemBoxPosition();
                renewCpuTargetAction = CpuTargetAction.TO_HITO_RUNAWAY;
            }
            
            // Charging needs the chaser farther than ChargeKeyPowerSqrDistance, level 4 or higher,
            // and key power above 0.
            if (!targetPosition.HasValue && sqrDistanceToEnemy > ChargeKeyPowerSqrDistance && ThinkLevel >= TO_CHARGE_KEYPOWER_ON_RUN_AWAY_THRESHOLD_LEVEL && situationData.GetKeyPower(playerUnit.EntryNumber) > 0)
            {
                targetPosition = SearchNearAngleChargePointPosition();
                
                if (targetPosition.HasValue)
                {
                    //充電時の処理
                    renewCpuTargetAction = IsHitoCharge(playerUnit.Rigidbody.position, targetPosition.Value)
                        ? CpuTargetAction.TO_HITO_COLLECT_WAIT_CHARGE : CpuTargetAction.TO_HITO_COLLECT_CHARGE;
                }
            }

            if (!targetPosition.HasValue && ThinkLevel >= TO_CLOSE_SHUTTER_ON_RUN_AWAY_THRESHOLD_LEVEL)
            {
                // A shutter already being approached is kept while it is still shown and is
                // reported as FOUND_SHUTTER. A newly chosen shutter is reported as BOOT_SHUTTER.
                if (targetShutter != null && targetShutter.ShutterState == ISwitchedShutter.State.Show)
                {
                    targetPosition = AdjustShutterPosition(targetShutter);
                    renewCpuTargetAction = CpuTargetAction.TO_HITO_COLLECT_FOUND_SHUTTER;
                }
                else
                {
                    targetShutter = SearchNearAngleShutter();
                    if (targetShutter != null)
                    {
                        targetPosition = AdjustShutterPosition(targetShutter);
                        renewCpuTargetAction = CpuTargetAction.TO_HITO_COLLECT_BOOT_SHUTTER;
                    }
                }
            }
            // Forgets the shutter whenever this call ended in some other action, so the next
            // shutter choice starts with a fresh search.
            if(renewCpuTargetAction != CpuTargetAction.TO_HITO_COLLECT_FOUND_SHUTTER && renewCpuTargetAction != CpuTargetAction.TO_HITO_COLLECT_BOOT_SHUTTER)
            {
                targetShutter = null;
            }

            if (!targetPosition.HasValue)
            {
                // RunawayKeyPowerIndex returns null when no check point lies farther than 15
                // units, and the previous target is then kept.
                targetKeyPowerIndex = RunawayKeyPowerIndex();
                if (targetKeyPowerIndex.HasValue)
                {
                    targetPosition = gameMainDataStores.CheckPointStore.CheckPoints[targetKeyPowerIndex.Value].GetTransform.position;
                }
                renewCpuTargetAction = CpuTargetAction.TO_HITO_RUNAWAY;
            }
            // When every option has failed, TargetPosition keeps its previous value.
            if (targetPosition.HasValue)
            {
                TargetPosition = targetPosition.Value;
            }
        }
        return renewCpuTargetAction;
    }

    /// <summary>
    /// 待機してよい状況であるか？
    /// </summary>
    /// <param name="action"></param>
    /// <param name="sqrDistanceToEnemy"></param>
    /// <returns></returns>
    public bool IsWait(CpuTargetAction action, float sqrDistanceToEnemy)
    {
        // Only the two wait actions can continue; any other action returns false, so this method
        // keeps existing waits but never starts one. A charge wait lasts while the chaser is at
        // least RunawaySqrDistance away and key power is above 0.
        if (action == CpuTargetAction.TO_HITO_COLLECT_WAIT_CHARGE)
        {
            //20201110 追加修正
            return sqrDistanceToEnemy >= RunawaySqrDistance && situationData.GetKeyPower(playerUnit.EntryNumber) > 0;
        }
        else if (action == CpuTargetAction.TO_HITO_COLLECT_WAIT_WARP)
        {
            // The constant is squared here to compare with a squared distance, so the wait
            // ends once the chaser is within 9 units.
            return sqrDistanceToEnemy >= Mathf.Pow(BOOT_SHUTTER_THRESHOLD_PLAYER_TO_ENEMYDISTANCE, 2);
        }
        return false;
    }

    /// <summary>
    /// 近くの充電ポイントを探す
    /// </summary>
    /// <returns></returns>
    public Vector3 SearchNearChargePoint()
    {
        // Linear scan for the smallest squared distance. With no charge points, the current
        // TargetPosition is returned and the target does not change. Because the comparison is
        // strict, ties keep the earlier point.
        float minDist = float.MaxValue;
        Vector3 targetChargePointPos = TargetPosition;
        foreach (IChargePoint chargePoint in gameMainDataStores.ChargePointStore.ChargePoints)
        {
            float dist = situationData.GetSqrDistanceBwCharaAndChargePoint(playerUnit.EntryNumber, chargePoint.Id);
            if (dist < minDist)
            {
                targetChargePointPos = chargePoint.Transform.position;
                minDist = dist;
            }
        }
        return targetChargePointPos;
    }

    /// <summary>
    /// 近くのアイテムボックスを探す
    /// </summary>
    /// <returns></returns>
    public Vector3 SearchNearItemBox()
    {
        // Same scan as SearchNearChargePoint, but opened boxes are skipped. If every box is
        // opened, the current TargetPosition comes back.
        float minDist = float.MaxValue;
        Vector3 targetPos = TargetPosition;
        foreach (IItemBox itemBox in gameMainDataStores.ItemDataStore.itemBoxes)
        {
            if (!itemBox.IsOpened)
            {
                float dist = situationData.GetSqrDistanceBwCharaAndItemBox(playerUnit.EntryNumber, itemBox.BoxId);
                if (dist < minDist)
                {
                    targetPos = itemBox.Transform.position;
                    minDist = dist;
                }
            }
        }
        return targetPos;
    }

    /// <summary>
    /// 近くのキーパワーを探す
    /// </summary>
    /// <returns></returns>
    public int? SearchNearKeyPowerIndex()
    {
        // Returns the CheckPointID of the nearest unchecked check point, or null when all of them
        // are checked or the list is empty.
        float minDist = float.MaxValue;
        int? index = null;
        foreach (ICheckPoint checkPoint in gameMainDataStores.CheckPointStore.CheckPoints)
        {
            if (!checkPoint.Checked)
            {
                float dist = situationData.GetSqrDistanceBwCharaAndCheckPoint(playerUnit.EntryNumber, checkPoint.CheckPointID);
                if (dist < minDist)
                {
                    index = checkPoint.CheckPointID;
                    minDist = dist;
                }
            }
        }
        return index;
    }

    /// <summary>
    /// プレイヤーの前方、かつ、鬼からみて後方のチャージポイントを探す
    /// </summary>
    /// <returns></returns>
    public Vector3? SearchNearAngleChargePointPosition()
    {
        // Requires TargetBPU, because it reads the enemy-to-player vector. A small angle between
        // that vector and the player-to-point vector means the point lies ahead of the player, on
        // the side away from the chaser. Among points within 20 units and below the angle limit,
        // the smallest angle wins rather than the nearest point. This search reads
        // SyncStageObjects.ChargePoints, while SearchNearChargePoint reads ChargePointStore.
        Vector3? chargePointPosition = null;
        Vector3 enemyToPlayerVector = situationData.GetCharaToCharaVectores(TargetBPU.EntryNumber, playerUnit.EntryNumber);
        float minAngle = float.MaxValue;

        foreach (IChargePoint chargePoint in gameMainDataStores.SyncStageObjects.ChargePoints)
        {
            if(situationData.GetSqrDistanceBwCharaAndChargePoint(playerUnit.EntryNumber, chargePoint.Id) > RECOGNIZE_CHARGE_POINT_THRESHOLD_SQR_DISTANCE)
            {
                continue;
            }
            
            Vector3 toChargePointVector = chargePoint.Transform.position - playerUnit.Rigidbody.position;
            float angle = CalcXZPlaneAngle(enemyToPlayerVector, toChargePointVector);
            if (angle < RECOGNIZE_OBJECT_THRESHOLD_ANGLE && angle < minAngle)
            {
                chargePointPosition = chargePoint.Transform.position;
                minAngle = angle;
            }
        }
        return chargePointPosition;
    }

    /// <summary>
    /// プレイヤーの前方、かつ、鬼からみて後方のアイテムボックスを探す
    /// </summary>
    /// <returns></returns>
    public Vector3? SearchNearAngleItemBoxPosition()
    {
        // Uses the same angle rule as the charge point search, limited to unopened boxes within 10
        // units. Returns null when no box qualifies.
        Vector3? itemBoxPosition = null;
        Vector3 enemyToPlayerVector = situationData.GetCharaToCharaVectores(TargetBPU.EntryNumber, playerUnit.EntryNumber);
        float minAngle = float.MaxValue;

        foreach (IItemBox itemBox in gameMainDataStores.ItemDataStore.itemBoxes)
        {
            if (situationData.GetSqrDistanceBwCharaAndItemBox(playerUnit.EntryNumber, itemBox.BoxId) > RECOGNIZE_ITEM_CAPSULE_THRESHOLD_SQR_DISTANCE)
            {
                continue;
            }
            if (!itemBox.IsOpened)
            {
                Vector3 toItemBoxVector = itemBox.Transform.position - playerUnit.Rigidbody.position;
                float angle = CalcXZPlaneAngle(enemyToPlayerVector, toItemBoxVector);
                if (angle < RECOGNIZE_OBJECT_THRESHOLD_ANGLE && angle < minAngle)
                {
                    itemBoxPosition = itemBox.Transform.position;
                    minAngle = angle;
                }
            }
        }
        return itemBoxPosition;
    }

    /// <summary>
    /// プレイヤーから鬼の反対方向のキーパワーを探す
    /// </summary>
    /// <returns></returns>
    public int? RunawayKeyPowerIndex()
    {
        // Picks the check point whose direction from the player is closest to straight away from
        // the chaser. Only points farther than 15 units are considered, and their Checked flag is
        // not looked at. Requires TargetBPU.
        int? index = null;
        Vector3 enemyToPlayerVector = situationData.GetCharaToCharaVectores(TargetBPU.EntryNumber, playerUnit.EntryNumber);
        float minAngle = float.MaxValue;

        foreach (ICheckPoint checkPoint in gameMainDataStores.CheckPointStore.CheckPoints)
        {
            float dist = situationData.GetSqrDistanceBwCharaAndCheckPoint(playerUnit.EntryNumber, checkPoint.CheckPointID);
            Vector3 playerToCheckPointVector = checkPoint.GetTransform.position - playerUnit.Rigidbody.position;
            float angle = CalcXZPlaneAngle(enemyToPlayerVector, playerToCheckPointVector);
            if (angle < minAngle && dist > IGNORE_KEYPOWER_THRESHOLD_SQR_DISTANCE)
            {
                index = checkPoint.CheckPointID;
                minAngle = angle;
            }
        }
        return index;
    }
    /// <summary>
    /// Returns the shown shutter within 15 units whose direction from the player is closest to
    /// straight away from the chaser. It accepts angles below 65, a wider cone than the charge
    /// point and item searches use. Returns null when no shutter qualifies. Requires TargetBPU.
    /// </summary>
    public ISwitchedShutter SearchNearAngleShutter()
    {
        ISwitchedShutter shutterPosition = null;
        Vector3 enemyToPlayerVector = situationData.GetCharaToCharaVectores(TargetBPU.EntryNumber, playerUnit.EntryNumber);
        float minAngle = float.MaxValue;

        foreach (ISwitchedShutter shutter in gameMainDataStores.SyncStageObjects.SwitchedShutters)
        {
            if (situationData.GetSqrDistanceBwPlayerAndShutter(playerUnit.EntryNumber, shutter.Id) > RECOGNIZE_SHUTTER_THRESHOLD_SQR_DISTANCE)
            {
                continue;
            }

            if (shutter.ShutterState == ISwitchedShutter.State.Show)
            {
                Vector3 playerToShutterObjectVector = shutter.Transform.position - playerUnit.Rigidbody.position;
                float angle = CalcXZPlaneAngle(enemyToPlayerVector, playerToShutterObjectVector);
                if (angle < RECOGNIZE_SHUTTER_THRESHOLD_ANGLE && angle < minAngle)
                {
                    shutterPosition = shutter;
                    minAngle = angle;
                }
            }
        }
        return shutterPosition;
    }

    /// <summary>
    /// 対象キャラの周りで待つ理由があるか調べる
    /// 現在待機状態
    /// </summary>
    /// <returns></returns>
    public Vector3 Wait()
    {
        // Returns the current target unchanged, which is what lets a wait keep the CPU on course
        // to where it was already heading.
        return TargetPosition;
    }
    /// <summary>
    /// インサイト中の敵を調べる
    /// </summary>
    /// <param name="inSightEnemyList"></param>
    /// <returns></returns>
    private IBattlePlayerUnit RenewTargetEnemy(List<IBattlePlayerUnit> inSightEnemyList)
    {
        // When relaxed, the candidate comes from the whole map; otherwise it comes only from
        // enemies in sight. Both searches are limited by SettingTargetDistance. A downed candidate
        // is treated as no candidate.
        IBattlePlayerUnit targetBPU = null;
        IBattlePlayerUnit nearestEnemyBPU = IsRelax()
            ? SerachNearEnemyOnMap(SettingTargetDistance, -1)
            : SearchNearEnemyInSight(inSightEnemyList, SettingTargetDistance);

        //ターゲットの候補が見つかった場合
        if (null != nearestEnemyBPU && !nearestEnemyBPU.TeamMember.IsDown)
        {
            // Switch rule when a valid target already exists: take the candidate if it is the same
            // enemy, if ThinkLevel is 3 or less, or if it is closer than the distance recorded at
            // adoption. Example: a target adopted at 36 is replaced by a candidate at 25; a
            // candidate at 49 leaves the old target in place until IsLoseSightOfTarget reports it
            // lost.
            float distanceToCandidate = situationData.GetSqrDistanceBwCharacters(nearestEnemyBPU.EntryNumber, playerUnit.EntryNumber);

            //前回ターゲットを見つけていて、かつ、ダウンしていないなら
            if (null != TargetBPU && !TargetBPU.TeamMember.IsDown)
            {
                //前回見つけたターゲットと同じか、もしくは「レベル3以下」か、もしくは「前回ターゲットを認識したときの距離が今回ターゲットを認識したときの距離より大きい」なら
                if ((TargetBPU.EntryNumber == nearestEnemyBPU.EntryNumber) || ThinkLevel <= 3 || recognizingTargetDist > distanceToCandidate)
                {
                    //ターゲットを見失った記録をクリア
                    targetBPU = nearestEnemyBPU;
                    recognizingTargetDist = distanceToCandidate;
                    loseSightOfTargetStartTime = int.MinValue;
                }
                else if (!IsLoseSightOfTarget())
                {
                    // Keeping the old target leaves the lose-sight timer running, so the old
                    // target is dropped once that time has passed.
                    targetBPU = TargetBPU;
                }
            }
            else
            {
                //ターゲットを見失った記録をクリア
                targetBPU = nearestEnemyBPU;
                recognizingTargetDist = distanceToCandidate;
                loseSightOfTargetStartTime = int.MinValue;
            }
        }
        else if (null != TargetBPU && !TargetBPU.TeamMember.IsDown && !IsLoseSightOfTarget())
        {
            // With no candidate, the previous target is kept briefly, which bridges short gaps in
            // sight.
            targetBPU = TargetBPU;
        }
        
        //一応。本当はいらないはず。
        if (null == targetBPU)
        {
            // Resets both records, so the next target found is adopted with its own distance and a
            // fresh timer.
            recognizingTargetDist = float.MaxValue;
            loseSightOfTargetStartTime = int.MinValue;
        }
        return targetBPU;
    }

    private bool IsLoseSightOfTarget()
    {
        // The first call after a reset starts the timer at the current TimeLeft. The result
        // becomes true once TimeLeft has dropped by more than LoseSightTime. Example: started at
        // 120, it returns false at 120 and 119 and true at 118. If TimeLeft is 0 or less when the
        // timer starts, the start value is overwritten on every call and the difference stays 0,
        // so this keeps returning false.
        bool ret = true;
        if(loseSightOfTargetStartTime <= 0)
        {
            loseSightOfTargetStartTime = gameMainDataStores.BattleTimerStore.TimeLeft;
        }
        if ((loseSightOfTargetStartTime - gameMainDataStores.BattleTimerStore.TimeLeft) <= LoseSightTime)
        {
            ret = false;
        }

        return ret;
    }
    /// <summary>
    /// 一定レベル以上で、鬼を認知していないか鬼から十分離れているならリラックス状態とする。
    /// </summary>
    /// <returns></returns>
    private bool IsRelax()
    {
        // Below level 4 the CPU never relaxes. At level 4 or above it relaxes when there is no
        // target, or when the target is at or beyond UnRelaxSqrDistance; RenewTargetEnemy then
        // searches the whole map instead of only enemies in sight.
        if (ThinkLevel < DO_RELAX_THRSHOLD_LEVEL)
        {
            return false;
        }

        if (null == TargetBPU)
        {
            return true;
        }

        if (situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber, TargetBPU.EntryNumber) >= UnRelaxSqrDistance)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// ダッシュ入力を行うか の true/false
    /// </summary>
    /// <param name="sqrDistance"></param>
    /// <param name="cpuTargetAction"></param>
    /// <param name="dashableInAction"></param>
    /// <returns></returns>
    public override bool IsHitoDashInput(float sqrDistance, CpuTargetAction cpuTargetAction, bool dashableInAction)
    {
        // Two-state judgement kept in doDash. While not dashing, it checks the start thresholds;
        // while dashing, it checks the end thresholds. The chaser's distance decides whether the
        // near-enemy variants apply.
        IDashGauge dashGauge = gameMainDataStores.RuleJudgements.DashGauge;
        int animationState = playerUnit.Player.StateBehaviour.Output.animationState;

        // 1戦目ならダッシュしない
        if(ThinkLevel <= 1)
        {
            return false;
        }

        // Example at level 5: dDist 9 gives a squared threshold of 81. An enemy 5 units away (25)
        // therefore counts as near, and the start gauge falls from 90 to 40.
        isRunaway = sqrDistance < dashThrSqrDistance;
        if (dashIntervalTime > 0)
        {
            // The interval counts down only on calls that get past the level check, so calls at
            // level 1 do not advance it.
            dashIntervalTime -= Time.deltaTime;
        }

        //２戦目以降
        if (!doDash)
        {
            int gauge = isRunaway ? dashStartGaugeValNearEnemy : dashStartGaugeVal;
            // A dash starts only from the idle animation state; in any other state a non-dashing
            // CPU stays non-dashing. Apart from the gauge threshold, a chaser within
            // forceDashThrSqrDist forces a dash once the gauge rate reaches 5.
            if (animationState == PlayerCharaStateKey.STATE_HASH_IDLE)
            {
                if ((dashGauge.GaugeRate(playerUnit.EntryNumber) >= gauge)
                || ((sqrDistance < forceDashThrSqrDist) && (dashGauge.GaugeRate(playerUnit.EntryNumber) >= 5)))
                {
                    // Even when the gauge allows it, no dash starts until the interval has run
                    // out; the interval is reset only when a dash starts.
                    doDash = dashIntervalTime <= 0;
                    if (doDash)
                    {
                        dashIntervalTime = NEXT_DASH_INTERVAL_TIME;
                    }
                }
                else
                {
                    doDash = false;
                }
            }
        }
        else
        {
            int gauge = isRunaway ? dashEndGaugeValNearEnemy : dashEndGaugeVal;
            // InDashableMotion, given the caller's flag, ends the dash at once, whatever the gauge
            // shows.
            if (InDashableMotion(dashableInAction))
            {
                doDash = false;
                return doDash;
            }
            // The dash continues while the gauge rate stays above the end value. When the chaser
            // is near, it also stops if the squared distance exceeds cancelDashThrDistance.
            if (dashGauge.GaugeRate(playerUnit.EntryNumber) > gauge)
            {
                if ((isRunaway && sqrDistance <= cancelDashThrDistance) || !isRunaway)
                {
                    doDash = true;
                }
                else
                {
                    doDash = false;
                }
            }
            else
            {
                doDash = false;
            }
        }
        return doDash;
    }

    /// <summary>
    /// 充電中であるか
    /// </summary>
    /// <returns></returns>
    public override bool IsHitoCharge(Vector3 currentPos, Vector3 target)
    {
        // Uses the true 3D distance, height included, rather than the squared one, so the 0.6
        // threshold applies directly. RenewTarget uses this result to choose between waiting to
        // charge and travelling to the point.
        return Vector3.Magnitude(currentPos - target) < NEAR_CHARGE_POINT_THRESHOLD_DISTANCE;
    }

    /// <summary>
    /// シャッター閉じ行為を行っているかどうか
    /// </summary>
    /// <param name="currentPos"></param>
    /// <param name="target"></param>
    /// <param name="enemyEntryNumber"></param>
    /// <returns></returns>
    public override bool IsCloseShutter(Vector3 currentPos, Vector3 target, int enemyEntryNumber)
    {
        // Both conditions must hold: the chaser is within 9 units (compared as 81 squared), and
        // the player is within 0.2 units of the target in full 3D distance.
        bool isEnemyCloseToMe =  situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber, enemyEntryNumber) < Mathf.Pow(BOOT_SHUTTER_THRESHOLD_PLAYER_TO_ENEMYDISTANCE, 2);
        bool isCloseToShutter = Vector3.Magnitude(currentPos - target) < NEAR_SHUTTER_THRESHOLD_DISTANCE;
        return isEnemyCloseToMe && isCloseToShutter;
    }

    public override bool OnCrisis(IBattlePlayerUnit targetBPU)
    {
        // Edge-triggered: returns true only on the call where the chaser first comes inside
        // ForceReThinkPathBySqrDistanceToEnmey. It then returns false while the chaser stays
        // inside, and re-arms once the chaser is outside again. Example at level 4: a force
        // distance of 7 gives 49, so moving from 8 units to 6 units returns true once. A null
        // target returns false and leaves inCrisis unchanged.
        if(targetBPU != null)
        {
            bool isCrisis = situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber, targetBPU.EntryNumber) < ForceReThinkPathBySqrDistanceToEnmey;
            if(!inCrisis && isCrisis)
            {
                inCrisis = true;
                return true;
            }
            if(inCrisis && !isCrisis)
            {
                inCrisis = false;
            }
        }

        return false;
    }

    private bool IsGoingToChargePoint(float keyPower)
    {
        // The threshold scales with GetSoulCount, capped at 3. Example: an offset of 0.5 gives a
        // threshold of 3.0, and two souls give a rate of 2/3, so key power of 2.0 or more sends
        // the CPU to charge. With no souls the rate is 0, and any key power of 0 or more
        // qualifies.
        int maxSoulCount = 3;
        float threshold = TO_CHARGE_KEY_POWER_THRESHOLD_POINT + GoToChargeAdjustVal;
        float rate = (float)Mathf.Min(situationData.GetSoulCount(), maxSoulCount) / maxSoulCount;
        return keyPower >= (threshold * rate);
    }

    protected override void OnChangeLevel(int Level)
    {
        // Lerp maps a random rate in 0..1 onto -1..2, so a rate of 0.5 gives an offset of 0.5.
        float gaugeRate = UnityEngine.Random.Range(0f, 1.0f);
        GoToChargeAdjustVal = Mathf.Lerp(TO_CHARGE_KEY_POWER_MIN_ADJUST_POINT, TO_CHARGE_KEY_POWER_MAX_ADJUST_POINT, gaugeRate);
        // Each case passes plain distances, and the two setters square every one of them except
        // settingTargetDist. Levels outside 1 to 9 fall to the default case.
        switch (Level)
        {
            //when逃げ状態
            case 1:
                setDashJudgeThreshold(4f, 0f, 101, 1, 0, 0, RECOGNIZE_OBJECT_THRESHOLD_ANGLE);
                setJudgeBaseMoveDistanceThreshold(0, 4f, RECOGNIZE_ITEM_CAPSULE_THRESHOLD_DISTANCE, RECOGNIZE_ITEM_CAPSULE_THRESHOLD_SQR_DISTANCE, 12, 5);
                break;
            case 2:
                setDashJudgeThreshold(5f, 0f, 101, 1, 0, 0, RECOGNIZE_OBJECT_THRESHOLD_ANGLE);
                setJudgeBaseMoveDistanceThreshold(3, 6f, 12, RECOGNIZE_ITEM_CAPSULE_THRESHOLD_SQR_DISTANCE, 12, 5);
                break;
            case 3:
                setDashJudgeThreshold(6f, 0f, 101, 5, 0, 0, RECOGNIZE_OBJECT_THRESHOLD_ANGLE);
                setJudgeBaseMoveDistanceThreshold(4, 7f, 14f, RECOGNIZE_ITEM_CAPSULE_THRESHOLD_SQR_DISTANCE, 12, 5);
                break;
            case 4:
                setDashJudgeThreshold(8f, 1f, 101, 25, 0, 0, RECOGNIZE_OBJECT_THRESHOLD_ANGLE);
                setJudgeBaseMoveDistanceThreshold(7, 8, 16f, 15, 12, 7);
                break;
            case 5:
                setDashJudgeThreshold(9f, 1f, 90, 40, 0, 0, RECOGNIZE_OBJECT_THRESHOLD_ANGLE);
                setJudgeBaseMoveDistanceThreshold(RECOGNIZE_ITEM_CAPSULE_THRESHOLD_DISTANCE, RECOGNIZE_ITEM_CAPSULE_THRESHOLD_DISTANCE, 18, 13, 12, 8);
                break;
            case 6:
                // From level 6 the end gauge values are nonzero: a dash ends when the gauge rate
                // falls to 10, or to 25 with the chaser near. The cancel distance also drops to 25
                // units, which is 625 squared.
                setDashJudgeThreshold(11f, 4f, 90, 40, 10, 25, 25f);
                setJudgeBaseMoveDistanceThreshold(RECOGNIZE_ITEM_CAPSULE_THRESHOLD_DISTANCE, 12, 20, 11, RECOGNIZE_ITEM_CAPSULE_THRESHOLD_DISTANCE, RECOGNIZE_ITEM_CAPSULE_THRESHOLD_DISTANCE);
                break;
            case 7:
                setDashJudgeThreshold(12f, 4f, 90, 50, 25, 20, 25f);
                setJudgeBaseMoveDistanceThreshold(11, 13, 23, 9, RECOGNIZE_ITEM_CAPSULE_THRESHOLD_DISTANCE, 11);
                break;
            case 8:
                setDashJudgeThreshold(13f, 4f, 90, 60, 50, 15, 25f);
                setJudgeBaseMoveDistanceThreshold(12, 14, 25, 7, 8, 12);
                break;
            case 9:
                setDashJudgeThreshold(14f, 4f, 90, 60, 50, 3, 25f);
                setJudgeBaseMoveDistanceThreshold(13, 15, 30, 5, 8, 12);
                break;
            default:
                setDashJudgeThreshold(RECOGNIZE_CHARGE_POINT_THRESHOLD_DISTANCE, 1f, 101, 1, 0, 0, RECOGNIZE_OBJECT_THRESHOLD_ANGLE);
                setJudgeBaseMoveDistanceThreshold(RECOGNIZE_ITEM_CAPSULE_THRESHOLD_DISTANCE, 4, RECOGNIZE_ITEM_CAPSULE_THRESHOLD_DISTANCE, RECOGNIZE_ITEM_CAPSULE_THRESHOLD_SQR_DISTANCE, RECOGNIZE_ITEM_CAPSULE_THRESHOLD_DISTANCE, RECOGNIZE_ITEM_CAPSULE_THRESHOLD_DISTANCE);
                break;
        }
    }

    private void setDashJudgeThreshold(float dDist, float fdDist, int dStartVal, int dStartValNearEnemy, int dEndVal, int dEndValNearEnemy, float dCancelDist)
    {
        // Squares the three distances so IsHitoDashInput can compare them with squared distances.
        // The gauge values are stored as given.
        dashThrSqrDistance = Mathf.Pow(dDist, 2);
        forceDashThrSqrDist = Mathf.Pow(fdDist, 2);
        dashStartGaugeVal = dStartVal;
        dashStartGaugeValNearEnemy = dStartValNearEnemy;
        dashEndGaugeVal = dEndVal;
        dashEndGaugeValNearEnemy = dEndValNearEnemy;
        cancelDashThrDistance = Mathf.Pow(dCancelDist, 2);
    }

    private void setJudgeBaseMoveDistanceThreshold(float forceRethinkDistance, float runnawayDist, float settingTargetDist, float unRelaxDist, float pickItemDist, float chargeKeyDist)
    {
        // SettingTargetDistance alone stays unsquared, because it is handed on to the enemy
        // searches as a plain distance.
        ForceReThinkPathBySqrDistanceToEnmey = Mathf.Pow(forceRethinkDistance, 2);
        RunawaySqrDistance = Mathf.Pow(runnawayDist, 2);
        SettingTargetDistance = settingTargetDist;
        UnRelaxSqrDistance = Mathf.Pow(unRelaxDist, 2);
        PickItemUpSqrDistance = Mathf.Pow(pickItemDist, 2);
        ChargeKeyPowerSqrDistance = Mathf.Pow(chargeKeyDist, 2);
    }

    public override void ResetState()
    {
        // Clears only the goal state. The dash, crisis and lose-sight fields keep their values.
        TargetBPU = null;
        targetShutter = null;
        targetKeyPowerIndex = null;
    }

    /// <summary>
    /// シャッターを閉じる行為に向かうときの目標position調整
    /// ・シャッターCloseインターバルのため、少し待機の挙動を挟む
    /// ・シャッターの通り道（に配置されている最中の物体）を通ろうとすると「その物体」もクリア条件として認識してしまう不具合の回避
    /// </summary>
    /// <returns></returns>
    private Vector3 AdjustShutterPosition(ISwitchedShutter shutter)
    {
        Transform shutterTransform = shutter.Transform;
        Vector3 tmpTargetPosition = shutterTransform.position;

        if(TargetBPU != null)
        {
            //鬼がシャッターのどちら側にいるかで目標座標をずらす
            Vector3 shutterToCharaVector = shutter.Transform.position - TargetBPU.Rigidbody.position;

            //ベクトルの内積計算を行うためにYはあえていらないことにする。
            Vector3 shutterForward = shutterTransform.forward;
            shutterToCharaVector.y = 0;
            shutterForward.y = 0;

            float angle = Vector3.Angle(shutterToCharaVector, shutterForward);
            // At 90 or less the chaser is on the back side of the shutter, so the target moves 0.7
            // times the flattened forward; otherwise it moves the same amount against forward.
            // Either way, the target lands on the side away from the chaser. Without a target, the
            // shutter position is used as it is.
            tmpTargetPosition += (angle <= 90 ? 1 : -1) * ADJUST_SHUTTER_POSITION_DISTNACE * shutterForward;
        }

        return tmpTargetPosition;
    }
}
