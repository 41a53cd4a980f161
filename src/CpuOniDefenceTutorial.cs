/*
 * Scripted defending chaser for the tutorial, run as a small state machine on the incoming action.
 * While defending, it watches for a Getter within 5 units and starts a fight only when that Getter
 * is within 8 units of the escape button; otherwise it waits 8 units from the button. While
 * fighting, it chases until the Getter is 10 units or more from the button, then falls back to
 * defence. IsDefence uses the same MasterKeyPower test as the normal defence, with no level gate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static ChaseGame.GameConstants;

public class CpuOniDefenceTutorial : ACpuOniDefence {
    const float TO_LAST_BATTLE_RATE = 0.95f;
    const float LAST_BATTLE_RUN_DISTANCE = 8f;
    const float LAST_BATTLE_ONI_SIGTE_DISTANCE = 5f;
    const float LAST_BATTLE_ONI_SIGTE_SQR_DISTANCE = 25f;
    const float LAST_BATTLE_WAIT_DISTANCE = 8f;
    const float LAST_BATTLE_WAIT_SQR_DISTANCE = 64f;
    const float LAST_BATTLE_CHASE_DISTANCE = 10f;
    const float LAST_BATTLE_CHASE_SQR_DISTANCE = 100f;

    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList) {
        // Default destination. It stays the unit's own position when the chased Getter is down, so
        // the unit holds where it is.
        TargetPosition = playerUnit.Rigidbody.position;

        CpuTargetAction cta = cpuTargetAction; // 最終決戦の開始を決定

        Vector3 escapePos = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
        float sqrDis      = float.MaxValue;

        // 守り行動中なら、戦いが始まるのかを決定
        if (cpuTargetAction == CpuTargetAction.TO_DEFENCE) {
            // 攻撃開始をチェック (#LAST_BATTLE_ONI_SIGTE_SQR_DISTANCE# の距離より内側に相手プレイヤーがいないかを調べる)
            TargetBPU     = null;
            // The search starts at the 25 squared-distance cap, so only Getters strictly closer
            // than 5 units can become TargetBPU.
            sqrDis         = LAST_BATTLE_ONI_SIGTE_SQR_DISTANCE;
            foreach(var bpu in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits) {
                if (bpu.TeamMember.Role == Role.Getter && !bpu.TeamMember.IsDown) {
                    var tmpSqrDis = situationData.GetSqrDistanceBwCharacters(playerUnit.EntryNumber, bpu.EntryNumber);
                    if (sqrDis > tmpSqrDis) {
                        sqrDis = tmpSqrDis;
                        this.TargetBPU = bpu;
                    }
                }
            }

            if (TargetBPU == null) {
                // 相手プレイヤーを検知できなかったので攻撃開始しない。開始位置近くで適当にうろうろして様子をみる。
                Vector3 vec  = LAST_BATTLE_RUN_DISTANCE * Vector3.forward;
                // Rotates (0,0,8) by a random yaw, giving a point 8 units from the world origin on
                // the y = 0 plane.
                float  fAngle = UnityEngine.Random.Range(0, Mathf.PI * 2f);
                float  fCosA  = Mathf.Cos(fAngle);
                float  fSinA  = Mathf.Sin(fAngle);
                Vector3 pos   = Vector3.zero;
                pos.x = vec.x * fCosA - vec.z * fSinA;
                pos.z = vec.x * fSinA + vec.z * fCosA;
                pos.y = 0;
                TargetPosition = pos;
            } else if (Vector3.SqrMagnitude(TargetBPU.Rigidbody.position - escapePos) < LAST_BATTLE_WAIT_SQR_DISTANCE) {
                // 相手プレイヤーがゴールに近づいていたので、戦いを開始する。
                TargetPosition = TargetBPU.Rigidbody.position;
                // Fighting starts only when a Getter is inside 5 units of this unit and inside 8
                // units (64 squared) of the button.
                cta = CpuTargetAction.TO_ENEMY_AFTER_OPEN_GATE;
            } else {
                // 相手プレイヤーが見つかったが、まだゴールから離れているのでゴール近くで待機
                Vector3 vec = LAST_BATTLE_RUN_DISTANCE * Vector3.forward;
                // The yaw uses the target's position as a vector from the world origin, not from
                // the button, and is converted to radians for the rotation below.
                float angle = Vector3.SignedAngle(TargetBPU.Rigidbody.position, Vector3.forward, Vector3.up) * Mathf.Deg2Rad;
                float cArc  = Mathf.Cos(angle);
                float sArc  = Mathf.Sin(angle);
                var escapePosition = gameMainDataStores.SyncStageObjects.EscapeButton.Transform.position;
                // Rotating (0,0,8) gives x = -8 sin(angle) and z = 8 cos(angle), added to the
                // button position. A target straight along +z from the origin gives angle 0 and a
                // point 8 units along +z from the button.
                escapePosition.x += vec.x * cArc - vec.z * sArc;
                escapePosition.z += vec.x * sArc + vec.z * cArc;
                TargetPosition = escapePosition;
            }
        } else if (cpuTargetAction == CpuTargetAction.TO_ENEMY_AFTER_OPEN_GATE) {
            // 攻撃中
            if (TargetBPU == null) {
                // 相手プレイヤーを見失ったので、ゴールを守る
                cta            = CpuTargetAction.TO_DEFENCE;
                // TargetBPU is only null here if it arrived null, since the defending branch
                // clears it before each rescan.
                TargetPosition = escapePos;
            } else if (!TargetBPU.TeamMember.IsDown) {
                // 相手プレイヤーがゴールに近い場合は、そのまま追いかける。
                if (Vector3.SqrMagnitude(TargetBPU.Rigidbody.position - escapePos) < LAST_BATTLE_CHASE_SQR_DISTANCE)
                    TargetPosition = TargetBPU.Rigidbody.position;
                else { 
                    // 相手プレイヤーがゴールから離れたので、ゴールを守る。
                    cta = CpuTargetAction.TO_DEFENCE;
                    // Leaving the 10-unit radius (100 squared) ends the fight; TargetBPU is
                    // cleared along with the switch back to defending.
                    TargetPosition = escapePos;
                    TargetBPU      = null;
                }
            } // 相手プレイヤーが倒れた場合は、そのままその位置で待機する。
        } else {
            // それ以外の場合は、ゴールを守る。
            cta            = CpuTargetAction.TO_DEFENCE;
            // Any other incoming action is turned into defending the button, with the target
            // cleared.
            TargetPosition = escapePos;
            TargetBPU      = null;
        }

        return cta;
    }

    public override bool IsDefence() {
        // Picks the other of TeamA and TeamB, so defence turns on when the opposing team's key
        // power reaches 950.
        var team    = playerUnit.TeamMember.Team != BattleTeamDefs.EntryTeam.TeamA ? BattleTeamDefs.EntryTeam.TeamA : BattleTeamDefs.EntryTeam.TeamB;
        return 950f <= this.gameMainDataStores.MasterKeyStore.MasterKeyPower(team);
    }
}
