/*
 * Times how long each team member stands on each pair of warp points, turns a long enough stay
 * into a warp on the server, and replays the result on clients. The trigger callbacks
 * WarpPointEnter, WarpPointStay and WarpPointExit set per-player flags in a WarpUnit.
 * OnServerFixedUpdate then times those flags, locks the player and raises ExecWarp.
 * ServerCollectWorldSnapshot packs each unit's locks, stay flag and success count, and ClientApply
 * turns them into effects and sounds for the local player. ClientApply also counts per-player
 * state changes, which ClientWarped later reports through OnChangePlayerWarpState. A per-player
 * ability buff scales the wait, and it arrives through the battle buff store once the game main
 * stores are set up.
 */
using System;
using System.Linq;
using UnityEngine;
using ChaseGame;
using ChaseGame.BattleBuffConstants;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

public class WarpPointMlapiStore : IWarpPointMlapiStore
{
    /// <summary>
    /// Seconds a player must keep standing on a warp point before warping, multiplied by the
    /// player's WarpTimeRate; a rate of 1.5 needs 2.25 s.
    /// </summary>
    const float StayKeepTImeMax = 1.5f;
    /// <summary>
    /// Seconds a player stays locked after a warp; while locked, the enter, stay and exit callbacks
    /// for that unit are ignored and the player keeps reporting Success.
    /// </summary>
    const float LockKeepTImeMax = 10f;

    /// <summary>
    /// Per-player timer and flags for one warp unit; StateChangeTime is set on enter and on lock,
    /// and both timeouts are measured from it.
    /// </summary>
    class PlayerUnit
    {
        public float StateChangeTime { get; set; }
        /// <summary>
        /// Becomes true only on a stay callback after an enter, so the countdown only runs once the
        /// player has been seen inside in two callbacks.
        /// </summary>
        public bool IsStayKeep { get; set; }
        public bool IsLock { get; set; }
        public bool IsStay { get; set; }
        public IWarpPointMlapi Target { get; set; }
    }

    /// <summary>
    /// One entry per parent, looked up by the parent's Id in the trigger callbacks. IsLock, IsStay
    /// and SuccessCount hold the values last applied on the client, so effects fire only on change;
    /// IsHostStay and HostSuccessCount are the server values sent in snapshots.
    /// </summary>
    class WarpUnit
    {
        public bool IsLock { get; set; }
        public bool IsStay { get; set; }
        public int SuccessCount { get; set; }
        public bool IsHostStay { get; set; }
        public int HostSuccessCount { get; set; }
        public IWarpPointParent Parent { get; set; }
        public PlayerUnit[] PlayerUnits { get; set; }
    }


    IWarpPointParent[] iWarpPointParents;

    IWarpPointMlapi[] iWarpPoints;

    public IWarpPointParent[] WarpPointParents => iWarpPointParents;

    public IWarpPointMlapi[] WarpPoints => iWarpPoints;

    /// <summary>
    /// Instance id of the looping warp sound, or INSTANCE_ID_ERROR when none is playing; any loop
    /// is stopped before a new one starts, so only one is held.
    /// </summary>
    int warpSe = USnd.AudioDefine.INSTANCE_ID_ERROR;

    IBattleTeamStore battleTeamStore;

    ByPlayer[] byPlayers;
    IGameMainDataStores gameMainDataStores;

    int[] warpedCount;      // ワープ成功回数
    WarpUnit[] warpUnits;

    /// <summary>
    /// Warp state per team member, shared by every warp unit. ServerState is rebuilt each server
    /// tick; on clients, ServerChangeCount counts changes seen in snapshots and ClientChangeCount
    /// counts how many ClientWarped has already reported.
    /// </summary>
    class WarpPointPlayerStates
    {
        public IWarpPointPlayer.State ServerState { get; set; }
        public IWarpPointPlayer.State ClientState { get; set; }
        public int ServerChangeCount { get; set; }
        public int ClientChangeCount { get; set; }
    }
    WarpPointPlayerStates[] warpPointPlayerStates;

