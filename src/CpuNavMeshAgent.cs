using System;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// One unit's CPU: each step, while its brain is enabled, a new target and path when the last one is reached or the
/// think time is up, then the brain's input for the unit.
/// </summary>
public class CpuNavMeshAgent : ICpuNavMeshAgent
{
    public CpuAgentBrain CpuAgentBrain { get; }
    public IChaseBattleNetInput CpuInput => CpuAgentBrain.CpuInput;
    public Action<int, ICpuSituationData.PlayerSightState, bool> OnTouchEffectArea { get; set; }
    public bool Running => CpuAgentBrain.IsEnable && CpuAgentBrain.IsPathCalcEnable();

    private readonly NavMeshPath path = new NavMeshPath();
    private float thinkWait;
    private bool moveFinish = true;

    public CpuNavMeshAgent(CpuAgentBrain brain)
    {
        CpuAgentBrain = brain;
        brain.OnMoveFinish += () => moveFinish = true;
    }

    /// <summary>One step; a turn time below 0 keeps the think level.</summary>
    public void Step(int turnTime)
    {
        var brain = CpuAgentBrain;
        if (!brain.IsEnable) return;
        var body = brain.PlayerUnit.Rigidbody;
        thinkWait -= Time.deltaTime;
        if (brain.IsPathCalcEnable() && (moveFinish || thinkWait <= 0f))
        {
            moveFinish = false;
            thinkWait = brain.GetRefreashThinkTime();
            if (turnTime >= 0) brain.RenewThinkLevel(turnTime);
            var target = brain.DecideTargetAction();
            if (NavMesh.CalculatePath(body.position, target, NavMesh.AllAreas, path)) brain.SetCorners(body.position, path.corners, default);
        }
        brain.UpdateInput(body.position, body.rotation);
    }
}
