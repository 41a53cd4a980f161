/*
 * CPU player agent exposing its brain, its input source, whether it is running, and effect-area
 * touch events.
 */
using UnityEngine.AI;
using UnityEngine;
using ChaseGame;
using System;

public interface ICpuNavMeshAgent
{
    CpuAgentBrain CpuAgentBrain { get; }
    IChaseBattleNetInput CpuInput { get; }
    Action<int, ICpuSituationData.PlayerSightState, bool> OnTouchEffectArea { get; set; }
    bool Running { get; }

}