    public WarpPointMlapiStore(IWarpPointParent[] iWPPs, IBattleTeamStore iBTS, IGameMainDataStores iGMDS)
    {
        iWarpPointParents = iWPPs;
        battleTeamStore = iBTS;
        gameMainDataStores = iGMDS;

        // Space is reserved for two points per parent, and each parent's points are copied in
        // order behind the previous parent's.
        iWarpPoints = new IWarpPointMlapi[iWPPs.Length * 2];
        int j = 0;
        for (int i = 0; i < iWPPs.Length; ++i)
        {
            var iWPMs = iWPPs[i].GetWarpPointMlapis();
            for (int k = 0; k < iWPMs.Length; ++k)
            {
                iWarpPoints[j] = iWPMs[k];
                j++;
            }
        }

        // One WarpUnit per parent, each with one PlayerUnit per team member, so units are indexed
        // by parent Id and players by entry number.
        warpUnits = new WarpUnit[iWPPs.Length];
        for (int i = 0; i < warpUnits.Length; ++i)
        {
            var unit = new WarpUnit()
            {
                Parent = iWPPs[i],
                PlayerUnits = new PlayerUnit[iBTS.Members.Length]
            };
            for (int k = 0; k < unit.PlayerUnits.Length; ++k)
            {
                unit.PlayerUnits[k] = new PlayerUnit();
            }
            warpUnits[i] = unit;
        }
        warpPointPlayerStates = new WarpPointPlayerStates[iBTS.Members.Length];
        for (int i = 0; i < warpPointPlayerStates.Length; ++i)
        {
            warpPointPlayerStates[i] = new WarpPointPlayerStates();
        }

        warpedCount = new int[iBTS.Members.Length];
        byPlayers = new ByPlayer[iBTS.Members.Length];
        for (int i = 0; i < byPlayers.Length; i++)
        {
            byPlayers[i] = new ByPlayer();
        }

        // The buff and dispose hooks need the stores to be set up, so attaching them waits for
        // OnSetup.
        gameMainDataStores.OnSetup += OnSetUpGameMainDataStore;
    }

    /// <summary>
    /// Runs once: it unsubscribes itself after hooking the buff event and the dispose handler that
    /// later removes that hook again.
    /// </summary>
    void OnSetUpGameMainDataStore()
    {
        gameMainDataStores.OnDispose += OnDisposeGameMainDataStore;

        var battleBuffEffectStore = gameMainDataStores.BattleBuffEffectStore;
        battleBuffEffectStore.OnChangeGimmickBuff += OnChangeGimmickBuff;
        gameMainDataStores.OnSetup -= OnSetUpGameMainDataStore;
    }

    void OnDisposeGameMainDataStore()
    {
        var battleBuffEffectStore = gameMainDataStores.BattleBuffEffectStore;
        battleBuffEffectStore.OnChangeGimmickBuff -= OnChangeGimmickBuff;
        gameMainDataStores.OnDispose -= OnDisposeGameMainDataStore;
    }

