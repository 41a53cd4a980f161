/*
 * Defending chaser AI that guards the escape button and switches to pursuit when an enemy comes
 * close or time runs short. RenewTarget first picks an enemy through RenewTargetEnemy, which hands
 * off targets a teammate is better placed to cover and keeps a lost target for a short grace
 * period. IsAttack then chooses between chasing, where GetChaseDestination cuts in between the
 * target and the button, and defending near the gate. IsDefence reports whether this mode applies,
 * and OnChangeLevel sets the angle, distance and chase-rate thresholds the helpers read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using static ChaseGame.GameConstants;

public class CpuOniDefenceNormal : ACpuOniDefence {
    float SettingTargetDistance = 10f; // 敵をターゲット地点に設定する条件距離
    /// <summary>
    /// Stored squared by SetJudgeBaseMoveDistanceThreshold; IsRelax and IsCollectTarget both
    /// compare squared distances against it.
    /// </summary>
    float UnRelaxSqrDistance = 10f;
    float AdjustChasePositionRateMax = 1f;
    /// <summary>
    /// Extra degrees of slack IsCollectTarget allows this unit when it is already within
    /// UnRelaxSqrDistance of the target.
    /// </summary>
    float TargetSameEnemyAdjustAngle = 20f;

    const float TO_LAST_BATTLE_RATE = 0.95f;
    const float NOISE_DISTANCE = 2.5f;
    const float LAST_BATTLE_RUN_DISTANCE = 8f;

    int loseSightOfTargetStartTime = int.MinValue;
    const int LoseSightTime = 1; // 見失ってから継続できる時間

    const int UNCONDITIONAL_ATTACK_TIME = 30; // 無条件に鬼がゴール基準で追跡を開始するまでの時間
    const float START_ATTACK_SQR_DISTANCE = 36f; // 距離がこの距離より近づいた時、守り側のゴールを基準にするのではなく、敵基準で追跡開始 
    const int DoNotDefenceLevelThreshold = 2; // 守りを行わないレベルの閾値
    const float DONT_RELAX_LEVEL_THRSHOLD = 3;

    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList) {
        // Default destination is the current position; at levels above 9 the defence branch below
        // leaves it unchanged.
        TargetPosition = playerUnit.Rigidbody.position;

        TargetBPU      = RenewTargetEnemy(inSightEnemyList);

        CpuTargetAction cta;
        if (IsAttack(TargetBPU)) {
            TargetPosition = GetChaseDestination(TargetBPU);
            cta = CpuTargetAction.TO_ENEMY_AFTER_OPEN_GATE;
        } else { 
            // Levels 4 and below wander to a random point; levels 5 to 9 stand between the gate
            // and the known target.
            if (ThinkLevel <= 4) {
                TargetPosition = GetRandomNearGatePosition();
            } else if (ThinkLevel <= 9) {
                // 簡単な守りの場合はMapで敵を見失っていなかったら近づいて守る
                if (TargetBPU != null)
                    TargetPosition = GetNearGatePositionEasyDefence(TargetBPU.Rigidbody.position) + PlaneNoise(NOISE_DISTANCE); // 逃げられた場合の設定、プレイヤーから遠からず近からずの場所に誘導する
                else
                    TargetPosition = GetRandomNearGatePosition();
            }
            cta = CpuTargetAction.TO_DEFENCE;
        }

        return cta;
    }

    /// <summary>敵を見失っていたら、Mapから取得。そうでもないなら、敵視点で一番中央か一番端に敵がいるのかを判断して、ターゲットに設定する。/// </summary>
    IBattlePlayerUnit RenewTargetEnemy(List<IBattlePlayerUnit> inSightEnemyList) {
        IBattlePlayerUnit searchedEnemy = null;
        // When relaxed, the candidate comes from the map through
        // SearchEnemyNearestAngleFromGateOnMap; otherwise only enemies in sight are considered.
        IBattlePlayerUnit inSightEnemy = IsRelax() ? SearchEnemyNearestAngleFromGateOnMap(-1) : SearchEnemyMostNearAngleFromGateInSight(inSightEnemyList);
        // A null candidate always passes IsCollectTarget, so EntryNumber is never read on null. A
        // candidate that another teammate covers better is swapped for the one from
        // SearchEnemyFarestAngleFromGateOnMap.
        if (!IsCollectTarget(inSightEnemy)) // 対象に向かう様にターゲットを少し調整する
            inSightEnemy = SearchEnemyFarestAngleFromGateOnMap(inSightEnemy.EntryNumber); // もっとも外側のターゲット

        if (inSightEnemy != null) {
            searchedEnemy = inSightEnemy;
            this.loseSightOfTargetStartTime = int.MinValue;
        } else if (this.TargetBPU != null && !this.TargetBPU.TeamMember.IsDown && !IsLoseSightOfTarget()) { 
            searchedEnemy = this.TargetBPU;
        }

        if (searchedEnemy == null) {
            this.loseSightOfTargetStartTime = int.MinValue;
        }

        return searchedEnemy;
    }

    /// <summary>攻撃開始と判定する</summary>
    bool IsAttack(IBattlePlayerUnit target) {
        // Pursuit starts when any rule fires, checked in order. A target 5 units away (25 squared,
        // under 36) always triggers it, whatever the positions around the gate.
        if (target == null)
            return false;
        var targetDistance = situationData.GetSqrDistanceBwCharaAndGate(target.EntryNumber);
        var myDistance     = situationData.GetSqrDistanceBwCharaAndGate(playerUnit.EntryNumber);
        var targetPlayerSqrDistance = situationData.GetSqrDistanceBwCharacters(target.EntryNumber, playerUnit.EntryNumber);
        if (targetPlayerSqrDistance <= START_ATTACK_SQR_DISTANCE)
            return true;
        if (myDistance >= targetDistance) // 敵がこちらよりゴールに近いから、守る必要がない。
            return true; 
        if (gameMainDataStores.BattleTimerStore.TimeLeft <= UNCONDITIONAL_ATTACK_TIME) // 時間に余裕がないから守る必要がない
            return true;
        return false;
    }

    /// <summary>追跡する対象を取得する</summary>
    Vector3 GetChaseDestination(IBattlePlayerUnit target) {
        // Both vectors are flattened, so the destination keeps the target's height. With this unit
        // directly behind the target as seen from the button, the angle is 0 and the rate is 1,
        // capped at AdjustChasePositionRateMax; at 0.9 it aims 90% of the way from the target to
        // the button. Standing between them gives 180 degrees and a rate of 0, a straight chase.
        var base_vec = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position - target.Rigidbody.position;
        var vec = target.Rigidbody.position - playerUnit.Rigidbody.position;
        vec.y = 0; base_vec.y = 0;
        var angle = Vector3.Angle(base_vec, vec);
        var rate = (180f - angle) / 180f;
        rate = Mathf.Min(rate, this.AdjustChasePositionRateMax);
        var adjust_dis = base_vec * rate;
        return target.Rigidbody.position + adjust_dis;
    }

    bool IsCollectTarget(IBattlePlayerUnit targetPlayer) {
        if (targetPlayer == null) 
            return true;
        var battlePlayerUnitArr = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        // Stays float.MaxValue when there is no other teammate, so this unit always qualifies.
        float compareAngle = float.MaxValue;
        Vector3 escapePos = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
        Vector3 targetVec = targetPlayer.Rigidbody.position - escapePos;
        targetVec.y = 0; // y軸は、角度を取らないので、考慮しない。
        Vector3 myVec = playerUnit.Rigidbody.position - escapePos;
        myVec.y = 0;
        foreach(var bpu in battlePlayerUnitArr) {
            if (playerUnit.TeamMember.Team != bpu.TeamMember.Team || playerUnit.EntryNumber == bpu.EntryNumber)
                continue;
            Vector3 compareVec = bpu.Rigidbody.position - escapePos;
            compareVec.y = 0; // y軸は、角度を取らないので、考慮しない。
            var angle = Vector3.Angle(targetVec, compareVec);
            if (angle < compareAngle)
                compareAngle = angle;
        }
        var myAngle = Vector3.Angle(targetVec, myVec);
        var myPlayerSqrDistance = situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber, targetPlayer.EntryNumber);
        // Angles are measured around the escape button on the ground plane. This unit qualifies if
        // its angle to the target is no wider than the smallest teammate angle, plus
        // TargetSameEnemyAdjustAngle when it is already close. At level 9 that is 5 degrees of
        // slack within 5 units (25 squared).
        return myAngle <= (myPlayerSqrDistance < UnRelaxSqrDistance ? compareAngle + TargetSameEnemyAdjustAngle : compareAngle);
    }

    Vector3 GetRandomNearGatePosition() {
        // Rotates (0,0,8) by a random yaw, giving a point 8 units from the world origin on the y =
        // 0 plane; the escape button position is not added here.
        Vector3 vec = LAST_BATTLE_RUN_DISTANCE * Vector3.forward;
        float fAngle = UnityEngine.Random.Range(0, Mathf.PI * 2f);
        float fCosA = Mathf.Cos(fAngle);
        float fSinA = Mathf.Sin(fAngle);
        Vector3 pos = Vector3.zero;
        pos.x = vec.x * fCosA - vec.z * fSinA;
        pos.z = vec.x * fSinA + vec.z * fCosA;
        pos.y = 0;
        return pos;
    }

    /// <summary>ゴールから敵の方向にある守る位置を取得する</summary>
    Vector3 GetNearGatePositionEasyDefence(Vector3 target) {
        Vector3 pos      = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
        Vector3 adjust_vec = target - pos;
        adjust_vec.y = 0;
        Vector3 rot_axs     = LAST_BATTLE_RUN_DISTANCE * Vector3.forward;
        // Vector3.Angle is unsigned, so the sign comes from the cross product, whose y equals the
        // flattened offset's x. A target due east gives +90, turning (0,0,8) into (8,0,0), so the
        // point sits 8 units from the button toward the target.
        float degree    = Vector3.Angle(Vector3.forward, adjust_vec);
        Vector3 cross   = Vector3.Cross(Vector3.forward, adjust_vec);
        degree *= (cross.y < 0) ? -1 : 1;
        rot_axs     = Quaternion.Euler(0, degree, 0) * rot_axs;
        return pos + rot_axs;
    }

    public override bool IsDefence() {
        if (ThinkLevel <= DoNotDefenceLevelThreshold)
            return false;
        // Picks the other of TeamA and TeamB, so the test below reads the opposing team's key
        // power.
        var team    = playerUnit.TeamMember.Team != BattleTeamDefs.EntryTeam.TeamA ? BattleTeamDefs.EntryTeam.TeamA : BattleTeamDefs.EntryTeam.TeamB;
        return 950f <= this.gameMainDataStores.MasterKeyStore.MasterKeyPower(team);
    }

    bool IsRelax() {
        // Levels 3 and below never relax. Otherwise the unit relaxes with no target, or while the
        // target is at least the UnRelaxSqrDistance threshold away.
        if (ThinkLevel <= DONT_RELAX_LEVEL_THRSHOLD)
            return false;
        if (this.TargetBPU == null)
            return true;
        var sqrDistance = situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber, this.TargetBPU.EntryNumber);
        if (sqrDistance >= this.UnRelaxSqrDistance)
            return true;
        return false;
    }

    bool IsLoseSightOfTarget() {
        bool isLost = true;
        // Same grace rule as the normal chaser: the first call stamps TimeLeft, and the target is
        // lost once TimeLeft has dropped by more than LoseSightTime.
        if (this.loseSightOfTargetStartTime <= 0)
            this.loseSightOfTargetStartTime = gameMainDataStores.BattleTimerStore.TimeLeft;
        if (this.loseSightOfTargetStartTime - gameMainDataStores.BattleTimerStore.TimeLeft <= LoseSightTime)
            isLost = false;
        return isLost; 
    }

    protected override void OnChangeLevel(int Level) {
        // Levels outside 1 to 9 use the default branch. At level 5 the same-target slack is 25
        // degrees, relaxing starts beyond 13 units (169 squared) and the chase point goes at most
        // 40% of the way toward the button.
        switch(Level) {
            case 1:
                SetJudgeAngleThreshold(30f);
                SetJudgeBaseMoveDistanceThreshold(10f, 100f, 0.1f);
                break;
            case 2:
                SetJudgeAngleThreshold(30f);
                SetJudgeBaseMoveDistanceThreshold(12f, 100f, 0.1f);
                break;
            case 3:
                SetJudgeAngleThreshold(30f);
                SetJudgeBaseMoveDistanceThreshold(114f, 100f, 0.1f);
                break;
            case 4:
                SetJudgeAngleThreshold(30f);
                SetJudgeBaseMoveDistanceThreshold(16f, 15f, 0.2f);
                break;
            case 5: 
                SetJudgeAngleThreshold(25f);
                SetJudgeBaseMoveDistanceThreshold(30f, 13f, 0.4f);
                break;
            case 6:
                SetJudgeAngleThreshold(20f);
                SetJudgeBaseMoveDistanceThreshold(20f, 11f, 0.7f);
                break;
            case 7:
                SetJudgeAngleThreshold(15f);
                SetJudgeBaseMoveDistanceThreshold(23f, 9f, 0.8f);
                break;
            case 8:
                SetJudgeAngleThreshold(10f);
                SetJudgeBaseMoveDistanceThreshold(25f, 7f, 0.9f);
                break;
            case 9:
                SetJudgeAngleThreshold(5f);
                SetJudgeBaseMoveDistanceThreshold(30f, 5f, 0.9f);
                break;
            default:
                SetJudgeAngleThreshold(30f);
                SetJudgeBaseMoveDistanceThreshold(10f, 100f, 0.1f);
                break;
        }
    }

    void SetJudgeAngleThreshold(float sameTargetAngle) {
        this.TargetSameEnemyAdjustAngle = sameTargetAngle;
    }

    void SetJudgeBaseMoveDistanceThreshold(float settingTargetDist, float unRelaxDist, float chaseMaxRate) {
        this.SettingTargetDistance  = settingTargetDist;
        // Squared here so IsRelax and IsCollectTarget can compare directly with squared character
        // distances.
        this.UnRelaxSqrDistance     = Mathf.Pow(unRelaxDist, 2);
        this.AdjustChasePositionRateMax = chaseMaxRate;
    }
}
