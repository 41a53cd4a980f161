/*
 * Read-only view of the match that CPU logic queries: distances between characters and stage
 * objects, key power, soul count, movement, abilities, obstacles and phase. Distances are squared,
 * which avoids a square root, so thresholds must be squared too: a range of 5 is compared against
 * 25.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface ICpuSituationData
{
    List<Transform> AttackPoints { get; }
    List<Transform> WaitPoints { get; }
    float GetSqrDistanceBwCharacters(int entryNum1, int entryNum2);
    Vector3 GetCharaToCharaVectores(int originEntryNum, int targetEntryNum);
    float GetSqrDistanceBwCharaAndCheckPoint(int entryNum, int checkPointId);
    float GetSqrDistanceBwCharaAndChargePoint(int entryNum, int chargePointId);
    float GetSqrDistanceBwCharaAndItemBox(int entryNum, int itemBoxId);
    float GetSqrDistanceBwPlayerAndWaitPosition(int entryNum, int pointIndex);
    float GetSqrDistanceBwPlayerAndAttackPosition(int entryNum, int pointIndex);
    float GetSqrDistanceBwPlayerAndShutter(int entryNum, int shutterIndex);
    float GetSqrDistanceBwCharaAndGate(int entryNum);
    float GetKeyPower(int entryNum);
    int GetSoulCount();
    float GetMoveVector(int entryNum);
    Vector3 GetAddPower(int entryNum);
    bool IsTargetPlayerSightState(int entryNum, PlayerSightState playerSightState);
    List<IAbilityDataSet> GetAbilityDataSets(int entryNum);
    bool GetDashableInAction(int entryNum);
    void SetDashableInAction(int entryNum, bool value);
    List<ICpuObstacle> GetObstacles();
    GameMainPhaseDefine.Phase Phase { get; }
    /// <summary>
    /// Each value is its own bit, so states combine into one field. For example, HideMapEffect |
    /// CloseSight is 1 + 8 = 9, and IsTargetPlayerSightState can test a single bit of it.
    /// </summary>
    [Flags]
    public enum PlayerSightState
    {
        HideMapEffect = 1,
        HideNamePlateEffect = 2,
        HideBodyEffect = 4,
        CloseSight = 8,
        ChargingKey = 16,
        UseSearching = 32
    };
}