    public void OnServerFixedUpdate()
    {
        bool trueWork = true;

        // Cleared first so a player on no warp point reports None; the units below only write Stay
        // or Success, so the value left is that of the last unit in array order where the player
        // is locked or standing.
        foreach (var playerState in warpPointPlayerStates)
        {
            playerState.ServerState = IWarpPointPlayer.State.None;
        }

        foreach (var warpUnit in warpUnits)
        {
            bool isHostStay = false;
            bool isSuccess = false;
            foreach ((PlayerUnit playerUnit, int indexPlayer) in warpUnit.PlayerUnits.Select((playerUnit,indexPlayer) => (playerUnit,indexPlayer)))
            {
                // The lock ends only after 10 s since it was set, and the player still reports
                // Success in the tick it is released.
                if (playerUnit.IsLock)
                {
                    // ロック状態の時
                    if (LockKeepTImeMax <= Time.time - playerUnit.StateChangeTime)
                    {
                        playerUnit.IsLock = false;  // ロック継続時間超過
                    }
                    warpPointPlayerStates[indexPlayer].ServerState = IWarpPointPlayer.State.Success;
                }
                else if (playerUnit.IsStay || playerUnit.IsStayKeep)
                {
                    // 取得範囲にいるかどうか
                    isHostStay |= trueWork;
                    warpPointPlayerStates[indexPlayer].ServerState = IWarpPointPlayer.State.Stay;

                    // Only IsStayKeep starts the countdown; a player with IsStay alone is shown as
                    // Stay but cannot warp yet.
                    if (playerUnit.IsStayKeep)
                    {
                        float warpTimeRate = 1f;
                        // ラウンドカウント終了後のプレイヤーナンバー外上のため
                        if (0 <= indexPlayer && indexPlayer < byPlayers.Length)
                        {
                            warpTimeRate = byPlayers[indexPlayer].WarpTimeRate;
                        }
                        // A player who entered at Time.time 10.0 with rate 1 succeeds on the first
                        // tick at or after 11.5.
                        if (StayKeepTImeMax * warpTimeRate <= Time.time - playerUnit.StateChangeTime)
                        {
                            // ねじれ持続完了
                            isSuccess |= trueWork;
                            // Both stay flags are cleared, so after the lock expires the player
                            // needs a new enter, because WarpPointStay only copies IsStay into
                            // IsStayKeep.
                            playerUnit.IsStay = false;
                            playerUnit.IsStayKeep = false;  // ワープ持続フラグ解除

                            playerUnit.IsLock = true;   // 一旦，ロック
                            playerUnit.StateChangeTime = Time.time;
                            warpPointPlayerStates[indexPlayer].ServerState = IWarpPointPlayer.State.Success;

                            // Passes the player index and the target stored by the last
                            // WarpPointEnter.
                            ExecWarp?.Invoke(indexPlayer, playerUnit.Target.WarpTransform);
                        }
                    }
                }
            }

            // IsHostStay is true when any player stands on this unit. HostSuccessCount grows by
            // one per tick with at least one success, however many players warped in that tick.
            warpUnit.IsHostStay = isHostStay;
            if (isSuccess)
            {
                warpUnit.HostSuccessCount++;
            }
        }

    }

    /// <summary>
    /// Locks come from this unit, but the warp states are the per-player states across all units;
    /// locks and outPlayerWarpCounts must hold at least one entry per team member.
    /// </summary>
    public void ServerCollectWorldSnapshot(int indexWPP, bool[] locks, IWarpPointPlayer[] outPlayerWarpCounts, out bool stay, out int successCount)
    {
        var warpUnit = warpUnits[indexWPP];
        for (int i = 0; i < warpUnit.PlayerUnits.Length; ++i)
        {
            var playerUnit = warpUnit.PlayerUnits[i];
            locks[i] = playerUnit.IsLock;
            outPlayerWarpCounts[i].WarpState = warpPointPlayerStates[i].ServerState;
        }
        stay = warpUnit.IsHostStay;
        successCount = warpUnit.HostSuccessCount;
    }
    /// <summary>
    /// The host applies its own snapshot through the client path, so host and clients show the same
    /// effects.
    /// </summary>
    public void ServerCollectedWorldSnapshot(int indexWPP, bool[] locks, IWarpPointPlayer[] applyPlayerWarpCounts, bool stay, int successCount)
    {
        ClientApply(indexWPP, locks, applyPlayerWarpCounts, stay, successCount);
    }

