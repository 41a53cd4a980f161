/*
 * Assigns respawn points to battle members and pairs each member with an opposite-role member in
 * the same slot. The server picks a pattern row and a rotation offset, and clients receive them
 * through the world snapshot methods. Each member's rank is added to the offset modulo 3 to choose
 * a slot. Ranks are set first by SetupTeamRanking and later by RenewPlayRank, so respawn and
 * target lookups need both ranking dictionaries filled for every member index.
 */
using ChaseGame;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RespawnPositionStore : IRespawnPositionStore
{
    public List<Transform> ChaserRespawnTransformList { get; private set; }
    public List<Transform> GetterRespawnTransformList { get; private set; }

    public RespawnPointList GetterRespawnList { get; private set; }

    public RespawnPointList ChaserRespawnList { get; private set; }

    /// <summary>
    /// Row of the respawn point lists shared by all members, from 0 to the list length minus one.
    /// </summary>
    private int PatternIndex;
    /// <summary>
    /// Offset added to each rank before taking modulo 3; Random.Range with integer bounds gives 0,
    /// 1 or 2.
    /// </summary>
    private int RandomIndex;

    /// <summary>
    /// Keyed by member index; values are positions counted separately for each side, so two members
    /// of different sides can share a rank.
    /// </summary>
    private Dictionary<int, int> teamKillRanking = new Dictionary<int, int>();
    private Dictionary<int, int> teamEscapeRanking = new Dictionary<int, int>();
    /// <summary>
    /// Maps a slot index (0 to 2) to a member index, rebuilt on every GetTargetEntryNumber call.
    /// </summary>
    private Dictionary<int, int> IndexChaserEntryNumber = new Dictionary<int, int>();
    private Dictionary<int, int> IndexGetterEntryNumber = new Dictionary<int, int>();

    /// <summary>
    /// リスポーン地点情報を取得して状態をセットアップ
    /// </summary>
    /// <param name="iGMDS"></param>
    /// <param name="stage"></param>
    public RespawnPositionStore(IGameMainDataStores iGMDS,ISyncStageObjects stage)
    {
        this.iGMDS = iGMDS;
        ChaserRespawnTransformList = stage.ChaserRespawnTransformList;
        GetterRespawnTransformList = stage.GetterRespawnTransformList;
        GetterRespawnList = stage.GetterRespawnList;
        ChaserRespawnList = stage.ChaserRespawnList;
        ServerRespawnPositionInit();
    }

    IGameMainDataStores iGMDS;

    public void Dispose()
    {
        IndexChaserEntryNumber = null;
        IndexGetterEntryNumber = null;
        iGMDS = null;
    }

    private void ServerRespawnPositionInit()
    {
        // Only the server rolls the values; clients keep whatever ClientApplyWorldSnapShot writes.
        if (iGMDS.IsServer == false) { return; }
       PatternIndex = UnityEngine.Random.Range(0, GetterRespawnList.List.Length);
       RandomIndex = UnityEngine.Random.Range(0, 3);
    }

    public void ServerCollectWorldSnapshot(out int patternIndex, out int chaserIndex, out int getterIndex)
    {
        patternIndex = PatternIndex;
        // Both roles carry the same offset, so chaserIndex and getterIndex are always equal here.
        chaserIndex = RandomIndex;
        getterIndex = RandomIndex;
    }

    // クライアントに受け取った情報をセットする
    public void ClientApplyWorldSnapShot(int patternIndex, int chaserIndex, int getterIndex)
    {
        // getterIndex is not stored, since one offset serves both roles.
        PatternIndex = patternIndex;
        RandomIndex = chaserIndex;
    }

    /// <summary>
    /// リスポーン地点を更新
    /// </summary>
    private void ServerRespawnPositionUpdate()
    {
        if (iGMDS.IsServer == false) { return; }
       PatternIndex = UnityEngine.Random.Range(0, GetterRespawnList.List.Length);
       RandomIndex = UnityEngine.Random.Range(0, 3);
    }

    public RespawnPoint GetRespawnPoint(int entryNumber)
    {
        var role = iGMDS.BattleTeamStore.Members[entryNumber].Role;
        var isChaser = role == GameConstants.Role.Chaser;
        // Example: RandomIndex 2 and rank 1 give (2+1)%3 = 0, the first point of the pattern row.
        var index = (RandomIndex + (isChaser ? teamKillRanking[entryNumber] : teamEscapeRanking[entryNumber])) % 3;
        var plList = isChaser ? ChaserRespawnList : GetterRespawnList;
        return plList.List[PatternIndex][index];
    }

    public int GetTargetEntryNumber(int entryNumber)
    {
        UpdateEntryNumber();
        var role = iGMDS.BattleTeamStore.Members[entryNumber].Role;
        var isChaser = role == GameConstants.Role.Chaser;
        var index = (RandomIndex + (isChaser ? teamKillRanking[entryNumber] : teamEscapeRanking[entryNumber])) % 3;
        // Any role other than Chaser or Getter looks up the getter map.
        var refRole = role switch
        {
            GameConstants.Role.Chaser => GameConstants.Role.Getter,
            GameConstants.Role.Getter => GameConstants.Role.Chaser,
            _ => GameConstants.Role.Getter
        };
        // Returns the opposite-role member in the same slot; the indexer throws if no such member
        // holds that slot.
        return refRole == GameConstants.Role.Chaser ? IndexChaserEntryNumber[index] : IndexGetterEntryNumber[index];
    }

    /// <summary>
    /// リスポーン地点のインデックスとエントリー番号の対応をChaser,Getter別に更新する
    /// </summary>
    private void UpdateEntryNumber()
    {
        // Clearing first lets the maps be rebuilt from the current roles, ranks and offset.
        IndexChaserEntryNumber.Clear();
        IndexGetterEntryNumber.Clear();

        for (var i = 0; i < iGMDS.BattleTeamStore.Members.Length; i++)
        {
            var member = iGMDS.BattleTeamStore.Members[i];
            var isChaser = member.Role == GameConstants.Role.Chaser;
            var teamRanking = isChaser ? teamKillRanking[i] : teamEscapeRanking[i];
            var respawnIndex = (RandomIndex + teamRanking) % 3;
            if (isChaser)
            {
                // Add throws if two members of the same role land on the same slot, so their ranks
                // must differ modulo 3.
                IndexChaserEntryNumber.Add(respawnIndex, i);
            }
            else
            {
                IndexGetterEntryNumber.Add(respawnIndex, i);
            }
        }
    }

    /// <summary>
    /// Seeds both dictionaries with each member's order within its side, so the first friend and
    /// the first opponent both get rank 0; Add throws on an existing key, so this runs once before
    /// RenewPlayRank clears and refills them.
    /// </summary>
    public void SetupTeamRanking()
    {
        var escapeCount = 0;
        var killCount = 0;
        for (var i = 0; i < iGMDS.BattleTeamStore.Members.Length; i++)
        {
            var member = iGMDS.BattleTeamStore.Members[i];
            if (member.IsClientFriend)
            {
                teamEscapeRanking.Add(i, escapeCount);
                teamKillRanking.Add(i, escapeCount);
                escapeCount++;
                continue;
            }
            //相手チーム
            teamEscapeRanking.Add(i, killCount);
            teamKillRanking.Add(i, killCount);
            killCount++;
        }
    }

    public void RenewRespawnPos()
    {
        ServerRespawnPositionUpdate();
    }

    public void RenewPlayRank(List<(int entryNumber, int rank, float dist, int findCount)> result, int turnChangeCount)
    {
        // Reversal is on for turnChangeCount 0, 1, 4, 5 and so on, switching every two turns.
        var isReverse = ((turnChangeCount / 2) % 2 == 0) ? true : false;
        // Tie-break key: with 6 results and turnChangeCount 1, entry 2 maps to (6-2+1)%6 = 5; with
        // turnChangeCount 2 it maps to (2+2)%6 = 4.
        int ReverseCount(int x) => ((isReverse ? result.Count - x : x) + turnChangeCount) % result.Count;

        //逃げ順位
        List<int> escapeRankingsInGame = result.OrderBy(x => x.findCount).ThenBy(x => ReverseCount(x.entryNumber)).Select(x => x.entryNumber).ToList();
        SetRanking(teamEscapeRanking, escapeRankingsInGame);
        //キル順位
        List<int> killRankingsInGame = result.OrderByDescending(x => x.rank).ThenBy(x => ReverseCount(x.entryNumber)).Select(x => x.entryNumber).ToList();
        SetRanking(teamKillRanking, killRankingsInGame);
    }

    private void SetRanking(Dictionary<int, int> targetDict, List<int> rankingsInGame)
    {
        // Ranks restart at 0 for each side: TeamA members use one counter and all other members
        // share the second.
        targetDict.Clear();
        var escapeCountForGetter = 0;
        var escapeCountForChaser = 0;
        foreach (var entryNumber in rankingsInGame)
        {
            var member = iGMDS.BattleTeamStore.Members[entryNumber];
            var role = member.Role;
            if (member.Team == BattleTeamDefs.EntryTeam.TeamA)
            {
                targetDict.Add(entryNumber, escapeCountForGetter++);
                continue;
            }
            targetDict.Add(entryNumber, escapeCountForChaser++);
        }
    }

    public void SetRank()
    {
    }

}
