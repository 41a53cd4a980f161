/*
 * Chooses the next movement target for a CPU unit in the tutorial check-point collection mode, and
 * turns off every optional input decision. RenewTarget first looks for a chaser close by. If it
 * finds one, it records that chaser in TargetBPU and sets TargetPosition to a check point to run
 * toward. Otherwise it sets TargetPosition to the nearest check point. The dash, charge, shutter
 * and crisis overrides return false unconditionally, so RenewTarget is the only member here that
 * depends on game state.
 */
using System.Collections.Generic;
using UnityEngine;

public class CpuHitoCollectKeyPowerTutorial : ACpuHitoCollectKeyPower
{
    //ダッシュの逃げる挙動をとるしきい値
    private const float DASH_FOR_RUNAWAY_DISTANCE_THRESHOLD = 5;
    /// <summary>
    /// Squared, so it compares directly with the squared distances from situationData without a
    /// square root; 5 units gives 25.
    /// </summary>
    private const float DASH_FOR_RUNAWAY_SQR_DISTANCE_THRESHOLD = DASH_FOR_RUNAWAY_DISTANCE_THRESHOLD * DASH_FOR_RUNAWAY_DISTANCE_THRESHOLD;
    //チャージを逃げる挙動をとるしきい値
    private const float CHARGEING_RUNAWAY_DISTANCE_THRESHOLD = 2;
    /// <summary>
    /// 2 units gives 4; check points closer than this are skipped as escape destinations.
    /// </summary>
    private const float CHARGEING_RUNAWAY_SQR_DISTANCE_THRESHOLD = CHARGEING_RUNAWAY_DISTANCE_THRESHOLD * CHARGEING_RUNAWAY_DISTANCE_THRESHOLD;

    /// <summary>
    /// ターゲットの再取得
    /// </summary>
    /// <param name="cpuTargetAction"></param>
    /// <param name="inSightEnemyList"></param>
    /// <returns></returns>
    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList)
    {
        // Starts from the caller's action, but both branches below overwrite it, so the incoming
        // value never reaches the return.
        CpuTargetAction firstTargetAction = cpuTargetAction;

        // Cleared on each call, so a chaser from an earlier call is never reused; only the scan
        // below can set it.
        TargetBPU = null;

        //近くに鬼が来たら
        foreach (var i in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits)
        {
            // Takes the first chaser in BattlePlayerUnits order that is not down and is within 5
            // units, not necessarily the nearest one.
            if (i.TeamMember.Role == ChaseGame.GameConstants.Role.Chaser && !i.TeamMember.IsDown &&
                situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber, i.EntryNumber) < DASH_FOR_RUNAWAY_SQR_DISTANCE_THRESHOLD)
            {
                firstTargetAction = CpuTargetAction.TO_HITO_RUNAWAY;
                TargetBPU = i;
                break;
            }
        }

        // True only when the scan found a chaser, since the loop sets both values together.
        if (firstTargetAction == CpuTargetAction.TO_HITO_RUNAWAY && TargetBPU != null)
        {
            //ターゲットまでのベクトルを取得
            Vector3 targetVector = situationData.GetCharaToCharaVectores(TargetBPU.EntryNumber, playerUnit.EntryNumber);
            //反対側へのベクトル
            float dotAngle = float.MaxValue;
            // Among check points more than 2 units away, keeps the one whose direction from this
            // unit makes the smallest angle with the vector between chaser and unit, and ties keep
            // the earlier one. If every check point is within 2 units, TargetPosition keeps its
            // previous value.
            foreach (var i in (gameMainDataStores.CheckPointStore.CheckPoints))
            {
                float sqrDistance = situationData.GetSqrDistanceBwCharaAndCheckPoint(playerUnit.EntryNumber, i.CheckPointID);
                Vector3 targetToChargePointVector = i.GetTransform.position - playerUnit.Rigidbody.position;

                // Vector3.Angle gives an unsigned angle from 0 to 180 degrees, so a check point at
                // 30 degrees beats one at 120.
                float angle = Mathf.Abs(Vector3.Angle(targetVector, targetToChargePointVector));
                if (angle < dotAngle && sqrDistance > CHARGEING_RUNAWAY_SQR_DISTANCE_THRESHOLD)
                {
                    TargetPosition = i.GetTransform.position;
                    dotAngle = angle;
                }
            }

            return firstTargetAction;
        }
        else
        {
            // No chaser is close enough, so head for the nearest check point instead.
            firstTargetAction = CpuTargetAction.TO_HITO_COLLECT_CHECK;
            // チェックポイント一覧のループ
            float minCheckPointSqrDistance = float.MaxValue;
            foreach (ICheckPoint checkPoint in gameMainDataStores.CheckPointStore.CheckPoints)
            {
                // 現在地から現時点で見つかった中で最も近いチェックポイントより遠ければ無視する
                float sqrDistance = situationData.GetSqrDistanceBwCharaAndCheckPoint(playerUnit.EntryNumber, checkPoint.CheckPointID);
                // The strict comparison keeps the first of equally near check points; with no
                // check points, TargetPosition keeps its previous value.
                if (sqrDistance >= minCheckPointSqrDistance)
                {
                    continue;
                }

                // 最も近いチェックポイントを更新
                TargetPosition = checkPoint.GetTransform.position;
                TargetBPU = null;
                minCheckPointSqrDistance = sqrDistance;
            }
        }

        return firstTargetAction;
    }

    /// <summary>
    /// Always false, whatever the distance or action.
    /// </summary>
    public override bool IsHitoDashInput(float distance, CpuTargetAction cpuTargetAction, bool dashableInAction)
    {
        //ダッシュを含むアクション。チュートリアルではダッシュはなし。
        return false;
    }

    public override bool IsHitoCharge(Vector3 currentPos, Vector3 target)
    {
        //チャージ判定。チュートリアルではチャージ判定なし。
        return false;
    }

    public override bool IsCloseShutter(Vector3 currentPos, Vector3 target, int enemyEntryNumber)
    {
        //扉閉じ判定。チュートリアルでは扉閉じ判定なし。
        return false;
    }

    /// <summary>
    /// Always false; the given unit is not inspected.
    /// </summary>
    public override bool OnCrisis(IBattlePlayerUnit targetBPU)
    {
        //クライシス判定。チュートリアルではないはず。
        return false;
    }
}