    public void ClientApply(int indexWPP, bool[] locks, IWarpPointPlayer[] applyPlayerWarpCounts, bool stay, int successCount)
    {
        var entryNumber = battleTeamStore.ClientPlayerEntryNumber;
        // A negative entry number means there is no local player, so nothing is shown or counted.
        if (entryNumber < 0)
        {
            return;
        }
        var warpUnit = warpUnits[indexWPP];
        // The lock shown is the local player's, so this unit's warp points are disabled only for
        // them while they are locked.
        if (warpUnit.IsLock != locks[entryNumber])
        {
            warpUnit.IsLock = locks[entryNumber];
            foreach (var warpPoint in warpUnit.Parent.GetWarpPointMlapis())
            {
                warpPoint.SetEnable(!warpUnit.IsLock);
            }
        }
        // The wait effect follows whether any player stands here, but the warp sounds start only
        // when the local player's own state is Stay; any other state stops the loop.
        if (warpUnit.IsStay != stay)
        {
            warpUnit.IsStay = stay;
            foreach (var warpPoint in warpUnit.Parent.GetWarpPointMlapis())
            {
                warpPoint.SetWaitEffect(warpUnit.IsStay);
            }

            if (applyPlayerWarpCounts[entryNumber].WarpState == IWarpPointPlayer.State.Stay)
            {
                // SE:取得状態開始
                UJKAudio.PlaySfx("SFX_BTL_WARP1");
                // SE:ループ
                if (warpSe != USnd.AudioDefine.INSTANCE_ID_ERROR)
                {
                    UJKAudio.Stop(warpSe, -1.0f);
                    warpSe = USnd.AudioDefine.INSTANCE_ID_ERROR;
                }
                warpSe = UJKAudio.PlaySfx("SFX_BTL_WARP3");
            }
            else
            {
                // SE:ループ停止
                if (warpSe != USnd.AudioDefine.INSTANCE_ID_ERROR)
                {
                    UJKAudio.Stop(warpSe, -1.0f);
                    warpSe = USnd.AudioDefine.INSTANCE_ID_ERROR;
                }
            }
        }
        // A new success count plays the success effect for everyone; the success sound and the
        // loop stop happen only when the local player is locked on this unit.
        if (warpUnit.SuccessCount != successCount)
        {
            warpUnit.SuccessCount = successCount;
            foreach (var warpPoint in warpUnit.Parent.GetWarpPointMlapis())
            {
                warpPoint.SetSuccessEffect();
            }

            // ワープ成功した場合にディスプレイ側の効果音を操作する
            if (locks[entryNumber])
            {
                // SE:成功
                UJKAudio.PlaySfx("SFX_BTL_WARP2");

                // SE:ループ停止
                if (warpSe != USnd.AudioDefine.INSTANCE_ID_ERROR)
                {
                    UJKAudio.Stop(warpSe, -1.0f);
                    warpSe = USnd.AudioDefine.INSTANCE_ID_ERROR;
                }
            }
        }

        // These states are the same in every unit's snapshot, so when several units are applied,
        // only the first one that carries a new state counts it as a change.
        for (int i = 0; i < warpPointPlayerStates.Length; ++i)
        {
            var state = warpPointPlayerStates[i];
            if (state.ClientState != applyPlayerWarpCounts[i].WarpState)
            {
                state.ClientState = applyPlayerWarpCounts[i].WarpState;
                state.ServerChangeCount++;
            }
        }
    }
    public void WarpPointEnter(int entryNumber, IWarpPointMlapi iWP)
    {
        var warpUnit = warpUnits[iWP.Parent.Id];
        var playerUnit = warpUnit.PlayerUnits[entryNumber];
        if (playerUnit.IsLock)
        {
            return;
        }

        // Entering again restarts the timer from now and clears the keep flag, so leaving and
        // coming back does not keep the earlier time.
        playerUnit.StateChangeTime = Time.time;
        playerUnit.IsStay = true;
        playerUnit.IsStayKeep = false;   // 行ったり戻ったりのキープ措置

        // The destination comes from the point entered, so the last entered point of a pair
        // decides where ExecWarp sends the player.
        playerUnit.Target = iWP.WarpTarget;

        Debug.Log($"Entry en:{entryNumber} eT:{playerUnit.StateChangeTime} Stay:{playerUnit.IsStay} Keep:{playerUnit.IsStayKeep} wp:{warpUnit.Parent.Id}");
    }

    public void WarpPointStay(int entryNumber, IWarpPointMlapi iWP)
    {
        var playerUnit = warpUnits[iWP.Parent.Id].PlayerUnits[entryNumber];
        if (playerUnit.IsLock)
        {
            return;
        }
        // The countdown starts on the first stay callback after an enter; once an exit or a warp
        // has cleared IsStay, this keeps IsStayKeep false.
        playerUnit.IsStayKeep = playerUnit.IsStay; // 行ったり戻ったりのキープ措置
    }

    public void WarpPointExit(int entryNumber, IWarpPointMlapi iWP)
    {
        var warpUnit = warpUnits[iWP.Parent.Id];
        var playerUnit = warpUnit.PlayerUnits[entryNumber];
        if (playerUnit.IsLock)
        {
            return;
        }

        playerUnit.IsStay = false;
        playerUnit.IsStayKeep = false;   // 行ったり戻ったりのキープ措置

        Debug.Log($"Exit en:{entryNumber} wp:{warpUnit.Parent.Id}");
    }
    public System.Action<int, Transform> ExecWarp { get; set; }

