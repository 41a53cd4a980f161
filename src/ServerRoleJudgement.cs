/*
 * Tracks on the server when a role change becomes ready and announces it once through OnReady.
 * Readiness comes from a down whose remaining count is zero outside battle-over and overtime. It
 * also comes from the change timer reaching zero during sudden death before the battle is over.
 * The ready flag stays set, blocking further OnReady calls, until ChangeCompleted clears it.
 */
using System;
using UnityEngine;

/// <summary>
/// チェンジフェーズの判定
/// </summary>
public class ServerRoleJudgement : IRoleJudgement
{
    private IBattleTeamStore battleTeamStore;
    private ICheckPointStore checkPointStore;
    private IBattleTimerStore timeStore;
    private IGameMainPhaseJudge phaseJudge;

    bool isChangeReady = false;
    bool isChangeStarted = false;

    public bool IsChangeReady
    {
        get { return isChangeReady; }
    }

    /// <summary>チェンジの準備ができた</summary>
    public Action OnReady { get; set; }

    public ServerRoleJudgement(IGameMainDataStores iGMDS)
    {
        this.battleTeamStore = iGMDS.BattleTeamStore;
        this.checkPointStore = iGMDS.CheckPointStore;
        // Both subscriptions made here are removed in Dispose. Without Dispose, the stores keep
        // calling into this object.
        this.battleTeamStore.OnDown += onDown;
        this.phaseJudge = iGMDS.RuleJudgements.Phase;
        this.timeStore = iGMDS.BattleTimerStore;
        this.timeStore.OnServerChangeTimeLeft += onServerChangeTimeLeft;
    }

    public void ChangeStarted()
    {
        Debug.Log($"{GetType()} started:{isChangeStarted} ready:{isChangeReady}");
        isChangeStarted = true;
    }

    public void Dispose()
    {
        if (timeStore != null)
        {
            timeStore.OnServerChangeTimeLeft -= onServerChangeTimeLeft;
        }

        if (battleTeamStore != null)
        {
            battleTeamStore.OnDown -= onDown;
        }
    }

    public void ChangeCompleted()
    {
        isChangeReady = false;
        isChangeStarted = false;
    }

    private void onDown(int killerEntryNumber, int targetEntryNumber, int downRemain)
    {
        changeReady(downRemain == 0 &&!phaseJudge.IsOverBattle && !phaseJudge.IsOverTime);
    }

    private void onServerChangeTimeLeft(int tl)
    {
        changeReady(tl == 0 && (!phaseJudge.IsOverBattle && phaseJudge.IsSuddenDeath));
    }

    private void changeReady(bool enabled)
    {
        Debug.Log($"{GetType()} e:{enabled} r:{isChangeReady} s:{isChangeStarted}");
        // A false trigger, or one arriving while already ready, is ignored, so OnReady fires once
        // per cycle between ChangeCompleted calls.
        if (enabled && !isChangeReady)
        {
            isChangeReady = true;
            OnReady?.Invoke();
        }
    }
}
