/*
 * Drives a beginner-level CPU chaser: each target renewal picks an enemy in sight and sends the
 * unit straight at it, to a checkpoint beyond it, or to a random point near the escape button,
 * while attack checks decide when to swing. RenewTarget calls SearchTarget, which uses
 * RenewTargetEnemy to keep or replace TargetBPU and then sets TargetPosition by comparing
 * teammates' distances to that enemy. The fields loseSightOfTargetStartTime and
 * recognizingTargetDist persist across renewals. Because of them, a target that slips out of view
 * is still followed toward its last set position for a short grace period. IsOniAttackInput
 * accumulates waitTime across calls to time the attack.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BeginnerCpuOniChase : ACpuOniChase
{
    // ノイズ距離　
    const float NOISE_DISTANCE = 12f;
    /// <summary>
    /// 追跡距離の調整を行うview Y座標の最大値
    /// </summary>
    private const float RecognizeHeightDiffMax = 1f;
    /// <summary>
    /// 追跡距離の調整を行うview Y座標の最小値
    /// </summary>
    private const float RecognizeHeightDiffMin = 0.5f;
    // 追跡方向へ distanceの最大調整距離を表す
    private const float AdjustDistLengthMax = 1f;
    /// <summary>
    /// Starting squared radii only; GetTargetKeyPowerPosition overwrites both on each call from the
    /// current chaser-to-target distance, so these values match a distance of 5 (1.4×5=7,
    /// 2.3×5=11.5).
    /// </summary>
    private float findKeypowerMinSqrDistance = 7f * 7f;   //キーパワがここを超えたら位置が遠くてハマりやすいため見つかるキーパの最低距離
    private float findKeypowerMaxSqrDistance = 11.5f * 11.5f; //キーパワを探す際の限界距離
    private const float MaxMagnitude = 15f; // 距離がここ以上は補正を掛けない
    const float TRY_ATTACK_LOW_VISIBILITY_ADDJUST_DISTANCE = 0.3f; //ターゲットが見えにくい状態のときは、攻撃を当てる判定距離を伸ばす
    /// <summary>
    /// Compared with GetTurnErapeTime's result: below this value a CPU target is not attacked while
    /// the soul count is 1 or less.
    /// </summary>
    private const float ENABLE_ATTACK_TURN_ERAPSE_TIME = 41f; //敵のソウル数に応じて攻撃タイミングを変える秒数

    /// <summary>
    /// 見失ってから新しく追跡するまでの時間
    /// </summary>
    private const int LoseSightTime = 1;

    /// <summary>
    /// 見失った時間
    /// </summary>
    private int loseSightOfTargetStartTime = int.MinValue;
    /// <summary>
    /// Seconds accumulated by IsOniAttackInput while the target stays in attack range or attack is
    /// permitted externally; reset to zero on the first call where neither holds.
    /// </summary>
    private float waitTime = 0f;
    /// <summary>
    /// Squared distance to the target when it was last picked; float.MaxValue when there is no
    /// target.
    /// </summary>
    private float recognizingTargetDist = float.MaxValue;
    /// <summary>
    /// Attack range compared with IsOniAttackInput's distance argument; 0.3 is added while the
    /// target's body is hidden, giving 3.8.
    /// </summary>
    private float attackDistThr = 3.5f;
    /// <summary>
    /// Seconds waitTime must reach before an attack is input, about 24 frames at 60 fps.
    /// </summary>
    private float attackWaitTimeThr = 0.4f;

    /// <summary> 探す対象を決め、ターゲットのアクションを返す </summary>
    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList)
    {
        // TargetBPU is overwritten on every call; when it is null, SearchTarget has already set
        // TargetPosition near the goal.
        TargetBPU = SearchTarget(inSightEnemyList);
        return TargetBPU == null ? CpuTargetAction.TO_SEARCH_ENEMY : CpuTargetAction.TO_ENEMY;
    }

    /// <summary>
    /// 探す対象を決める
    /// </summary>
    /// <returns>The target.</returns>
    /// <param name="inSightEnemyList">In sight enemy list.</param>
    private IBattlePlayerUnit SearchTarget(List<IBattlePlayerUnit> inSightEnemyList)
    {
        // RenewTargetEnemy reads the previous TargetBPU to decide between keeping and switching,
        // so TargetBPU must still hold the last target here.
        IBattlePlayerUnit targetPlayer = RenewTargetEnemy(inSightEnemyList);

        if (targetPlayer != null)
        {
            // This unit counts as a teammate too, so the result is its own entry number unless
            // some teammate is strictly closer.
            int nearestFriendEntryNumber = GetNearestFriendPlayerEntryNumberToTarget(targetPlayer);
            IBattlePlayerUnit receptionPlayer = GetReceptionPlayer();
            if (nearestFriendEntryNumber == playerUnit.EntryNumber) // 最も近いのが自分の場合
            {
                TargetPosition = AdjustTargetBPUPosition(targetPlayer);
            }
            else if (receptionPlayer != null && receptionPlayer.EntryNumber == nearestFriendEntryNumber)　//接待プレイヤーが追跡対象のプレイヤーに最も近い仲間プレイヤーだった場合
            {
                // Removes the enemy from the caller's list and retries; clearing TargetBPU first
                // makes RenewTargetEnemy take its fresh-pick branch on the retry.
                inSightEnemyList.Remove(targetPlayer);
                TargetBPU = null;
                targetPlayer = SearchTarget(inSightEnemyList);
            }
            else//自分より近い仲間がいたら
            {
                TargetPosition = GetTargetPosition(targetPlayer, nearestFriendEntryNumber);
            }
        }
        else
        {
            // No enemy chosen: wander to a random point 12 units from the escape button.
            TargetPosition = GetRandomPositionNearGoal();
        }
        return targetPlayer;

    }

    /// <summary> ターゲットと一番近くにいる味方プレイヤーのエントリ番号を返す </summary>
    /// <param name="targetPlayer"> ターゲットのプレイヤー </param>
    private int GetNearestFriendPlayerEntryNumberToTarget(IBattlePlayerUnit targetPlayer)
    {
        var players = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        // Squared distances are compared; on a tie the earlier unit in list order is kept because
        // the test is strict.
        float nearestFriendPlayerDist = float.MaxValue;
        int nearestFriendPlayerEntryNumber = playerUnit.EntryNumber;

        foreach (var player in players)
        {
            if (playerUnit.TeamMember.Team == player.TeamMember.Team)
            {
                float distBetweenTargetAndPlayer
                    = situationData.GetSqrDistanceBwCharacters(player.EntryNumber, targetPlayer.EntryNumber);
                if (distBetweenTargetAndPlayer < nearestFriendPlayerDist)
                {
                    nearestFriendPlayerEntryNumber = player.EntryNumber;
                    nearestFriendPlayerDist = distBetweenTargetAndPlayer;
                }
            }
        }
        return nearestFriendPlayerEntryNumber;
    }

    /// <summary> 敵プレイヤーとの高さの差に応じて、ターゲット位置を前方へずらす </summary>
    private Vector3 AdjustTargetBPUPosition(IBattlePlayerUnit targetPlayer)
    {
        float heightDiff = Mathf.Abs(targetPlayer.Rigidbody.position.y - playerUnit.Rigidbody.position.y);
        heightDiff = heightDiff < RecognizeHeightDiffMin ? 0f : heightDiff; //高さ差が一定以下の場合はターゲットの座標を調整する必要はないので0にします

        // Example: a height gap of 0.4 becomes 0 and the target position is used as is; 0.75 gives
        // ratio 0.75 and a 0.75-unit shift along the target's facing; 1 or more caps at the full
        // 1-unit shift.
        float ratio = Mathf.Clamp01(heightDiff / RecognizeHeightDiffMax);

        return targetPlayer.Rigidbody.position + targetPlayer.Rigidbody.transform.forward * AdjustDistLengthMax * ratio;
    }

    /// <summary> 鬼（プレイヤー側）のとるべき位置を演算する </summary>
    /// <param name="targetPlayer"> 追跡対象のプレイヤー </param>
    /// <param name="nearestFriendEntryNumber"> ターゲットから一番近いプレイヤーのエントリ番号 </param>
    private Vector3 GetTargetPosition(IBattlePlayerUnit targetPlayer, int nearestFriendEntryNumber)
    {
        // A non-negative value means the lose-sight timer is running, so the last chosen position
        // is kept instead of tracking the unseen target.
        if (loseSightOfTargetStartTime >= 0)
        {
            return TargetPosition;
        }
        // 追跡対象のターゲットの位置を追いかけに行く
        else if (isGoToTargetBasedOnFriendsPosition(targetPlayer, nearestFriendEntryNumber))
        {
            return targetPlayer.Rigidbody.position;
        }
        else　// キーパワの場所まで追いかける
        {
            return GetTargetKeyPowerPosition(targetPlayer);
        }

    }
    /// <summary> 自分とプレイヤーの距離と、その味方と自分との距離を比較し、追い詰める（追いかける）かどうか返す </summary>
    /// <param name="targetPlayer"> ターゲットのプレイヤー </param>
    /// <param name="nearestFriendEntryNumber"> 最も近くにいる仲間のプレイヤーエントリ番号 </param>
    private bool isGoToTargetBasedOnFriendsPosition(IBattlePlayerUnit targetPlayer, int nearestFriendEntryNumber)
    {
        // Holds the squared distance from this unit to the target, not a difference.
        float DistanceDiff
            = situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber, targetPlayer.EntryNumber);

        // 仲間との距離がターゲットとの距離より近い場合はfalse
        if (situationData.GetSqrDistanceBwCharacters(nearestFriendEntryNumber, playerUnit.EntryNumber) < DistanceDiff)
        {
            return false;
        }
        return true;
    }

    /// <summary> 敵を追い詰める位置（キーパワー）を返す </summary>
    private Vector3 GetTargetKeyPowerPosition(IBattlePlayerUnit targetPlayer)
    {
        // Fallback when no checkpoint lies in the search ring: the target's own position.
        Vector3 ret = targetPlayer.Rigidbody.position;
        ICheckPoint[] checkPoints = gameMainDataStores.SyncStageObjects.CheckPoints;

        Vector3 distVectorCharaToChara
            = situationData.GetCharaToCharaVectores(playerUnit.EntryNumber, targetPlayer.EntryNumber);

        // The cap at 15 limits the ring to at most 21 to 34.5 units from the target.
        float distanceCharaToChara = Mathf.Min(distVectorCharaToChara.magnitude, MaxMagnitude);

        // The ring scales with chase distance: 5 units apart means a checkpoint 7 to 11.5 units
        // from the target; values are squared to match the squared distances tested below.
        findKeypowerMinSqrDistance = Mathf.Pow(1.4f * distanceCharaToChara, 2);

        findKeypowerMaxSqrDistance = Mathf.Pow(2.3f * distanceCharaToChara, 2);

        float bestDistance = float.MaxValue;
        // Default used only if no unit on this team is seen in the loop.
        int friendEntryNum = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        foreach (var player in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits)
        {
            if (player.TeamMember.Team == playerUnit.TeamMember.Team)
            {
                float dist = situationData.GetSqrDistanceBwCharacters(targetPlayer.EntryNumber, player.EntryNumber);

                // Here >= lets a later unit win ties, and this unit itself is a candidate.
                if (bestDistance >= dist)
                {
                    bestDistance = dist;
                    friendEntryNum = player.EntryNumber;
                }
            }
        }

        float bestAngle = 0.0f;
        Vector3 nearestFriendPlayerVector
                    = situationData.GetCharaToCharaVectores(targetPlayer.EntryNumber, friendEntryNum);
        // Vertical parts are zeroed on both vectors, so the angle is measured in the horizontal
        // plane only.
        nearestFriendPlayerVector.y = 0f;
        foreach (var checkPoint in checkPoints)
        {
            float sqrDistanceCharaAndCheckPoint
                = situationData.GetSqrDistanceBwCharaAndCheckPoint(targetPlayer.EntryNumber, checkPoint.CheckPointID);
            if (findKeypowerMinSqrDistance <= sqrDistanceCharaAndCheckPoint && sqrDistanceCharaAndCheckPoint <= findKeypowerMaxSqrDistance)
            {
                Vector3 diffTargetPlayerToCheckpoint
                    = checkPoint.GetTransform.position - targetPlayer.Rigidbody.position;
                diffTargetPlayerToCheckpoint.y = 0f;
                float angle
                    = Vector3.Angle(nearestFriendPlayerVector, diffTargetPlayerToCheckpoint);
                // Keeps the checkpoint with the widest angle, up to 180 degrees, to the vector
                // returned for the target and nearest teammate; equal angles let the later
                // checkpoint win, and any in-ring checkpoint beats the starting 0.
                if (bestAngle <= angle)
                {
                    bestAngle = angle;
                    ret = checkPoint.GetTransform.position;
                }
            }
        }
        return ret;
    }

    /// <summary> ゴールから一定ラインのrandom位置を返す </summary>
    private Vector3 GetRandomPositionNearGoal()
    {
        Vector3 noisePosition = NOISE_DISTANCE * Vector3.forward;
        float radian = Random.Range(0.0f, 2 * Mathf.PI);
        float cos = Mathf.Cos(radian), sin = Mathf.Sin(radian);
        // ゴールの位置にノイズをかける
        Vector3 randomPosition = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
        // Rotates (0,0,12) about the vertical axis, giving x = -12·sin and z = 12·cos, so the
        // point lies on a 12-unit circle around the escape button at its height; radian π/2 gives
        // an offset of (-12, 0, 0).
        randomPosition.x += noisePosition.x * cos - noisePosition.z * sin;
        randomPosition.z += noisePosition.x * sin + noisePosition.z * cos;
        // Also sets TargetPosition here; SearchTarget assigns the same value again.
        TargetPosition = randomPosition;
        return randomPosition;
    }

    /// <summary>
    /// 「追跡対象のプレイヤー」を見つけ、結果を返す
    /// </summary>
    /// <returns>The enemy.</returns>
    private IBattlePlayerUnit RenewTargetEnemy(List<IBattlePlayerUnit> inSightEnemyList)
    {
        IBattlePlayerUnit bpu = null;
        IBattlePlayerUnit tmpBPU = SearchNearEnemyInSight(inSightEnemyList, 50f);

        // With no candidate the method falls through to the reset below and returns null, dropping
        // any current target.
        if (tmpBPU != null)
        {
            float DistanceDiff = situationData.GetSqrDistanceBwCharacters(tmpBPU.EntryNumber, playerUnit.EntryNumber);

            // 追跡対象がDOWNでない場合
            if (TargetBPU != null && !TargetBPU.TeamMember.IsDown)
            {
                // 追跡対象が見つかった
                if (isFoundEnemy(tmpBPU))
                {
                    // Switching to a found candidate records its squared distance and stops the
                    // lose-sight timer.
                    bpu = tmpBPU;
                    recognizingTargetDist = DistanceDiff;
                    loseSightOfTargetStartTime = int.MinValue;
                }
                // 追跡対象が隠れたら、そのまま追跡する
                else if (!isLoseSightOfTarget())
                {
                    // Candidate not found, but within the grace time the previous target is kept
                    // and the timer left running, so GetTargetPosition holds the last position;
                    // after that, bpu stays null.
                    bpu = TargetBPU;
                }
            }
            else // 追跡対象がいないかDOWNなら探す
            {
                // No live current target: take the candidate whether visible or not.
                bpu = tmpBPU;
                recognizingTargetDist = DistanceDiff;
                loseSightOfTargetStartTime = int.MinValue;
            }
        }
        // 追跡対象がいない (追跡対象が見つからなかったら)
        if (bpu == null)
        {
            // int.MinValue marks the timer as unset for both isLoseSightOfTarget and
            // GetTargetPosition.
            recognizingTargetDist = float.MaxValue;
            loseSightOfTargetStartTime = int.MinValue;
        }
        return bpu;
    }

    /// <summary>
    /// ターゲットを見失ったかどうかの処理、trueなら見失った
    /// </summary>
    /// <returns></returns>
    private bool isLoseSightOfTarget()
    {
        bool ret = true;
        // Any value up to 0 counts as unset, and the first miss stamps the current TimeLeft.
        if (loseSightOfTargetStartTime <= 0) // 未設定
        {
            loseSightOfTargetStartTime = gameMainDataStores.BattleTimerStore.TimeLeft;
        }
        // 見失った開始時間から指定秒数たっていなければfalseを返す
        if (loseSightOfTargetStartTime - gameMainDataStores.BattleTimerStore.TimeLeft <= LoseSightTime)
        {
            // Example: stamped at 60, TimeLeft 59 gives 1, within LoseSightTime, so not lost;
            // TimeLeft 58 gives 2 and the target counts as lost.
            ret = false;
        }
        return ret;
    }

    /// <summary>
    /// A visible name plate is enough on its own; the body-and-wall test is reached only when the
    /// plate is hidden.
    /// </summary>
    private bool isFoundEnemy(IBattlePlayerUnit bpu)
    {
        // 追跡対象の名前プレートが隠れていなければ、見つかっている
        return !situationData.IsTargetPlayerSightState(bpu.EntryNumber, ICpuSituationData.PlayerSightState.HideNamePlateEffect)
            // 追跡対象の胴体が見えていて
            || (!situationData.IsTargetPlayerSightState(bpu.EntryNumber, ICpuSituationData.PlayerSightState.HideBodyEffect)
                // 遮蔽物がなければ、見つかっている
                && !IsWallInSight(bpu, float.MaxValue, false));
    }

    /// <summary>
    /// waitTime grows by Time.deltaTime on each in-range or externally permitted call, and true
    /// needs it at 0.4 s or more, the target found in the unit list, and no wall in the way;
    /// waitTime keeps counting even when the soul rule returns false.
    /// </summary>
    public override bool IsOniAttackInput(int targetEntryNumber, float distance, bool isExternal)
    {
        float addDistance
            = situationData.IsTargetPlayerSightState(targetEntryNumber, ICpuSituationData.PlayerSightState.HideBodyEffect)
            ? TRY_ATTACK_LOW_VISIBILITY_ADDJUST_DISTANCE : 0;

        if (distance <= attackDistThr + addDistance
            || isExternal == true) // 外部からの攻撃許可を受けたら
        {
            waitTime += Time.deltaTime;
        }
        else
        {
            waitTime = 0f;
        }

        float turnErapseTime = GetTurnErapeTime();

        // A target missing from the unit list, or a null store along the chain, gives null and no
        // attack.
        IBattlePlayerUnit target = gameMainDataStores?.BattlePlayerUnitRoot?.BattlePlayerUnits?.FirstOrDefault(x => x.EntryNumber == targetEntryNumber);

        // 敵が壁に隠れている場合攻撃しない
        if (target != null && !IsWallInSight(target, float.MaxValue, true))
        {
            //ターン終盤であればかつ相手のソウル数が0や1なら攻撃を行わない
            //（終盤で負けるのは嫌すぎるのでソウルが２以上あれば攻撃するようにしています）
            if (turnErapseTime < ENABLE_ATTACK_TURN_ERAPSE_TIME
                && situationData.GetSoulCount() <= 1
                && target.IsCpu)
            { return false; }

            return waitTime >= attackWaitTimeThr;
        }
        return false;
    }

    /// <summary>
    /// Never dashes.
    /// </summary>
    public override bool IsOniDashInput(float distance, bool dashableInAction) => false;  // 走るかどうか

    /// <summary> CPUでない最初のプレイヤーを返す </summary>
    public IBattlePlayerUnit GetReceptionPlayer()
    {
        // First non-null human unit in list order, or null when every unit is CPU.
        return gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.FirstOrDefault(x => x != null && !x.IsCpu);
    }

    /// <summary> 判断対象の味方の中で、判断対象に最も近いのが自分かどうか返す </summary>
    /// <param name="target"> 判断対象のプレイヤー </param>
    public bool IsReceptionFriendPlayer(IBattlePlayerUnit target) => IsReceptionPlayer(target, true);

    /// <summary> 判断対象の敵の中で、判断対象に最も近いのが自分かどうか返す </summary>
    /// <param name="target"> 判断対象のプレイヤー </param>
    public bool IsReceptionEnemyPlayer(IBattlePlayerUnit target) => IsReceptionPlayer(target, false);
    /// <summary>
    /// Candidates are units on the target's team when isFriend is true, otherwise on other teams,
    /// excluding the target and downed units; the one nearest the target by squared distance is
    /// compared with this unit, and with no candidate the default tuple's EntryNumber of 0 is
    /// compared.
    /// </summary>
    public bool IsReceptionPlayer(IBattlePlayerUnit target, bool isFriend)
    {
        // A null target is never a reception player.
        if (target == null) return false;

        return gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits
            .Where(x => isFriend
                ? target.TeamMember.Team == x.TeamMember.Team
                : target.TeamMember.Team != x.TeamMember.Team)
            .Where(x => target.EntryNumber != x.EntryNumber && x.TeamMember.IsDown == false)
            .Select(x => (Distance: situationData.GetSqrDistanceBwCharacters(target.EntryNumber, x.EntryNumber), x.EntryNumber))
            .OrderBy(x => x.Distance)
            .FirstOrDefault().EntryNumber == playerUnit.EntryNumber;
    }
}
