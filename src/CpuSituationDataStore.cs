/*
 * Holds the per-player snapshot that the manager fills: squared distances to other players and
 * stage objects, inter-player vectors, speed, applied force, key power, sight-state bit flags,
 * abilities, obstacles, soul count and phase. Init must run first; it allocates every array with
 * one row per player, sized by the counts the caller passes. Most getters and setters index those
 * arrays directly by entry number and object id, so out-of-range values throw. Player-pair
 * distances live in a dictionary keyed by an unordered pair, while inter-player vectors use a
 * directed matrix. Unset check point, charge point, item box and player-pair distances read as
 * MISSING_DISTANCE.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// No method validates its indexes, so callers must stay within the sizes given to Init.
/// </summary>
public class CpuSituationDataStore : ICpuSituationData
{
    /// <summary>距離未取得時の値</summary>
    private const float MISSING_DISTANCE = -1; 

    /// <summary>
    /// 各条件データの取得を目的とした、攻撃行動位置座標
    /// Transformを用いている理由は、Waypoint走行タイプの座標取得のため 
    /// </summary>
    private List<Transform> attackPoints;
    /// <summary>
    /// Returns the list given to Init, so the column index of each attack distance is the point's
    /// position in this list.
    /// </summary>
    public List<Transform> AttackPoints
    {
        get
        {
            return attackPoints;
        }
    }
    /// <summary>
    /// 各条件データの取得を目的とした、守備行動位置座標
    /// Transformを用いている理由は、Waypoint走行タイプの座標取得のため 
    /// </summary>
    private List<Transform> waitPoints;
    /// <summary>
    /// Wait distances are indexed by position in this list in the same way.
    /// </summary>
    public List<Transform> WaitPoints
    {
        get
        {
            return waitPoints;
        }
    }

    /// <summary>キャラクター間距離</summary>
    private Dictionary<Tuple<int, int>, float> sqrDistanceBwPlayersValues;
    /// <summary>プレイヤー・チェックポイント間の距離</summary>
    private float[,] sqrDistanceBwPlayerAndCheckPointValues;
    /// <summary>プレイヤー間ベクトル</summary>
    private Vector3[,] charaToCharaVectores;
    /// <summary>プレイヤー・チャージポイント間の距離</summary>
    private float[,] sqrDistanceBwPlayerAndChargePointValues;
    /// <summary>プレイヤー・宝箱間の距離</summary>
    private float[,] sqrDistanceBwPlayerAndItemBoxValues;
    /// <summary>プレイヤー・スイッチ開閉扉間の距離</summary>
    private float[,] sqrDistanceBwPlayerAndShutterValues;
    /// <summary>プレイヤー・待機ポイント座標の距離</summary>
    private float[,] sqrDistanceBwPlayerAndWaitPositionValues;
    /// <summary>プレイヤー・アタックポイント座標の距離</summary>
    private float[,] sqrDistanceBwPlayerAndAttackPositionValues;
    /// <summary>プレイヤー・ゲート間の距離</summary>
    private float[] sqrDistanceBwPlayerAndGate;

    /// <summary>プレイヤーの鍵の力</summary>
    private float[] playerKeyPowerValues;
    /// <summary>プレイヤーに加算される力</summary>
    private Vector3[] playerAddPower;
    /// <summary>プレイヤーの移動速度</summary>
    private float[] playerMoveSpeed;
    /// <summary>プレイヤーの視界・認識に関するステート</summary>
    private int[] playerSightStateAttributes;

    /// <summary>残りの食人鬼の数</summary>
    private int soulCount;

    /// <summary>プレイヤーのアビリティ取得状況のデータ</summary>
    private List<IAbilityDataSet>[] playerAbilityDataSets;

    /// <summary>プレイヤー以外で影響を与える障害物</summary>
    private List<ICpuObstacle> cpuObstacles;

    /// <summary>走行不可能位置から作用可能か</summary>
    private bool[] dashableInAction;
    
    /// <summary>
    /// 状況データの初期化
    /// </summary>
    /// <param name="playerCount"></param>
    public void Init(int playerCount, int checkPointCount, int chargePointCount, int itemBoxCount, int shutterCount, List<Transform> attackPointList, List<Transform> waitPointList)
    {
        // Player pairs use a dictionary filled on first write rather than a matrix, so a pair that
        // was never written reads as MISSING_DISTANCE.
        sqrDistanceBwPlayersValues          = new Dictionary<Tuple<int, int>, float>();
        sqrDistanceBwPlayerAndCheckPointValues  = new float[playerCount, checkPointCount];
        sqrDistanceBwPlayerAndChargePointValues = new float[playerCount, chargePointCount];
        sqrDistanceBwPlayerAndItemBoxValues     = new float[playerCount, itemBoxCount];
        // The shutter, wait, attack and gate arrays are not prefilled by the loop below, so their
        // entries read 0 rather than MISSING_DISTANCE until first set.
        sqrDistanceBwPlayerAndShutterValues     = new float[playerCount, shutterCount];
        sqrDistanceBwPlayerAndGate              = new float[playerCount];
        
        playerKeyPowerValues   = new float[playerCount];
        playerAddPower         = new Vector3[playerCount];
        playerMoveSpeed        = new float[playerCount];
        // Sight-state masks start at 0, meaning no flag is set; new arrays are zero-filled, so the
        // loop does not reset them.
        playerSightStateAttributes = new int[playerCount];
        dashableInAction       = new bool[playerCount];

        playerAbilityDataSets = new List<IAbilityDataSet>[playerCount];
        
        // Starts empty; the manager replaces it when the entry demo phase ends.
        cpuObstacles = new List<ICpuObstacle>();

        // Count() needs non-null lists here; an empty list gives zero columns.
        sqrDistanceBwPlayerAndWaitPositionValues = new float[playerCount, waitPointList.Count()];
        sqrDistanceBwPlayerAndAttackPositionValues = new float[playerCount, attackPointList.Count()];
        charaToCharaVectores    = new Vector3[playerCount,playerCount];

        soulCount = 0;

        // Writing -1 marks check point, charge point and item box distances as not yet measured. A
        // reader can tell this apart from a real squared distance, which is never negative.
        for (int i = 0; i < playerCount; i++)
        {
            for (int j = 0; j < checkPointCount; j++)
            {
                sqrDistanceBwPlayerAndCheckPointValues[i, j] = MISSING_DISTANCE;
            }
            for (int j = 0; j < chargePointCount; j++)
            {
                sqrDistanceBwPlayerAndChargePointValues[i, j] = MISSING_DISTANCE;
            }
            for (int j = 0; j < itemBoxCount; j++)
            {
                sqrDistanceBwPlayerAndItemBoxValues[i, j] = MISSING_DISTANCE;
            }

            playerKeyPowerValues[i] = 0;
            playerAddPower[i] = Vector3.zero;
            playerMoveSpeed[i] = 0;
            dashableInAction[i] = false;
            // Each player starts with an empty ability list rather than null.
            playerAbilityDataSets[i] = new List<IAbilityDataSet>();
        }

        // The lists themselves are kept, not copies, so later changes to them show through
        // AttackPoints and WaitPoints.
        attackPoints = attackPointList;
        waitPoints = waitPointList;
    }

    /// <summary>
    /// キャラクター間の距離を取得する
    /// </summary>
    /// <param name="entryNum1"></param>
    /// <param name="EntryNum2"></param>
    /// <returns></returns>
    public float GetSqrDistanceBwCharacters(int entryNum1, int entryNum2)
    {
        // The key order is normalized, so (2,5) and (5,2) read the same entry.
        Tuple<int,int> keyTuple = createKeyTuple(entryNum1, entryNum2);

        if (sqrDistanceBwPlayersValues.ContainsKey(keyTuple))
        {
            return sqrDistanceBwPlayersValues[keyTuple];
        }

        // A pair that was never set returns MISSING_DISTANCE instead of throwing.
        return MISSING_DISTANCE;
    }

    /// <summary>
    /// キャラクター間の距離を設定する
    /// </summary>
    /// <param name="entryNum1"></param>
    /// <param name="EntryNum2"></param>
    /// <returns></returns>
    public void SetSqrDistanceBw2Characters(int entryNum1, int entryNum2, float value)
    {
        Tuple<int, int> keyTuple = createKeyTuple(entryNum1, entryNum2);

        // Adds the entry on first write and overwrites it afterwards, so the dictionary holds at
        // most one entry per unordered pair.
        if (sqrDistanceBwPlayersValues.ContainsKey(keyTuple))
        {
            sqrDistanceBwPlayersValues[keyTuple] = value;
        }
        else
        {
            sqrDistanceBwPlayersValues.Add(keyTuple, value);
        }
    }

    /// <summary>
    /// キャラクター間のベクトルを取得
    /// </summary>
    /// <param name="originEntryNum"></param>
    /// <param name="targetEntryNum"></param>
    /// <returns></returns>
    public Vector3 GetCharaToCharaVectores(int originEntryNum, int targetEntryNum)
    {
        // The matrix is directed: [origin,target] holds target minus origin, so swapping the
        // arguments negates the result.
        return charaToCharaVectores[originEntryNum, targetEntryNum];
    }
    /// <summary>
    /// キャラクター間のベクトルを設定
    /// </summary>
    /// <param name="originEntryNum"></param>
    /// <param name="targetEntryNum"></param>
    /// <param name="value"></param>
    public void SetCharaToCharaVectores(int originEntryNum, int targetEntryNum, Vector3 value)
    {
        charaToCharaVectores[originEntryNum, targetEntryNum] = value;
    }
    
    /// <summary>
    /// 2つに一致するキーのTupleを作成
    /// </summary>
    /// <param name="entryNum1"></param>
    /// <param name="entryNum2"></param>
    /// <returns></returns>
    private Tuple<int, int> createKeyTuple(int entryNum1, int entryNum2)
    {
        int num1;
        int num2;

        // The smaller entry number goes first: (4,1) becomes (1,4), and (3,3) stays (3,3).
        // Tuple<int,int> compares by value, so separately created keys with the same numbers match
        // in the dictionary.
        if (entryNum1 <= entryNum2)
        {
            num1 = entryNum1;
            num2 = entryNum2;
        }
        else
        {
            num1 = entryNum2;
            num2 = entryNum1;
        }

        return new Tuple<int, int>(num1, num2);
    }

    /// <summary>
    /// プレイヤーとチェックポイントの距離を取得する
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="checkPointId"></param>
    /// <returns></returns>
    public float GetSqrDistanceBwCharaAndCheckPoint(int entryNum, int checkPointId)
    {
        // Returns -1 until the manager's batch that includes check points first runs.
        return sqrDistanceBwPlayerAndCheckPointValues[entryNum, checkPointId];
    }

    /// <summary>
    /// プレイヤーとチェックポイントの距離を設定する
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="checkPointId"></param>
    /// <returns></returns>
    public void SetSqrDistanceBw2CharaAndCheckPoint(int entryNum, int checkPointId, float value)
    {
        sqrDistanceBwPlayerAndCheckPointValues[entryNum, checkPointId] = value;
    }

    /// <summary>
    /// プレイヤーとチャージポイントの距離を取得する
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="checkPointId"></param>
    /// <returns></returns>
    public float GetSqrDistanceBwCharaAndChargePoint(int entryNum, int chargePointId)
    {
        return sqrDistanceBwPlayerAndChargePointValues[entryNum, chargePointId];
    }

    /// <summary>
    /// プレイヤーとチャージポイントの距離を設定する
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="checkPointId"></param>
    /// <returns></returns>
    public void SetSqrDistanceBw2CharaAndChargePoint(int entryNum, int chargePointId, float value)
    {
        sqrDistanceBwPlayerAndChargePointValues[entryNum, chargePointId] = value;
    }

    /// <summary>
    /// プレイヤーと宝箱の距離を取得
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="itemBoxId"></param>
    /// <returns></returns>
    public float GetSqrDistanceBwCharaAndItemBox(int entryNum,  int itemBoxId)
    {
        return sqrDistanceBwPlayerAndItemBoxValues[entryNum, itemBoxId];
    }

    /// <summary>
    /// プレイヤーと宝箱の距離を設定
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="itemBoxId"></param>
    /// <param name="value"></param>
    public void SetSqrDistanceBwCharaAndItemBox(int entryNum, int itemBoxId, float value)
    {
        sqrDistanceBwPlayerAndItemBoxValues[entryNum, itemBoxId] = value;
    }

    /// <summary>
    /// プレイヤーと設定された待機位置の距離を取得
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="itemBoxId"></param>
    /// <returns></returns>
    public float GetSqrDistanceBwPlayerAndWaitPosition(int entryNum, int pointIndex)
    {
        return sqrDistanceBwPlayerAndWaitPositionValues[entryNum, pointIndex];
    }

    /// <summary>
    /// プレイヤーと設定された待機位置の距離を設定
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="pointIndex"></param>
    /// <param name="value"></param>
    public void SetSqrDistanceBwPlayerAndWaitPosition(int entryNum, int pointIndex, float value)
    {
        sqrDistanceBwPlayerAndWaitPositionValues[entryNum, pointIndex] = value;
    }

    /// <summary>
    /// プレイヤーと設定された攻撃位置の距離を取得
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="itemBoxId"></param>
    /// <returns></returns>
    public float GetSqrDistanceBwPlayerAndAttackPosition(int entryNum, int pointIndex)
    {
        return sqrDistanceBwPlayerAndAttackPositionValues[entryNum, pointIndex];
    }

    /// <summary>
    /// プレイヤーと設定された攻撃位置の距離を設定
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="pointIndex"></param>
    /// <param name="value"></param>
    public void SetSqrDistanceBwPlayerAndAttackPosition(int entryNum, int pointIndex, float value)
    {
        sqrDistanceBwPlayerAndAttackPositionValues[entryNum, pointIndex] = value;
    }

    /// <summary>
    /// キャラとスイッチ間の距離を取得
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="shutterIndex"></param>
    /// <returns></returns>
    public float GetSqrDistanceBwPlayerAndShutter(int entryNum, int shutterIndex)
    {
        return sqrDistanceBwPlayerAndShutterValues[entryNum, shutterIndex];
    }

    /// <summary>
    /// キャラとスイッチ間の距離を設定
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="shutterIndex"></param>
    /// <param name="value"></param>
    public void SetSqrDistanceBwPlayerAndShutter(int entryNum, int shutterIndex, float value)
    {
        sqrDistanceBwPlayerAndShutterValues[entryNum, shutterIndex] = value;
    }

    /// <summary>
    /// キャラとゲート間の距離を取得
    /// </summary>
    /// <param name="entryNum"></param>
    /// <returns></returns>
    public float GetSqrDistanceBwCharaAndGate(int entryNum)
    {
        return sqrDistanceBwPlayerAndGate[entryNum];
    }
    /// <summary>
    /// キャラとゲート間の距離を設定
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="value"></param>
    public void SetSqrDistanceBw2CharaAndGate(int entryNum, float value)
    {
        sqrDistanceBwPlayerAndGate[entryNum] = value;
    }

    /// <summary>
    /// プレイヤーの鍵の力割合を取得する
    /// </summary>
    /// <param name="entryNum"></param>
    /// <returns></returns>
    public float GetKeyPower(int entryNum)
    {
        // Returns the value already divided by 10 in SetKeyPower.
        return playerKeyPowerValues[entryNum];
    }

    /// <summary>
    /// プレイヤーの鍵の力を設定する
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="power"></param>
    public void SetKeyPower(int entryNum, int value)
    {
        // Stores a tenth of the raw int as a float: 35 becomes 3.5, and 7 becomes 0.7.
        playerKeyPowerValues[entryNum] = value / 10f;
    }

    /// <summary>
    /// 残りの魂の数を設定する
    /// </summary>
    /// <param name="count"></param>
    public void SetSoulCount(int count)
    {
        soulCount = count;
    }

    /// <summary>
    /// 残りの魂の数を取得する
    /// </summary>
    /// <param name="count"></param>
    public int GetSoulCount()
    {
        return soulCount;
    }

    /// <summary>
    /// プレイヤーに付加される力を取得
    /// </summary>
    /// <param name="entryNum"></param>
    /// <returns></returns>
    public Vector3 GetAddPower(int entryNum)
    {
        return playerAddPower[entryNum];
    }

    /// <summary>
    /// プレイヤーに付加される力を設定
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="value"></param>
    public void SetAddPower(int entryNum, Vector3 value)
    {
        playerAddPower[entryNum] = value;
    }

    /// <summary>
    /// プレイヤーの移動速度を取得
    /// </summary>
    /// <param name="entryNum"></param>
    /// <returns></returns>
    public float GetMoveVector(int entryNum)
    {
        return playerMoveSpeed[entryNum];
    }

    /// <summary>
    /// プレイヤーの移動速度を設定
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="value"></param>
    public void SetMoveVector(int entryNum, float value)
    {
        playerMoveSpeed[entryNum] = value;
    }

    /// <summary>
    /// 行動不能区域から行動不能の区域外に出られるか
    /// </summary>
    /// <param name="entryNum"></param>
    /// <returns></returns>
    public bool GetDashableInAction(int entryNum)
    {
        return dashableInAction[entryNum];
    }
    /// <summary>
    /// 行動不能区域から行動不能の区域外に出られるか
    /// </summary>
    /// <param name="entryNum"></param>
    /// <returns></returns>
    public void SetDashableInAction(int entryNum, bool value)
    {
        dashableInAction[entryNum] = value;
    }

    /// <summary>
    /// 対象プレイヤーのSituationStateを取得する
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="situationState"></param>
    /// <returns></returns>
    public bool IsTargetPlayerSightState(int entryNum, ICpuSituationData.PlayerSightState playerSightState)
    {
        // True when any bit of the requested flag is set in the player's mask.
        return (playerSightStateAttributes[entryNum] & (int)playerSightState) > 0;
    }

    /// <summary>
    /// 対象プレイヤーのSituationStateを設定する
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="situationState"></param>
    /// <returns></returns>
    public void SetPlayerSightState(int entryNum, ICpuSituationData.PlayerSightState playerSightState, bool value)
    {
        // The mask changes only when the flag's state actually flips, so setting it true twice
        // adds it once. Example: mask 0b0101 with flag 0b0100 set false gives 0b0001, and setting
        // it true again gives 0b0101. For a single-bit flag, this add and subtract acts like
        // setting or clearing that bit and leaves other flags untouched.
        bool refValue = (playerSightStateAttributes[entryNum] & (int)playerSightState) > 0;

        if (refValue && !value)
        {
            playerSightStateAttributes[entryNum] -= (int)playerSightState;
            return;
        }

        if (!refValue && value)
        {
            playerSightStateAttributes[entryNum] += (int)playerSightState;
        }
    }

    /// <summary>
    /// プレイヤーのアビリティ取得状況を取得する
    /// </summary>
    /// <param name="entryNum"></param>
    /// <returns></returns>
    public List<IAbilityDataSet> GetAbilityDataSets(int entryNum)
    {
        return playerAbilityDataSets[entryNum];
    }

    /// <summary>
    /// プレイヤーのアビリティ取得状況を入れ替え
    /// </summary>
    /// <param name="entryNum"></param>
    /// <param name="datasets"></param>
    public void ReplaceAbilityDataSets(int entryNum, List<IAbilityDataSet> datasets)
    {
        // The list passed in is stored as it is and returned by GetAbilityDataSets.
        playerAbilityDataSets[entryNum] = datasets;
    }

    /// <summary>
    /// プレイヤー以外で影響を受ける障害物を取得する
    /// </summary>
    /// <returns></returns>
    public List<ICpuObstacle> GetObstacles() 
    {
        // Returns the live list, which the manager iterates on every update.
        return cpuObstacles;
    }

    /// <summary>
    /// プレイヤー以外で影響を受ける障害物を設定する
    /// </summary>
    /// <returns></returns>
    public void SetObstacles(List<ICpuObstacle> obstacles)
    {
        cpuObstacles = obstacles;
    }

    /// <summary>現在のフェイズ</summary>
    private GameMainPhaseDefine.Phase phase;

    /// <summary>
    /// 現在ゲームメインフェイズ
    /// </summary>
    public GameMainPhaseDefine.Phase Phase
    {
        get
        {
            return phase;
        }
        set
        {
            phase = value;
        }
    }
}
