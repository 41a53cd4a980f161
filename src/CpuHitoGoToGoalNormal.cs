/*
 * Decides which position a CPU runner in the normal goal mode moves to next, and which
 * CpuTargetAction that move represents. RenewTarget first refreshes TargetBPU through
 * renewTargetEnemy. That method can keep an earlier enemy while TimeLeft has dropped by at most
 * LoseSightTime, using loseSightOfTargetStartTime and recognizingTargetDist as state kept between
 * calls. A target within 12 units sends the method down a chain of escape choices that ends in
 * running toward a charge point. Otherwise it works through attack points, item boxes, wait points
 * and finally the escape button, and each step applies only while no destination has been chosen,
 * so earlier checks take priority. Until OnChangeLevel runs, RecognitionDistance keeps its default
 * of 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CpuHitoGoToGoalNormal : ACpuHitoGoToGoal
{
    //近くのチェックするプレイヤーを探すときの距離の二乗
    private const float NEAR_ENEMY_SQR_DISTANCE = 12 * 12;

    //ノイズの距離
    private const float NOISE_DISTANCE = 3;
    //様子を見に行くときの必要距離
    private const float PATIENT_ACTION_DISTANCE_THRESHOLD = 9;
    /// <summary>
    /// 81; a target farther than 9 units counts as far enough to go to a wait point instead of
    /// fleeing.
    /// </summary>
    private const float PATIENT_ACTION_SQR_DISTANCE_THRESHOLD = PATIENT_ACTION_DISTANCE_THRESHOLD * PATIENT_ACTION_DISTANCE_THRESHOLD;
    private const float PATIENT_ACTION_DISTANCE_WITHOUT_WALL_THRESHOLD = 5f;
    /// <summary>
    /// 25; below this the unit does not move to a wait point, even with a wall in sight.
    /// </summary>
    private const float PATIENT_ACTION_SQR_DISTANCE_WITHOUT_WALL_THRESHOLD = PATIENT_ACTION_DISTANCE_WITHOUT_WALL_THRESHOLD * PATIENT_ACTION_DISTANCE_WITHOUT_WALL_THRESHOLD;

    //チャージを逃げる挙動をとるしきい値
    private const float CHARGEING_RUNAWAY_DISTANCE_THRESHOLD = 4;
    /// <summary>
    /// 16; charge points within 4 units are not chosen as runaway destinations.
    /// </summary>
    private const float CHARGEING_RUNAWAY_SQR_DISTANCE_THRESHOLD = CHARGEING_RUNAWAY_DISTANCE_THRESHOLD * CHARGEING_RUNAWAY_DISTANCE_THRESHOLD;

    //エスケープに向かうときにターゲットが近くにいても無視するしきい値
    private const float IGNORE_ATTACK_POINT_DISTANCE_THRESHOLD = 6;
    /// <summary>
    /// 36; it keeps the unit heading for an attack point that is at least 6 units away. When no
    /// enemy is near, it switches the unit to the escape button once the attack point is closer
    /// than 6.
    /// </summary>
    private const float IGNORE_ATTACK_POINT_SQR_DISTANCE_THRESHOLD = IGNORE_ATTACK_POINT_DISTANCE_THRESHOLD * IGNORE_ATTACK_POINT_DISTANCE_THRESHOLD;

    //強制アタック発生AIレベル
    private const int ATTACK_GOAL_THRESHOLD_LEVEL = 3;
    //強制アタック発生残時間
    private const float ATTACKABLE_TIME = 30;

    //見失ってから追跡をやめ、他のアクションに入るまでの時間(秒)
    private const int LoseSightTime = 2;

    //ゴールからターゲットまでの距離を現在進行中の攻撃に含める二乗距離
    private const float START_ATTACK_SQR_DISTANCE_HITO_TO_GOAL = 20 * 20;

    //ターゲットがHitoから見て左右135度以内の時を左右とする場合の角度
    private const float ANGLE_JUDGE_PLAYER_SIDE = 270;

    //AIレベルごとの認識距離
    private float RecognitionDistance;

    /// <summary>
    /// ターゲットとゴールを再取得する。
    /// </summary>
    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList)
    {
        // Every path below overwrites this, so the incoming action only steers which branch is
        // taken.
        CpuTargetAction firstTargetAction = cpuTargetAction;
        // Stays null only when no destination is found; in that case TargetPosition is left
        // unchanged at the end.
        Vector3? Target = null;

        //TargetBPUを再代入
        TargetBPU = renewTargetEnemy(inSightEnemyList);

        // With no target the distance stays float.MaxValue, so the near-enemy branch is skipped.
        float sqrDistanceThreshold = float.MaxValue;
        if (TargetBPU != null)
        {
            sqrDistanceThreshold = situationData.GetSqrDistanceBwCharacters(TargetBPU.EntryNumber, playerUnit.EntryNumber);
        }

        //強制アタック
        bool forceAttack = (ThinkLevel >= ATTACK_GOAL_THRESHOLD_LEVEL) || ((gameMainDataStores.BattleTimerStore.TimeLeft <= ATTACKABLE_TIME));

        //近くに鬼が来たら
        if (sqrDistanceThreshold < NEAR_ENEMY_SQR_DISTANCE && TargetBPU != null)
        {
            // With no attack point both distances are float.MaxValue; later uses also check HasValue.
            int? nearAttackPositionIndex = searchNearAttackPositionIndex();
            // Squared distances from this unit and from the target to the attack point nearest
            // this unit, not the one nearest the target.
            float mySqrDistanceHitoWithAttackPoint = nearAttackPositionIndex.HasValue ? situationData.GetSqrDistanceBwPlayerAndAttackPosition(playerUnit.EntryNumber, nearAttackPositionIndex.Value) : float.MaxValue;
            float myDisByAttackPoint = nearAttackPositionIndex.HasValue ? situationData.GetSqrDistanceBwPlayerAndAttackPosition(TargetBPU.EntryNumber, nearAttackPositionIndex.Value) : float.MaxValue;
            // Computed once for the whole branch; it is also true when inSightEnemyList is null.
            bool IsEnemyOnGoalPlayerSide = isEnemyOnGoalPlayerSide(inSightEnemyList);

            //攻撃ポイントに向かっていたら
            if (cpuTargetAction == CpuTargetAction.TO_HITO_ESCAPE_ATTACKPOINT && !IsEnemyOnGoalPlayerSide)
            {
                //攻撃ポイントが近くになって
                if (nearAttackPositionIndex.HasValue && mySqrDistanceHitoWithAttackPoint >= IGNORE_ATTACK_POINT_SQR_DISTANCE_THRESHOLD)
                {
                    // Keeps heading for the nearest attack point while it is still at least 6
                    // units away (squared 36 or more), even with an enemy within 12 units.
                    Target = situationData.AttackPoints[nearAttackPositionIndex.Value].position;
                    firstTargetAction = CpuTargetAction.TO_HITO_ESCAPE_ATTACKPOINT;
                }

                //強制アタック状態なら脱出ボタンに向かう
                else if (forceAttack)
                {
                    // Reached when there is no attack point or it is within 6 units. forceAttack
                    // is true when ThinkLevel is 3 or more or TimeLeft is 30 or less, and in that
                    // case the unit turns to the escape button.
                    Target = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
                    firstTargetAction = CpuTargetAction.TO_HITO_ESCAPE_GOAL;
                }
                //敵が近くにいたら待機ポイントに向かって避難
                else
                {
                    // Otherwise fall back to the nearest wait point; with no wait points, Target
                    // stays null and later checks decide.
                    var nearWaitPositionIndex = SearchNearWaitPositionIndex();
                    //近くに行動することができる待機ポイントがあったら
                    if (nearWaitPositionIndex.HasValue)
                    {
                        Target = situationData.WaitPoints[nearWaitPositionIndex.Value].position + PlaneNoise(NOISE_DISTANCE);
                        firstTargetAction = CpuTargetAction.TO_HITO_ESCAPE_WAIT;
                    }
                }
            }

            //脱出ボタンに向かっていたら、ターゲットがいてもなるべく脱出を優先する
            if (Target == null && cpuTargetAction == CpuTargetAction.TO_HITO_ESCAPE_GOAL && !IsEnemyOnGoalPlayerSide)
            {
                // Applies only when the previous action was the escape goal and no enemy is on
                // this unit's side of the gate.
                Target = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
                firstTargetAction = CpuTargetAction.TO_HITO_ESCAPE_GOAL;
            }

            //ターゲットがいるが、心に余裕持って様子を見るのもあり
            if (Target == null && (sqrDistanceThreshold > PATIENT_ACTION_SQR_DISTANCE_THRESHOLD || IsWallInSight(TargetBPU)))
            {
                // Reached when the target is farther than 9 units, or when a wall is in sight and
                // the target is farther than 5. Example: at 7 units (49) with a wall in sight the
                // unit goes to a wait point; at 4 units (16) it does not; at 10 units (100) it
                // does, wall or not.
                if (sqrDistanceThreshold > PATIENT_ACTION_SQR_DISTANCE_WITHOUT_WALL_THRESHOLD)
                {
                    var nearWaitPositionIndex = SearchNearWaitPositionIndex();
                    //近くに行動することができる待機ポイントがあったら
                    if (nearWaitPositionIndex.HasValue)
                    {
                        Target = situationData.WaitPoints[nearWaitPositionIndex.Value].position + PlaneNoise(NOISE_DISTANCE);
                        firstTargetAction = CpuTargetAction.TO_HITO_ESCAPE_WAIT;
                    }
                }
            }

            //待機状態であり、強制アタック状態で、待機ポイントが見つからないが攻撃ポイントが近くにあり、御鬼から遠いときは攻撃ポイントに向かう
            if (Target == null && nearAttackPositionIndex.HasValue && forceAttack && mySqrDistanceHitoWithAttackPoint < myDisByAttackPoint && !IsEnemyOnGoalPlayerSide)
            {
                // Heads for the attack point only when this unit is closer to it than the target
                // is, compared in squared distance.
                Target = situationData.AttackPoints[nearAttackPositionIndex.Value].position;
                firstTargetAction = CpuTargetAction.TO_HITO_ESCAPE_ATTACKPOINT;
            }

            //危険の真っただ中なら
            if (Target == null)
            {
                //ターゲットまでのベクトルを取得
                Vector3 targetVector = situationData.GetCharaToCharaVectores(TargetBPU.EntryNumber, playerUnit.EntryNumber);
                //反対側のチャージポイントへのベクトル
                float dotAngle = float.MaxValue;
                // Among charge points more than 4 units away, picks the one whose direction from
                // this unit makes the smallest angle with the vector between target and unit; ties
                // keep the earlier one.
                foreach (var i in gameMainDataStores.ChargePointStore.ChargePoints)
                {
                    float BwcheckLife = situationData.GetSqrDistanceBwCharaAndChargePoint(playerUnit.EntryNumber, i.Id);

                    Vector3 targetToChargePointVector = i.Transform.position - playerUnit.Rigidbody.position;

                    // An unsigned angle from 0 to 180 degrees between the two vectors.
                    float angle = Mathf.Abs(Vector3.Angle(targetVector, targetToChargePointVector));
                    if (angle < dotAngle && BwcheckLife > CHARGEING_RUNAWAY_SQR_DISTANCE_THRESHOLD)
                    {
                        Target = i.Transform.position;
                        dotAngle = angle;
                    }
                }

                // Set even when no charge point qualified; in that case Target is null and
                // TargetPosition keeps its previous value.
                firstTargetAction = CpuTargetAction.TO_HITO_RUNAWAY;
            }

        }

        //ターゲットが近くにいない時
        else
        {
            //攻撃ポイントが近くにあったら
            if (cpuTargetAction == CpuTargetAction.TO_HITO_ESCAPE_ATTACKPOINT)
            {
                int? nearAttackPositionIndex = searchNearAttackPositionIndex();
                // This needs at least one attack point, as the attack point target implies.
                float MySqrDistanceHitoWithAttackPoint = situationData.GetSqrDistanceBwPlayerAndAttackPosition(playerUnit.EntryNumber, nearAttackPositionIndex.Value);
                //強制アタック状態で間に合わないなら脱出ボタンに
                if (forceAttack && MySqrDistanceHitoWithAttackPoint < IGNORE_ATTACK_POINT_SQR_DISTANCE_THRESHOLD)
                {
                    // With forceAttack on and the attack point closer than 6 units, the unit goes
                    // to the escape button instead.
                    Target = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
                    firstTargetAction = CpuTargetAction.TO_HITO_ESCAPE_GOAL;
                }
                else if (nearAttackPositionIndex.HasValue)
                {
                    // Otherwise it keeps the nearest attack point as its destination.
                    Target = situationData.AttackPoints[nearAttackPositionIndex.Value].position;
                    firstTargetAction = CpuTargetAction.TO_HITO_ESCAPE_ATTACKPOINT;
                }
            }

            //脱出ボタンに向かっていたら、ターゲットがいてもなるべく脱出を優先する
            if (Target == null && cpuTargetAction == CpuTargetAction.TO_HITO_ESCAPE_GOAL)
            {
                // Keeps the escape goal when that was the previous action, before any item box or
                // wait point is considered.
                Target = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
                firstTargetAction = CpuTargetAction.TO_HITO_ESCAPE_GOAL;
            }
            //アイテム持ってなかったら
            if (Target == null && !playerUnit.PlayerItem.CanUse())
            {
                //探索開始直後ならそもそも脱出ボタンに向かう必要がないので、アイテム取得に向かう。
                if (gameMainDataStores.ItemDataStore.itemBoxes.Length > 0)
                {
                    // The nearest unopened item box; null when every box is already opened, which
                    // leaves the choice to later checks.
                    int? nearItemBoxId = searchNearItemBoxId();
                    if (nearItemBoxId.HasValue)
                    {
                        // BoxId is used as an index into itemBoxes, so each box's BoxId has to
                        // match its position in the array.
                        Target = gameMainDataStores.ItemDataStore.itemBoxes[nearItemBoxId.Value].Transform.position;
                        firstTargetAction = CpuTargetAction.TO_HITO_ESCAPE_ITEM;
                    }
                }
            }



            //強制アタック
            if ((Target == null) && forceAttack && isMyselfNearGoal() && !isEnemyOnGoalPlayerSide(inSightEnemyList))
            {
                // Needs forceAttack, this unit within 20 units of the gate (squared 400), and no
                // enemy on its side of the gate.
                int? nearAttackPositionIndex = searchNearAttackPositionIndex();
                if (nearAttackPositionIndex.HasValue)
                {
                    Target = situationData.AttackPoints[nearAttackPositionIndex.Value].position;
                    firstTargetAction = CpuTargetAction.TO_HITO_ESCAPE_ATTACKPOINT;
                }
            }


            //全員近くにいたら
            if ((Target == null) && isMyselfNearGoal() && isAllFriendNearGoal() && forceAttack)
            {
                //攻撃ポイントが近くにあったら攻撃に行く
                int? nearAttackPositionIndex = searchNearAttackPositionIndex();
                // This check does not look at enemies by the gate. It can therefore send the unit
                // to an attack point that the previous check refused, provided every teammate is
                // within 20 units of this unit.
                if (nearAttackPositionIndex.HasValue)
                {
                    Target = situationData.AttackPoints[nearAttackPositionIndex.Value].position;
                    firstTargetAction = CpuTargetAction.TO_HITO_ESCAPE_ATTACKPOINT;
                }
            }

            //待機ポイントがあったら
            if (Target == null && situationData.WaitPoints.Count() > 0)
            {
                // The Count check above means an index is always returned here; the chosen wait
                // point is offset by PlaneNoise(NOISE_DISTANCE).
                var nearWaitPositionIndex = SearchNearWaitPositionIndex();

                //近くに行動することができる待機ポイントがあったら
                if (nearWaitPositionIndex.HasValue)
                {
                    Target = situationData.WaitPoints[nearWaitPositionIndex.Value].position + PlaneNoise(NOISE_DISTANCE);
                    firstTargetAction = CpuTargetAction.TO_HITO_ESCAPE_WAIT;
                }
            }

            //誰もいないのでさっさと脱出する
            if (Target == null)
            {
                // The final fallback, so in this branch Target is never null by the end.
                Target = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
                firstTargetAction = CpuTargetAction.TO_HITO_ESCAPE_GOAL;

            }
        }


        if (Target != null)
        {
            // TargetPosition is overwritten only when a destination was chosen.
            TargetPosition = Target.Value;
        }

        return firstTargetAction;

    }

    /// <summary>
    /// 鬼を探す。敵を見失う場合も敵がいない場合もnullを返す
    /// </summary>
    /// <param name="inSightEnemyList"></param>
    /// <returns></returns>
    private IBattlePlayerUnit renewTargetEnemy(List<IBattlePlayerUnit> inSightEnemyList)
    {
        // Stays null unless a live candidate is adopted or the current target is kept; null resets
        // the memory fields below.
        IBattlePlayerUnit newTargetEnemyBPU = null;
        // The candidate comes from the in-sight list, limited by the RecognitionDistance set for
        // the current AI level.
        var newTargetEnemy = SearchNearEnemyInSight(inSightEnemyList, RecognitionDistance);
        //NewTargetEnemyが見つかっていて、生きてたら
        if (newTargetEnemy != null && !newTargetEnemy.TeamMember.IsDown)
        {
            //新しい鬼との距離を取る
            float newSqrDistance = situationData.GetSqrDistanceBwCharacters(newTargetEnemy.EntryNumber, playerUnit.EntryNumber);

            // A live current target exists, so decide whether to switch to the candidate.
            if (TargetBPU != null && !TargetBPU.TeamMember.IsDown)
            {
                //NewTargetEnemyとTargetBPUが一緒なら、またはAIレベルが低い　or　GetTargetDistanceが開くなら
                if (TargetBPU.EntryNumber == newTargetEnemy.EntryNumber 
                    || ThinkLevel <= ATTACK_GOAL_THRESHOLD_LEVEL 
                    || recognizingTargetDist > newSqrDistance)
                {
                    // Switch when the candidate is the same unit, when the AI level is 3 or lower,
                    // or when the candidate is closer than the squared distance recorded when the
                    // current target was adopted. Switching resets the recorded distance and the
                    // lose-sight timer.
                    newTargetEnemyBPU = newTargetEnemy;
                    recognizingTargetDist = newSqrDistance;
                    loseSightOfTargetStartTime = Int32.MinValue;
                }
                //NewTargetEnemyと前のTargetBPU出なければ見失ってないか
                else if (!IsLoseSightOfTarget())
                {
                    // Keep the old target until the lose-sight timer runs out, even though another
                    // enemy is in view.
                    newTargetEnemyBPU = TargetBPU;
                }
            }
            else
            {
                // No live current target, so adopt the candidate directly.
                newTargetEnemyBPU = newTargetEnemy;
                recognizingTargetDist = newSqrDistance;
                loseSightOfTargetStartTime = Int32.MinValue;
            }
        }
        else if (TargetBPU != null && !TargetBPU.TeamMember.IsDown)
        {
            // No candidate in sight; the current live target is kept only within the lose-sight
            // window.
            if (!IsLoseSightOfTarget())
            {
                newTargetEnemyBPU = TargetBPU;
            }
        }

        if (newTargetEnemyBPU == null)
        {
            // Resetting to Single.MaxValue makes any future candidate count as closer.
            recognizingTargetDist = Single.MaxValue;
            loseSightOfTargetStartTime = Int32.MinValue;
        }
        return newTargetEnemyBPU;
    }

    /// <summary>
    /// The TimeLeft value when the current target stopped being confirmed; Int32.MinValue means no
    /// timing is running.
    /// </summary>
    private int loseSightOfTargetStartTime = Int32.MinValue;
    /// <summary>
    /// The squared distance to the target when it was last adopted; it is not updated while an old
    /// target is merely kept.
    /// </summary>
    private float recognizingTargetDist = Single.MaxValue;

    protected override void OnChangeLevel(int Level)
    {
        // Must run before RenewTarget for the recognition range to match the level.
        RecognitionDistance = GetTargetDistance(Level);
    }

    /// <summary>
    /// AIレベルごとの認識距離
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    private float GetTargetDistance(int level)
    {
        // Levels 1 to 9 give 20 to 40; any other value, including 0 or 10, gives 100.
        switch (level)
        {
            case 1: return 20;
            case 2: return 22;
            case 3: return 24;
            case 4: return 26;
            case 5: return 28;
            case 6: return 30;
            case 7: return 33;
            case 8: return 35;
            case 9: return 40;
            default: return 100;
        }
    }

    /// <summary>
    /// 危険な対象がy見失った時はTrue
    /// </summary>
    /// <returns></returns>
    private bool IsLoseSightOfTarget()
    {
        bool isLoseSightTarget = true;
        // Any value of 0 or less, including the Int32.MinValue reset, starts a new timing from the
        // current TimeLeft.
        if (loseSightOfTargetStartTime <= 0)
        {
            loseSightOfTargetStartTime = gameMainDataStores.BattleTimerStore.TimeLeft;
        }
        // As TimeLeft falls, the difference is the time elapsed since timing started. Example:
        // timing started at 60; at TimeLeft 58 the difference is 2 and the target is still held;
        // at 57 it is 3 and the target counts as lost.
        if ((loseSightOfTargetStartTime - gameMainDataStores.BattleTimerStore.TimeLeft) <= LoseSightTime)
        {
            isLoseSightTarget = false;
        }
        return isLoseSightTarget;
    }


    /// <summary>
    /// 自分から最も近い待機ポイントの配列要素番目を取得する
    /// </summary>
    /// <returns></returns>
    private int? SearchNearWaitPositionIndex()
    {
        //目的地の位置
        //待機ポイントがあるなら
        if (situationData.WaitPoints.Count() <= 0)
        {
            // No wait points, so callers must check HasValue before indexing WaitPoints.
            return null;
        }

        //比較用
        float nearNodeSqrMagnitude = float.MaxValue;
        //最短の取得
        int nearNodeIndex = 0;
        //ポイントを回す
        for (var i = 0; i < situationData.WaitPoints.Count(); i++)
        {
            float nearNodeSqrDistance = situationData.GetSqrDistanceBwPlayerAndWaitPosition(playerUnit.EntryNumber, i);
            // The strict less-than keeps the lowest index among equally near points.
            if (nearNodeSqrDistance < nearNodeSqrMagnitude)
            {
                nearNodeSqrMagnitude = nearNodeSqrDistance;
                nearNodeIndex = i;
            }
        }
        return nearNodeIndex;
    }

    private int? searchNearAttackPositionIndex()
    {
        //目的地の位置
        //攻撃ポイントがあるなら
        if (situationData.AttackPoints.Count() <= 0)
        {
            // No attack points; callers that index AttackPoints check HasValue first.
            return null;
        }

        //比較用
        float nearNodeSqrMagnitude = float.MaxValue;
        //最短の取得
        int nearNodeIndex = 0;
        //ポイントを回す
        for (var i = 0; i < situationData.AttackPoints.Count(); i++)
        {
            float nearNodeSqrDistance = situationData.GetSqrDistanceBwPlayerAndAttackPosition(playerUnit.EntryNumber, i);
            if (nearNodeSqrDistance < nearNodeSqrMagnitude)
            {
                nearNodeSqrMagnitude = nearNodeSqrDistance;
                nearNodeIndex = i;
            }
        }
        return nearNodeIndex;
    }


    /// <summary>
    /// 自分から近いアイテムボックスのIDを取得。一番近い未開封アイテムボックスのIDを取得
    /// </summary>
    /// <returns></returns>
    private int? searchNearItemBoxId()
    {
        // Only unopened boxes are considered, and null is returned when none are left.
        float nearItemSqrMagnitude = Single.MaxValue;
        int? itemBoxId = null;
        foreach (var i in gameMainDataStores.ItemDataStore.itemBoxes)
        {
            //開けてないとき
            TargetBPU = null;
            if (!i.IsOpened)
            {
                float nearItemSqrDistance = situationData.GetSqrDistanceBwCharaAndItemBox(playerUnit.EntryNumber, i.BoxId);
                // Ties keep the box found first.
                if (nearItemSqrMagnitude > nearItemSqrDistance)
                {
                    nearItemSqrMagnitude = nearItemSqrDistance;
                    itemBoxId = i.BoxId;
                }
            }
        }
        return itemBoxId;
    }

    /// <summary>
    /// エスケープゲートに近いかどうか
    /// </summary>
    /// <returns></returns>
    private bool isMyselfNearGoal()
    {
        // True within 20 units of the gate (squared 400), measured by
        // GetSqrDistanceBwCharaAndGate.
        return situationData.GetSqrDistanceBwCharaAndGate(playerUnit.EntryNumber) <= START_ATTACK_SQR_DISTANCE_HITO_TO_GOAL;
    }

    /// <summary>
    /// 味方全員が自分の近くにいたらTrue
    /// </summary>
    /// <returns></returns>
    private bool isAllFriendNearGoal()
    {
        foreach (var i in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits)
        {
            // Any other teammate more than 20 units from this unit, not from the gate, makes the
            // result false; with no teammates the result is true.
            if (playerUnit.TeamMember.Team == i.TeamMember.Team && i.EntryNumber != playerUnit.EntryNumber && situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber, i.EntryNumber) > START_ATTACK_SQR_DISTANCE_HITO_TO_GOAL)
            {
                return false;
            }
        }
        //見つからんかったらtrue
        return true;
    }

    /// <summary>
    /// 引数の敵リストの中に自分がスタート地点を防御する時の位置に敵がいたらtrue
    /// </summary>
    /// <returns></returns>
    private bool isEnemyOnGoalPlayerSide(List<IBattlePlayerUnit> inSightEnemyList)
    {

        // A null list is treated as an enemy being on the gate side, which blocks the choices that
        // test this flag.
        if (inSightEnemyList == null)
        {
            //後ろ側にいる可能性が高い
            return true;
        }

        Vector3 escapeButtonPosition = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
        //ゲートから自分の向くベクトル
        Vector3 myPlayerGateVector = playerUnit.Rigidbody.position - escapeButtonPosition;
        // Height is dropped, so only the horizontal direction from the escape button counts.
        myPlayerGateVector.y = 0;

        float myDistance = situationData.GetSqrDistanceBwCharaAndGate(playerUnit.EntryNumber);
        //差分を見るのは入り口から敵までの方向ベクトルと、入り口から自分までの方向ベクトル
        foreach (var i in inSightEnemyList)
        {
            //相手がチームメンバーではない
            if (playerUnit.TeamMember.Team != i.TeamMember.Team)
            {
                float otherDistance = situationData.GetSqrDistanceBwCharaAndGate(i.EntryNumber);

                //ゲートから敵へのベクトル
                Vector3 otherPlayerGateVector = i.Rigidbody.position - escapeButtonPosition;
                otherPlayerGateVector.y = 0;

                //ゲートから見た角度を求める
                if (Vector3.Angle(myPlayerGateVector, otherPlayerGateVector) < ANGLE_JUDGE_PLAYER_SIDE/2 && otherDistance <= myDistance)
                {
                    // An enemy counts as on this side when it is within 135 degrees (half of
                    // ANGLE_JUDGE_PLAYER_SIDE) of this unit's direction from the escape button and
                    // no farther from the gate than this unit. Vector3.Angle never exceeds 180, so
                    // only enemies more than 135 degrees away are excluded.
                    return true;
                }
            }
        }
        // An empty list, or one with no such enemy, gives false.
        return false;
    }
}
