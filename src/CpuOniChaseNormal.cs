/*
 * Chaser AI for normal play. Each RenewTarget call picks an enemy to pursue and a point to run to,
 * while IsOniAttackInput and IsOniDashInput turn per-frame distance and gauge readings into button
 * decisions. Target choice runs through renewTargetEnemy, which keeps a chosen enemy for a short
 * grace period after losing sight of it. searchTarget then picks the destination: a slightly
 * leading point when this unit is the teammate nearest the target, a direct chase or a flanking
 * checkpoint otherwise, or a random point around the escape button when there is no target.
 * OnChangeLevel rewrites the thresholds the input methods read.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using ChaseGame;

public class CpuOniChaseNormal : ACpuOniChase {
    /// <summary>
    /// Squared radius bounds of the checkpoint ring searched around the target;
    /// GetTargetKeyPowerPosition recomputes both from the current chase distance on every call.
    /// </summary>
    float findKeypowerMinSqrDistance = Mathf.Pow(7f, 2);
    float findKeypowerMaxSqrDistance = Mathf.Pow(11.5f, 2);
    /// <summary>
    /// int.MinValue means no lose-sight timer is running; otherwise holds the
    /// BattleTimerStore.TimeLeft value at which the held target was first treated as unseen.
    /// </summary>
    int loseSightOfTargetStartTime = int.MinValue;
    /// <summary>
    /// Squared distance to the held target when it was last confirmed; above level 3 a different
    /// sighted enemy must be closer than this to replace it. Reset to float.MaxValue whenever no
    /// target is kept.
    /// </summary>
    float recognizingTargetDist    = float.MaxValue;

    const float TRY_ATTACK_LOW_VISIBILITY_ADDJUST_DISTANCE = 0.3f; // 視界不良でアタック開始距離を引き上げる値
    const int SHORT_THINK_THRESHOLDLEVEL = 3; // 短考動が許容できるレベル
    const float NOISE_DISTANCE = 12f;  // 鬼のノイズを判定する距離
    const float RecognizeHeightDiffMax = 1f; // 1mの高低差で修正適応最大値
    const float RecognizeHeightDiffMin = 0.5f; // 最低高低差（未満は修正は適応しない）
    const float AdjustDistLengthMax = 1f; // 修正する最大距離量
    /// <summary>
    /// Caps the chaser-to-target distance used to size the checkpoint ring, so the ring never
    /// reaches past 2.3 times 15 units.
    /// </summary>
    const float MaxMagnitude = 15.0f;
    const int LoseSightTime = 1; // 見失ってから継続できる時間

    /// <summary>
    /// Starting values only; OnChangeLevel overwrites every attack and dash threshold for the
    /// chosen level.
    /// </summary>
    float attackDistThr       = 2.5f;
    float attackWaitTimeThr    = 1;
    int dashStartGaugeVal     = 101;
    int dashStartGaugeValNearEnemy   = 101;
    int dashEndGaugeVal       = 0;
    int dashEndGaugeValNearEnemy     = 0;
    float dashCancelDistance = 50f;
    float dashDistanceThr     = 20f;
    /// <summary>
    /// Seconds the attack conditions have held in a row; set back to 0 on any frame the target is
    /// out of range and the call is not external.
    /// </summary>
    float waitTime            = 0;

    const float NEXT_DASH_INTERVAL_TIME = 0.3f;

    /// <summary>
    /// doDash persists between frames, so IsOniDashInput acts as a two-state latch with separate
    /// start and continue rules; dashIntervalTime counts down the gap before another dash may
    /// start.
    /// </summary>
    bool doDash               = false;
    bool isNearEnemy          = false;
    float dashIntervalTime     = 0f;

    /// <summary>
    /// TO_SEARCH_ENEMY is returned when no enemy is kept, in which case searchTarget has already
    /// aimed TargetPosition at a random point around the escape button.
    /// </summary>
    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList) {
        TargetBPU = searchTarget(inSightEnemyList);

        CpuTargetAction cta = TargetBPU == null ? CpuTargetAction.TO_SEARCH_ENEMY : CpuTargetAction.TO_ENEMY;

        return cta;
    }

    /// <summary>検索した対象を取得する</summary>
    IBattlePlayerUnit searchTarget(List<IBattlePlayerUnit> inSightEnemyList) {
        // The destination depends on who is closest to the target: if the nearest teammate is this
        // unit itself, it heads just ahead of the target; otherwise GetTargetPosition decides
        // using that teammate.
        var searchTargetBpu = renewTargetEnemy(inSightEnemyList);
        if (searchTargetBpu != null) {
            var entryNumber = GetNearestFriendPlayerEntryNumberToTarget(searchTargetBpu);
            if (entryNumber == playerUnit.EntryNumber)
                TargetPosition = AdjustTargetBPUPosition(searchTargetBpu);
            else
                TargetPosition = GetTargetPosition(searchTargetBpu, entryNumber);
        }
        else
            TargetPosition = GetRandomPositionNearGoal();

        return searchTargetBpu;
    }

    /// <summary>対象に一番近い相手の味方プレイヤーの番号を取得する</summary>
    int GetNearestFriendPlayerEntryNumberToTarget(IBattlePlayerUnit targetPlayer) {
        var battlePlayerUnitArr = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        float minDistance = float.MaxValue;
        // Starts from this unit's own number, so if no teammate beats float.MaxValue the result is
        // this unit.
        int entryNumber = playerUnit.EntryNumber;
        // プレイヤー間のみ距離比較処理なので、２乗距離のまま処理実行
        foreach (var bpu in battlePlayerUnitArr) {
            if (playerUnit.TeamMember.Team != bpu.TeamMember.Team)
                continue;
            float distance = situationData.GetSqrDistanceBwCharacters(bpu.EntryNumber, targetPlayer.EntryNumber);
            // Strict less-than keeps the earlier unit when two teammates are equally close.
            if (distance < minDistance) {
                entryNumber = bpu.EntryNumber;
                minDistance = distance;
            }
        }
        return entryNumber;
    }

    /// <summary>対象から一番近い相手プレイヤーの近くへ行く</summary>
    bool isGoToTargetBasedOnFriendsPosition(IBattlePlayerUnit targetPlayer, int nearestFriendEntryNumber) {
        // Both sides are squared distances from this unit. The result is false when the nearest
        // teammate is closer to this unit than the target is, and the caller then flanks through a
        // checkpoint instead of chasing directly.
        var targetPlayerDistance = situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber, targetPlayer.EntryNumber);
        var nearestFriendDistance = situationData.GetSqrDistanceBwCharacters(nearestFriendEntryNumber, playerUnit.EntryNumber);
        if (nearestFriendDistance < targetPlayerDistance)
            return false;
        return true;
    }

    /// <summary>高低差の修正位置を含めて高低差を修正したターゲット位置を取得する</summary>
    Vector3 AdjustTargetBPUPosition(IBattlePlayerUnit targetPlayer) {
        // Height gaps under 0.5 are zeroed and the rest scale linearly up to 1. A 0.75 gap gives a
        // rate of 0.75, putting the point 0.75 units ahead along the target's facing; 1 or more
        // gives the full 1 unit; 0.4 gives no offset.
        float diffHeight = Mathf.Abs(targetPlayer.Rigidbody.position.y - playerUnit.Rigidbody.position.y);
        diffHeight = diffHeight < RecognizeHeightDiffMin ? 0 : diffHeight;
        float RecgnizeRare = Mathf.Clamp01(diffHeight / RecognizeHeightDiffMax);
        var targetPosition = targetPlayer.Rigidbody.position + targetPlayer.Rigidbody.transform.forward * AdjustDistLengthMax * RecgnizeRare;
        return targetPosition;
    }

    /// <summary>向かう位置を取得する</summary>
    Vector3 GetTargetPosition(IBattlePlayerUnit targetPlayer, int nearestFriendEntryNumber) {
        Vector3 pos;
        // Once a lose-sight timer is running (any value of 0 or more), the previous TargetPosition
        // is kept, so the chaser keeps heading where it last aimed rather than to the live
        // position.
        if (loseSightOfTargetStartTime >= 0)
            pos = TargetPosition;
        else if (isGoToTargetBasedOnFriendsPosition(targetPlayer, nearestFriendEntryNumber))
            pos = targetPlayer.Rigidbody.position;
        else
            pos = GetTargetKeyPowerPosition(targetPlayer);
        return pos;
    }

    /// <summary>ターゲットの行動から鍵探し位置を取得</summary>
    Vector3 GetTargetKeyPowerPosition(IBattlePlayerUnit targetPlayer) {
        var res = targetPlayer.Rigidbody.position;
        var checkPointArr = gameMainDataStores.SyncStageObjects.CheckPoints;
        var charaDirectionVec = situationData.GetCharaToCharaVectores(playerUnit.EntryNumber, targetPlayer.EntryNumber); // 2点の距離から、求める鍵までの位置調整距離を算出
        float minMagnitude = Mathf.Min(charaDirectionVec.magnitude, MaxMagnitude); // 距離制限
        // The ring spans 1.4 to 2.3 times the chaser-to-target distance, capped at 15. At 10
        // units, checkpoints 14 to 23 units from the target qualify (196 to 529 squared); at 20
        // units the cap gives 21 to 34.5.
        this.findKeypowerMinSqrDistance = Mathf.Pow(1.4f * minMagnitude, 2);
        this.findKeypowerMaxSqrDistance = Mathf.Pow(2.3f * minMagnitude, 2); // 距離が離れすぎると鍵力が大きくなりすぎる調整
        float minDistance = float.MaxValue;
        // Fallback if no teammate is found; otherwise replaced by the teammate nearest the target,
        // possibly this unit. The >= lets a later unit win ties.
        int nearstEntryNumber = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        foreach(var bpu in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits) {
            if (bpu.TeamMember.Team != playerUnit.TeamMember.Team)
                continue;
            var distance = situationData.GetSqrDistanceBwCharacters(targetPlayer.EntryNumber, bpu.EntryNumber);
            if (minDistance >= distance) {
                minDistance = distance;
                nearstEntryNumber = bpu.EntryNumber;
            }
        }
        float maxRate = 0;
        // Reference direction from the target toward that teammate. The chosen checkpoint is the
        // ring member whose horizontal direction from the target makes the widest angle with it,
        // which puts it on the side away from the teammate.
        var baseDir = situationData.GetCharaToCharaVectores(targetPlayer.EntryNumber, nearstEntryNumber);
        baseDir.y = 0; // y軸は、角度を取らないので、考慮しない。
        foreach(var checkPoint in checkPointArr) {
            var sqrDistance = situationData.GetSqrDistanceBwCharaAndCheckPoint(targetPlayer.EntryNumber, checkPoint.CheckPointID);
            var isInDistance = findKeypowerMinSqrDistance <= sqrDistance && sqrDistance <= findKeypowerMaxSqrDistance;
            if (!isInDistance)
                continue;
            Vector3 keyPowerPos = checkPoint.GetTransform.position - targetPlayer.Rigidbody.position;
            keyPowerPos.y = 0; // y軸は、角度を取らないので、考慮しない。
            var angle = Vector3.Angle(baseDir, keyPowerPos);
            // <= lets later checkpoints win ties. If no checkpoint lies inside the ring, res stays
            // the target's own position.
            if (maxRate <= angle) {
                maxRate = angle;
                res = checkPoint.GetTransform.position;
            }
        }
        return res;
    }

    Vector3 GetRandomPositionNearGoal() {
        // Rotates (0,0,12) about the vertical by a random angle, so x gains -12 sin and z gains 12
        // cos. The result lies 12 units from the escape button in a random horizontal direction,
        // at the button's height.
        Vector3 vec = NOISE_DISTANCE * Vector3.forward;
        float fAngle = UnityEngine.Random.Range(0, Mathf.PI * 2f);
        float fCosA = Mathf.Cos(fAngle);
        float fSinA = Mathf.Sin(fAngle);
        Vector3 pos = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
        pos.x += vec.x * fCosA - vec.z * fSinA;
        pos.z += vec.x * fSinA + vec.z * fCosA;
        TargetPosition = pos;
        return pos;
    }

    IBattlePlayerUnit renewTargetEnemy(List<IBattlePlayerUnit> inSightEnemyList) {
        IBattlePlayerUnit searchedEnemy = null;
        // Candidate from SearchNearEnemyInSight; the branches below decide whether it replaces, or
        // is ignored in favour of, the enemy already in TargetBPU.
        var targetBpu = this.SearchNearEnemyInSight(inSightEnemyList, 50f);
        if (targetBpu != null) {
            var searchedRecgDist = situationData.GetSqrDistanceBwCharacters(targetBpu.EntryNumber, playerUnit.EntryNumber);
            if (this.TargetBPU != null && !this.TargetBPU.TeamMember.IsDown) {
                // A sighted enemy is taken only if isFoundEnemy confirms it and any one of these
                // holds: it is the held enemy, the level is 3 or lower, or it is nearer than the
                // remembered squared distance. Taking it refreshes that distance and stops the
                // lose-sight timer.
                if (isFoundEnemy(targetBpu) && (this.TargetBPU.EntryNumber == targetBpu.EntryNumber || ThinkLevel <= SHORT_THINK_THRESHOLDLEVEL || this.recognizingTargetDist > searchedRecgDist)) { 
                    searchedEnemy = targetBpu;
                    this.recognizingTargetDist = searchedRecgDist;
                    this.loseSightOfTargetStartTime = int.MinValue;
                } else if (!this.isLoseSightOfTarget()) {
                    searchedEnemy = this.TargetBPU; 
                }
            } else {
                searchedEnemy = targetBpu;
                this.recognizingTargetDist = searchedRecgDist;
                this.loseSightOfTargetStartTime = int.MinValue;
            }
        } else if (this.TargetBPU != null && !this.TargetBPU.TeamMember.IsDown && !this.isLoseSightOfTarget()) { 
            searchedEnemy = this.TargetBPU;
        }
        // Dropping every target resets both the remembered distance and the timer, so the next
        // enemy found is taken without comparison.
        if (searchedEnemy == null) {
            this.recognizingTargetDist = float.MaxValue;
            this.loseSightOfTargetStartTime = int.MinValue;
        }

        return searchedEnemy;
    }

    /// <summary>ターゲットの最後を見たあたりの場所に寄っても見えないかを判断する</summary>
    bool isLoseSightOfTarget() {
        bool isLost = true;
        // The first call after the sentinel stamps the current TimeLeft. The target counts as lost
        // once TimeLeft has dropped by more than LoseSightTime; stamped at 120, TimeLeft 119 still
        // returns false and 118 returns true.
        if (this.loseSightOfTargetStartTime <= 0)
            this.loseSightOfTargetStartTime = gameMainDataStores.BattleTimerStore.TimeLeft;
        if (this.loseSightOfTargetStartTime - gameMainDataStores.BattleTimerStore.TimeLeft <= LoseSightTime)
            isLost = false;
        return isLost; 
    }

    /// <summary>頭が見えている、もしくは体が見えていて壁がなければ見つけたと判断する</summary>
    bool isFoundEnemy(IBattlePlayerUnit bpu) {
        // && binds tighter than ||: an enemy counts as found when its name plate is not hidden, or
        // when its body is not hidden and IsWallInSight reports no wall.
        return !this.situationData.IsTargetPlayerSightState(bpu.EntryNumber, ICpuSituationData.PlayerSightState.HideNamePlateEffect) ||
               !this.situationData.IsTargetPlayerSightState(bpu.EntryNumber, ICpuSituationData.PlayerSightState.HideBodyEffect) &&
               !this.IsWallInSight(bpu, float.MaxValue, false);
    }

    public override bool IsOniAttackInput(int targetEntryNumber, float distance, bool isExternal) {
        // The range grows by 0.3 when the target's body is hidden, so at level 5 the 1.9 threshold
        // becomes 2.2. isExternal skips both this range test and the wall check below.
        float lowVisibilityAdjustDistance = situationData.IsTargetPlayerSightState(targetEntryNumber, ICpuSituationData.PlayerSightState.HideBodyEffect) ? TRY_ATTACK_LOW_VISIBILITY_ADDJUST_DISTANCE : 0f;// 体見えないと、少し余分に距離を詰める
        if (distance <= attackDistThr + lowVisibilityAdjustDistance || isExternal)
            waitTime += Time.deltaTime;
        else
            waitTime = 0;
        // The target must still be in the player list; if it is missing the method returns false
        // even with a full timer.
        var bpu = gameMainDataStores?.BattlePlayerUnitRoot?.BattlePlayerUnits.FirstOrDefault(x => x.EntryNumber == targetEntryNumber);;
        // waitTime is not cleared here, so once it passes attackWaitTimeThr the method returns
        // true on every call while the range and wall conditions keep holding.
        return bpu != null && (!IsWallInSight(bpu, float.MaxValue, true) || isExternal) && waitTime >= attackWaitTimeThr;
    }

    public override bool IsOniDashInput(float distance, bool dashableInAction) {
        var dashGauge = gameMainDataStores.RuleJudgements.DashGauge;
        // Levels 1 and below never dash. The animation state read before this check is used only
        // by the start rule.
        var state = playerUnit.Player.StateBehaviour.Output.animationState; if (ThinkLevel <= 1) return false; // ダッシュ禁止レベル

        // Recomputed on every call, so the start and end thresholds switch as soon as the target
        // crosses dashDistanceThr.
        this.isNearEnemy = distance <= this.dashDistanceThr;

        if (this.dashIntervalTime > 0)
            this.dashIntervalTime -= Time.deltaTime;
        if (this.doDash == false) {
            int startVal = (this.isNearEnemy) ? dashStartGaugeValNearEnemy : dashStartGaugeVal;
            // Dash only starts from idle or the listed skill-start state, and no sooner than 0.3
            // seconds after the previous dash start.
            if ((state == PlayerCharaStateKey.STATE_HASH_IDLE || state == PlayerCharaStateKey.STATE_HASH_UNIQUESKILL006START) && dashGauge.GaugeRate(playerUnit.EntryNumber) >= startVal) {
                // If the interval has not run out, the start is simply skipped and the conditions
                // are checked again on the next call.
                doDash = this.dashIntervalTime <= 0;
                if (doDash)
                    this.dashIntervalTime = NEXT_DASH_INTERVAL_TIME;
            }
        }
        else {
            // Continuing needs the gauge strictly above the end value. At level 7 (dashDistanceThr
            // 10), a target 8 units away counts as near: a dash starts at gauge 50 instead of 90
            // and continues while the gauge is above 20 (above 25 when far). Near dashes also need
            // the distance within dashCancelDistance.
            int endVal = (this.isNearEnemy) ? this.dashEndGaugeValNearEnemy : this.dashEndGaugeVal;
            // A motion reported by InDashableMotion ends the dash at once, before the gauge is
            // looked at.
            if(this.InDashableMotion(dashableInAction)) // ダッシュを邪魔するモーションに入ったので、終了
                doDash = false;
            else if (dashGauge.GaugeRate(playerUnit.EntryNumber) > endVal && (this.isNearEnemy && distance <= this.dashCancelDistance || !this.isNearEnemy))
                doDash = true;
            else 
                doDash = false;
        }

        return doDash;
    }

    protected override void OnChangeLevel(int Level) {
        // Levels outside 1 to 9 use the default branch. Higher levels attack from closer after a
        // shorter wait, from 3 units after 0.7 s at level 1 to 1.8 after 0.1 s at level 9. From
        // level 5, the start value for far targets drops from 101 to 90.
        switch(Level) {
            case 1:
                setAttackJudgeThreshold(3f, 0.7f);
                setDashJudgeThreshold(20f, 101, 1, 0, 0, 50f);
                break;
            case 2:
                setAttackJudgeThreshold(2.7f, 0.5f);
                setDashJudgeThreshold(20f, 101, 1, 0, 0, 50f);
                break;
            case 3:
                setAttackJudgeThreshold(2.2f, 0.3f);
                setDashJudgeThreshold(18f, 101, 5, 0, 0, 50f);
                break;
            case 4:
                setAttackJudgeThreshold(2.1f, 0.3f);
                setDashJudgeThreshold(16f, 101, 25, 0, 0, 50f);
                break;
            case 5:
                setAttackJudgeThreshold(1.9f, 0.23f);
                setDashJudgeThreshold(14f, 90, 40, 0, 0, 50f);
                break;
            case 6:
                setAttackJudgeThreshold(1.9f, 0.2f);
                setDashJudgeThreshold(12f, 90, 40, 10, 25, 14f);
                break;
            case 7:
                setAttackJudgeThreshold(1.8f, 0.14f);
                setDashJudgeThreshold(10f, 90, 50, 25, 20, 12f);
                break;
            case 8:
                setAttackJudgeThreshold(1.8f, 0.12f);
                setDashJudgeThreshold(10f, 90, 60, 50, 15, 12f);
                break;
            case 9:
                setAttackJudgeThreshold(1.8f, 0.1f);
                setDashJudgeThreshold(10f, 90, 60, 50, 3, 12f);
                break;
            default:
                setAttackJudgeThreshold(2.4f, 0.8f);
                setDashJudgeThreshold(20f, 101, 1, 0, 0, 50f);
                break;
        }
    }

    void setAttackJudgeThreshold(float aDist, float aWaitTime) {
        attackDistThr      = aDist;
        attackWaitTimeThr  = aWaitTime;
    }

    /// <summary>
    /// Parameter order is the near-distance threshold, the far and near start values, the far and
    /// near end values, then the distance limit for continuing a near dash.
    /// </summary>
    void setDashJudgeThreshold(float dDist, int dStartVal, int dStartValNearEnemy, int dEndVal, int dEndValNearEnemy, float dCancelDist) {
        dashDistanceThr      = dDist;
        dashStartGaugeVal    = dStartVal;
        dashStartGaugeValNearEnemy    = dStartValNearEnemy;
        dashEndGaugeVal      = dEndVal;
        dashEndGaugeValNearEnemy      = dEndValNearEnemy;
        dashCancelDistance   = dCancelDist;
    }
}
