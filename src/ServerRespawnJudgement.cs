/*
 * Runs a fixed respawn delay for each entry on the server and raises respawn events through the
 * respawn store. Entry first reports the killer and target through ServerEntried. Unless the
 * Sakasama BLOCK_RESPAWN rule is active, it then starts that entry's timer, whose callback raises
 * ServerOnRespawn with the entry number once the delay ends. Each EntryEntity guards its own
 * cancellation token source with a lock, so Reset can cancel a pending timer and suppress its
 * callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class ServerRespawnJudgement : IRespawnJudgement
{
    /// <summary>リスポーン時間</summary>
    private const float RespawnTime = 3f;

    /// <summary>エントリーの状態</summary>
    private EntryEntity[] entryEntities;

    /// <summary>ゲームメインデータストア</summary>
    private IGameMainDataStores iGMDS;

    private IRespawnStore respawnStore;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ServerRespawnJudgement(IGameMainDataStores iGMDS)
    {
        this.iGMDS = iGMDS;

        // Holds one timer entity per battle team member, indexed by entry number. The entryNumber
        // passed to Entry must therefore lie in 0..Members.Length-1.
        entryEntities = new EntryEntity[iGMDS.BattleTeamStore.Members.Length];
        for (int i = 0; i < entryEntities.Length; ++i)
        {
            entryEntities[i] = new EntryEntity(i);
        }
        respawnStore = iGMDS.RespawnStore;
    }

    /// <summary>
    /// Disposeパターン
    /// </summary>
    public void Dispose()
    {
        // Each pending timer is cancelled before its entity is dropped, so a timer still waiting
        // does not raise its callback.
        for (int i = 0; i < entryEntities.Length; ++i)
        {
            entryEntities[i].Reset();
            entryEntities[i] = null;
        }
        entryEntities = null;

        respawnStore = null;
    }

    /// <summary>
    /// エントリー
    /// </summary>
    /// <param name="entryNumber"></param>
    public void Entry(int killerEntryNumber, int entryNumber)
    {
        Debug.Log($"{GetType()} Entry:{killerEntryNumber}->{entryNumber}");
        var entry = entryEntities[entryNumber];

        // The entry event fires even when the Sakasama rule BLOCK_RESPAWN is active; in that case no timer starts
        // and no respawn callback is raised here.
        respawnStore.ServerEntried?.Invoke(killerEntryNumber, entryNumber);

        if (!iGMDS.SakasamaDataStore.IsCheckRuleActive((int)ChaseGame.SakasamaTowerParam.TYPE.BLOCK_RESPAWN))
        {
            // The returned Task is not awaited. The callback runs on the continuation after the
            // 3000 ms delay unless Reset cancels it first.
            entry.Enter(() =>
            {
                Debug.Log($"{GetType()} down exit en:{entryNumber}");
                respawnStore.ServerOnRespawn?.Invoke(entryNumber);
            });
        }
    }

    /// <summary>リセット</summary>
    public void Reset()
    {
        // Cancels pending timers but keeps the entities, so Entry can be used again afterwards.
        for (int i = 0; i < entryEntities.Length; ++i)
        {
            entryEntities[i].Reset();
        }
    }

    private class EntryEntity
    {
        public EntryEntity(int entryNumber)
        {
            this.entryNumber = entryNumber;
        }

        private int entryNumber;

        public async Task Enter(Action endCall)
        {
            Debug.Log($"{GetType()} entry Enter entryNumber:[{entryNumber}] cts:[{cancellationTokenSource}]");

            bool isCanceled = false;
            CancellationToken cancelToken;
            // The source is created under the lock, so Reset sees either no source or a complete
            // one.
            lock (mutex)
            {
                cancellationTokenSource = new CancellationTokenSource();
                cancelToken = cancellationTokenSource.Token;
            }
            try
            {
                // RespawnTime 3f becomes FloorToInt(3000f) = 3000 ms.
                await Task.Delay(Mathf.FloorToInt(RespawnTime * 1000), cancelToken);
            }
            catch (TaskCanceledException)
            {
                // この時点でcancelTokenがIsCancellationRequestedになる
            }

            // Cancellation is read under the lock that Reset also uses, so a Reset landing after
            // the delay ended but before this point still counts as cancelled. The source is then
            // disposed and cleared, leaving Reset nothing to cancel.
            lock (mutex)
            {
                isCanceled = cancelToken.IsCancellationRequested;
                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
            }
            Debug.Log($"{GetType()} leave Enter entryNumber:[{entryNumber}]cts:[{cancellationTokenSource}] isCanceled:{isCanceled}");

            if (!isCanceled)
            {
                endCall?.Invoke();
            }
        }

        private object mutex = new object();

        private CancellationTokenSource cancellationTokenSource = null;

        public void Reset()
        {
            lock (mutex)
            {
                // The null-conditional covers the case where no timer is running. Cancel makes the
                // pending Task.Delay throw, and Enter then skips its callback.
                cancellationTokenSource?.Cancel();
                Debug.Log($"{GetType()} reset entryNumber:[{entryNumber}]cts:[{cancellationTokenSource}]");
            }
        }
    }
}
