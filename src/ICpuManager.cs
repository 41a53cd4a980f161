/*
 * Owns the CPU players. It exposes situation data and navmesh agents, and Initialize or
 * InitializeTutorial sets them up. IsFinishInitialize and OnInitializeCpuManger tell callers when
 * setup has finished, and levels can change per entry.
 */
using UnityEngine;
using System;
using ChaseGame;

public interface ICpuManager
{
    CpuSituationDataManager CpuSituation { get; }
    ICpuNavMeshAgent[] CpuAgents { get; }
    CpuSituationDataStore SituationData { get; }
    Action OnInitializeCpuManger { get; set; }
    bool IsFinishInitialize { get; }
    void Initialize(IGameMainDataStores iGMDS, IBattlePlayerUnitRoot iBPUR, bool lockChangeLevel);
    void InitializeTutorial(IGameMainDataStores iGMDS, IBattlePlayerUnitRoot iBPUR);
    void FinalizeMng();
    void DebugChangeCpuLevel(int level);
    void ChangeCpuLevel(int entryNumber, int level);
}