    /// <summary>
    /// Reports Success directly, without the change counters; warps before the phase passes
    /// BattleLoading are not counted.
    /// </summary>
    public void ServerWarped(int entryNumber)
    {
        Debug.Log($"{GetType()} ServerWarped en:{entryNumber}");
        {
            var playerState = warpPointPlayerStates[entryNumber];
            OnChangePlayerWarpState?.Invoke(entryNumber , IWarpPointPlayer.State.Success);
            if (gameMainDataStores.PhaseStore.Phase > GameMainPhaseDefine.Phase.BattleLoading)
            {
                warpedCount[entryNumber]++;
            }
        }
    }

    public System.Action<int, IWarpPointPlayer.State> OnChangePlayerWarpState { get; set; }

    /// <summary>
    /// Reports at most one event per call: if several changes arrived since the last call, only the
    /// latest ClientState is sent, and a warp is counted only when that state is Success after
    /// BattleLoading.
    /// </summary>
    public void ClientWarped(int entryNumber)
    {
        {
            var playerState = warpPointPlayerStates[entryNumber];
            if(playerState.ClientChangeCount != playerState.ServerChangeCount)
            {
                Debug.Log($"{GetType()} ClientWarped en:{entryNumber} s:{playerState.ServerState}/{playerState.ServerChangeCount} c:{playerState.ClientState}/{playerState.ClientChangeCount}");
                playerState.ClientChangeCount = playerState.ServerChangeCount;
                OnChangePlayerWarpState?.Invoke(entryNumber, playerState.ClientState);
                if (playerState.ClientState == IWarpPointPlayer.State.Success)
                {
                    if (gameMainDataStores.PhaseStore.Phase > GameMainPhaseDefine.Phase.BattleLoading)
                    {
                        warpedCount[entryNumber]++;
                    }
                }
            }
        }
    }

    public void OnChangeGimmickBuff(BattleBuffConstants.BuffSource source, EffectGimmickType type, int target, float val)
    {
        // Buffs for targets outside the team range are ignored.
        if (0 <= target && target < byPlayers.Length)
        {
            byPlayers[target].RenewEffect(source, type, val);
        }
    }

    public int WarpedCount(int entryNumber)
    {
        return warpedCount[entryNumber];
    }

    /// <summary>
    /// True when the player's keep flag is set on any unit, meaning the stay countdown is running
    /// for them.
    /// </summary>
    public bool IsPlayerKeepOnWarpPoint(int entryNumber)
    {
        foreach (var warpUnit in warpUnits)
        {
            foreach ((var playerUnit,int indexPlayer) in warpUnit.PlayerUnits.Select((playerUnit,indexPlayer) => (playerUnit,indexPlayer)))
            {
                if (entryNumber == indexPlayer && playerUnit.IsStayKeep)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private class ByPlayer
    {
        private float warpTimeRateByAbility;

        /// <summary>
        /// The ability value is added to a base of 1, so 0.5 gives 1.5 and 0 leaves the wait at
        /// StayKeepTImeMax.
        /// </summary>
        public float WarpTimeRate => 1.0f + warpTimeRateByAbility;

        public ByPlayer()
        {
            warpTimeRateByAbility = 0f;
        }

        public void RenewEffect(BattleBuffConstants.BuffSource source, BattleBuffConstants.EffectGimmickType type, float val)
        {
            switch (type)
            {
                case BattleBuffConstants.EffectGimmickType.WAIT_WARP_TIME_RATE:
                    if (source == BattleBuffConstants.BuffSource.ABILITY)
                    {
                        // A new ability value replaces the previous one rather than adding to it.
                        this.warpTimeRateByAbility = val;
                    }
                    else
                    {
                        // Only ability buffs may change the wait; other sources log an error and
                        // leave the rate unchanged.
                        Debug.LogError($"{source}では{type}効果が適用できません");
                    }
                    break;
                default:
                    // do nothing
                    break;
            }
        }
    }
}
