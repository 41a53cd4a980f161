/*
 * Beginner CPU defence: IsDefence turns it on once the team's master key power reaches 900, and
 * each target renewal returns TO_DEFENCE and sends the unit to a random point on an 8-unit circle
 * around the world origin.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeginnerCpuOniDefence : ACpuOniDefence
{
    /// <summary> 逃げ切りとみなす最大距離 </summary>
    private const float LAST_BATTLE_RUN_DISTANCE = 8f;
    /// <summary> この時間までにゴールに着いていたら逃げ切り態勢・・・とみなす比率（残り1割） </summary>
    private const float TO_LAST_BATTLE_RATE = 0.9f;

    public override bool IsDefence()
    {
        // Any team other than TeamA is mapped to TeamB.
        BattleTeamDefs.EntryTeam team = (playerUnit.TeamMember.Team == BattleTeamDefs.EntryTeam.TeamA)
                ? BattleTeamDefs.EntryTeam.TeamA
                : BattleTeamDefs.EntryTeam.TeamB;
        float nowTeamKeyPowerSum = gameMainDataStores.MasterKeyStore.MasterKeyPower(team);
        return nowTeamKeyPowerSum >= 900f;
    }

    public override CpuTargetAction RenewTarget(CpuTargetAction cpuTargetAction, List<IBattlePlayerUnit> inSightEnemyList)
    {
        TargetPosition = playerUnit.Rigidbody.position;

        TargetPosition = GetRandomNearGatePosition();

        return CpuTargetAction.TO_DEFENCE;
    }
    /// <summary> 原点から一定距離のrandom位置を返す </summary>
    private Vector3 GetRandomNearGatePosition()
    {
        // Rotating (0,0,8) by the random angle gives x = -8·sin and z = 8·cos with height forced
        // to 0; radian 0 gives (0, 0, 8).
        Vector3 defencePositionVertor = LAST_BATTLE_RUN_DISTANCE * Vector3.forward;
        float radian = Random.Range(0.0f, 2 * Mathf.PI);
        float cos = Mathf.Cos(radian), sin = Mathf.Sin(radian);
        var randomPosition = Vector3.zero;
        randomPosition.x = defencePositionVertor.x * cos - defencePositionVertor.z * sin;
        randomPosition.z = defencePositionVertor.x * sin + defencePositionVertor.z * cos;
        randomPosition.y = 0.0f;
        return randomPosition;
    }
}
