/*
 * Holds every jump pad of the stage and a per-player jump tally indexed by entry number. The
 * server forwards its fixed step to all pads. Through ServerCheck it consumes a pad use, raises
 * BigJump and counts the jump. Clients overwrite tallies and pad states from server data. Entering
 * the Normal phase rearms all pads through RoleChange.
 */
using System;

public class BigJumpPointStore : IBigJumpPointStore, IDisposable
{
    public IBigJumpPoint[] BigJumpPoints { get; private set; }

    private IGameMainPhaseStore gameMainPhaseStore;

    private int[] bigJumpCount;

    public BigJumpPointStore(IBigJumpPoint[] bjps, IGameMainDataStores iGMDS)
    {
        BigJumpPoints = bjps;
        this.gameMainPhaseStore = iGMDS.PhaseStore;
        this.gameMainPhaseStore.OnChange += onChangePhase;
        // There is one slot per team member, so entry numbers must lie in 0 to Members.Length - 1.
        this.bigJumpCount = new int[iGMDS.BattleTeamStore.Members.Length];
    }

    public void Dispose()
    {
        if (this.gameMainPhaseStore != null)
        {
            this.gameMainPhaseStore.OnChange -= onChangePhase;
            this.gameMainPhaseStore = null;
        }
    }

    public void OnServerFixedUpdate()
    {
        foreach (var i in this.BigJumpPoints)
        {
            i.ServerFixedUpdate();
        }
    }

    public int ServerBigJumpCount(int entryNumber)
    {
        return this.bigJumpCount[entryNumber];
    }

    public void ClientSetBigJumpCount(int entryNumber, int count)
    {
        this.bigJumpCount[entryNumber] = count;
    }

    public void ServerCheck(int entryNumber, IBigJumpPoint iBJP)
    {
        if (iBJP.MlapiCanUse())
        {
            iBJP.MlapiUse();
            this.BigJump?.Invoke(entryNumber);
            // BigJump fires in every phase, but the tally only grows from Normal onward; this
            // relies on the declared order of the phase enum.
            if(this.gameMainPhaseStore.Phase >= GameMainPhaseDefine.Phase.Normal)
            {
                this.bigJumpCount[entryNumber] += 1;
            }
        }
    }

    public void ClientApply(int index, bool canUse)
    {
        var iBJP = this.BigJumpPoints[index];
        iBJP.ClientApply(canUse);
    }

    public Action<int> BigJump { get; set; }

    private void onChangePhase(GameMainPhaseDefine.Phase befoP, GameMainPhaseDefine.Phase afteP)
    {
        if (afteP == GameMainPhaseDefine.Phase.Normal)
        {
            foreach (var c in this.BigJumpPoints)
            {
                c.RoleChange();
            }
        }
    }
}
