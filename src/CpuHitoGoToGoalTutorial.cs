/*
 * Chooses the next destination for a CPU runner in the tutorial goal mode. RenewTarget looks for a
 * live chaser within 12 units only once TimeLeft is 10 or less; when it finds one, it sets
 * TargetBPU and picks a charge point to run toward. Otherwise the unit heads for the escape button
 * once it holds a usable item or is within 10 units of the gate. Before that, it heads for the
 * nearest unopened item box.
 */
using System.Collections.Generic;
using UnityEngine;

public class CpuHitoGoToGoalTutorial : ACpuHitoGoToGoal
{
    //チュートリアルでゲートに向かう条件
    private const float SQR_DISTANCE_GO_TO_GATE_POSSESS_ITEM = 10 * 10;

    //ダッシュの逃げる挙動をとるしきい値
    private const float DASH_FOR_RUNAWAY_DISTANCE_THRESHOLD = 12;
    /// <summary>
    /// 144; compared with squared distances between characters.
    /// </summary>
    private const float DASH_FOR_RUNAWAY_SQR_DISTANCE_THRESHOLD = DASH_FOR_RUNAWAY_DISTANCE_THRESHOLD * DASH_FOR_RUNAWAY_DISTANCE_THRESHOLD ;
    //チャージを逃げる挙動をとるしきい値
    private const float CHARGEING_RUNAWAY_DISTANCE_THRESHOLD = 4;

    /// <summary>
    /// 16; charge points within 4 units are skipped when running away.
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
        CpuTargetAction ret;

        // Cleared on every call, so TargetBPU stays null unless the scan below finds a chaser.
        TargetBPU = null;

		//探索制限時間十秒前だったら
		if (gameMainDataStores.BattleTimerStore.TimeLeft <= 10)
		{
			//近くに鬼が来たら
			foreach (var i in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits)
			{
				// Takes the first live chaser within 12 units in BattlePlayerUnits order, not
				// necessarily the nearest one.
				if (i.TeamMember.Role == ChaseGame.GameConstants.Role.Chaser && !i.TeamMember.IsDown &&
					situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber, i.EntryNumber) < DASH_FOR_RUNAWAY_SQR_DISTANCE_THRESHOLD)
				{
					ret = CpuTargetAction.TO_HITO_RUNAWAY;
					TargetBPU = i;
					break;
				}
			}
		}

		// Also null whenever TimeLeft is above 10, since the scan is then skipped.
		if (TargetBPU == null)
        {
            //機械を取得できているならゲートに向かう
            if (playerUnit.PlayerItem.CanUse() || situationData.GetSqrDistanceBwCharaAndGate(playerUnit.EntryNumber) < SQR_DISTANCE_GO_TO_GATE_POSSESS_ITEM)
            {
                // A usable item, or being within 10 units of the gate (squared 100), is enough to
                // go to the escape button.
                TargetPosition = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
                ret = CpuTargetAction.TO_HITO_ESCAPE_GOAL;
            }
            //機械を取得していない場合
            else
            {
                //一番近い機械のポジションを取得してそこに向かう
                var minSqrIbDist = float.MaxValue;
                // Picks the nearest unopened box; if every box is opened, TargetPosition keeps its
                // previous value.
                foreach (var o in gameMainDataStores.ItemDataStore.itemBoxes)
                {
                    TargetBPU = null;

                    if (!o.IsOpened)
                    {
                        var sType = situationData.GetSqrDistanceBwCharaAndItemBox(playerUnit.EntryNumber, o.BoxId);
                        if (minSqrIbDist > sType)
                        {
                            minSqrIbDist = sType;
                            TargetPosition = o.Transform.position;
                            ret = CpuTargetAction.TO_HITO_ESCAPE_ITEM;
                        }
                    }
                }

                // The action is TO_HITO_ESCAPE_ITEM whether or not a box was found.
                ret = CpuTargetAction.TO_HITO_ESCAPE_ITEM;
            }
        }
        else
        {
            //ターゲットまでのベクトルを取得　
            Vector3 targetVector = situationData.GetCharaToCharaVectores(TargetBPU.EntryNumber, playerUnit.EntryNumber);
            //反対側へのベクトル
            float dotAngle = float.MaxValue;
            // Among charge points more than 4 units away, chooses the one whose direction from
            // this unit makes the smallest angle with the vector between chaser and unit. If none
            // qualifies, TargetPosition is unchanged.
            foreach (var i in gameMainDataStores.ChargePointStore.ChargePoints)
            {
                float BwcheckLife = situationData.GetSqrDistanceBwCharaAndChargePoint(playerUnit.EntryNumber, i.Id);
                Vector3 targetToChargePointVector = i.Transform.position - playerUnit.Rigidbody.position;

                float angle = Mathf.Abs(Vector3.Angle(targetVector, targetToChargePointVector));
                if (angle < dotAngle && BwcheckLife > CHARGEING_RUNAWAY_SQR_DISTANCE_THRESHOLD)
                {
                    TargetPosition = i.Transform.position;
                    dotAngle = angle;
                }
            }

            ret = CpuTargetAction.TO_HITO_RUNAWAY;
        }

        return ret;
    }
}
