/*
 * Owns all checkpoints and tracks, per entry number, how many points each player currently holds.
 * The server checks points through ServerCheck, then ServerCollectedUpdate recounts and raises
 * OnChangeCheckPointCount for each player whose count changed. Once no unchecked point remains,
 * the whole set is either cleared or marked fully taken, depending on the phase and on the Getter
 * team's master key state. Clients apply each point with ClientApply(id, ...) and then recount
 * with ClientApply(), which never triggers that reset. Entry number 7 serves as the checker for
 * the bulk "all taken" state.
 */
using System;
using System.Linq;
using UnityEngine;
using ChaseGame;

public class CheckPointStore : ICheckPointStore, IDisposable
{
    public ICheckPoint[] CheckPoints => this.checkPoints;

    private ICheckPoint[] checkPoints;
    IGameMainDataStores gameMainDataStores { get; set; }
    IBattleTeamStore battleTeamStore { get; set; }

    // Server用 前回所持数
    int[] playerCount;
    /// <summary>
    /// Scratch array for the current recount; it is compared against playerCount so that only
    /// changed entries raise an event.
    /// </summary>
    int[] playerCountTemp;

    public CheckPointStore(ICheckPoint[] cps, IGameMainDataStores iGMDS)
    {
        this.checkPoints = cps;
        this.gameMainDataStores = iGMDS;
        this.battleTeamStore = iGMDS.BattleTeamStore;
        this.playerCount = new int[this.battleTeamStore.Members.Length];
        this.playerCountTemp = new int[this.playerCount.Length];
    }

    public void Dispose()
    {
        this.checkPoints = null;
        this.gameMainDataStores = null;
        this.battleTeamStore = null;
        this.playerCount = null;
        this.playerCountTemp = null;
    }

    // 所持チェック
    // Server Master所持(皇帝の場合)
    public void ServerCollectedUpdate()
    {
        countApply(true);
    }

    // ServerAllClear
    public void ServerAllCheckClear()
    {
        foreach (var c in this.checkPoints)
        {
            // Each point is reset with Int32.MinValue as its recorded checker; points that are
            // already unchecked stay untouched.
            c.Reset(Int32.MinValue);
        }
    }

    public void ServerAllChecked(bool reset)
    {
        // Computed once from the local player's team, so every point gets the same colour.
        var isEnemy = this.IsEnemy();
        foreach (var c in this.checkPoints)
        {
            if (reset)
            {
                c.Reset(Int32.MinValue);
            }
            // Without reset, points that are already checked keep their current checker because
            // Check ignores them; only free points take the marker 7.
            c.Check(7, isEnemy);
        }
    }

    /// <summary>
    /// マスターが入ってたらコンプリから開始、入ってなかったら全クリアにする。
    /// </summary>
    public void ServerAllClearOrChecked(bool reset)
    {
        Debug.Log(string.Format("{0} ServerAllClearOrChecked", this.GetType()));
        var gamePhase = this.gameMainDataStores.PhaseStore.Phase;
        // During the matchmaking phases the set is always cleared, whatever the master key state.
        if (gamePhase == GameMainPhaseDefine.Phase.MatchTeamMaking
            || gamePhase == GameMainPhaseDefine.Phase.MatchMaking)
        {
            this.ServerAllCheckClear();
            return;
        }

        //master[1] : 逃げるチーム
        BattleTeamDefs.EntryTeam GetterTeam;
        if (this.battleTeamStore.ServerGetRole(BattleTeamDefs.EntryTeam.TeamA) == ChaseGame.GameConstants.Role.Getter)
        {
            GetterTeam = BattleTeamDefs.EntryTeam.TeamA;
        }
        else
        {
            GetterTeam = BattleTeamDefs.EntryTeam.TeamB;
        }
        if (this.gameMainDataStores.MasterKeyStore.IsFull(GetterTeam))
        {
            // 敵が所持してたらお互いのポイントを全部取状態にする
            this.ServerAllChecked(reset);
        }
        else
        {
            // 所持してなかったら全部リセットする
            this.ServerAllCheckClear();
        }
    }

    private bool IsEnemy()
    {
        //master[1] : 逃げるチーム
        BattleTeamDefs.EntryTeam GetterTeam;
        if (this.battleTeamStore.ServerGetRole(BattleTeamDefs.EntryTeam.TeamA) == ChaseGame.GameConstants.Role.Getter)
        {
            GetterTeam = BattleTeamDefs.EntryTeam.TeamA;
        }
        else
        {
            GetterTeam = BattleTeamDefs.EntryTeam.TeamB;
        }
        // True when the locally controlled player is not on the Getter team. The Getter team is
        // TeamA if TeamA's role is Getter, otherwise TeamB.
        if (this.battleTeamStore.Member(battleTeamStore.ClientPlayerEntryNumber).Team != GetterTeam)
        {
            // 自分が敵なら敵（逃げている）
            return true;
        }

        return false;
    }

    // チェックする権限がある
    public void ServerCheck(int checkPointId, int checkerEntryNumber)
    {
        var cp = this.checkPoints[checkPointId];
        cp.Check(checkerEntryNumber, this.battleTeamStore.IsEnemy(checkerEntryNumber));
        // OnServerCheck fires even when the point was already checked and Check changed nothing.
        this.OnServerCheck?.Invoke(checkerEntryNumber, cp.Point);
    }

    public void ClientApply(int checkPointId, bool isChecked, int checkerEntryNumber)
    {
        var cp = this.checkPoints[checkPointId];

        bool isEnemy;
        // 全部リセット全部チェックは7入力
        if (checkerEntryNumber == 7)
        {
            isEnemy = this.IsEnemy();
        }
        else
        {
            isEnemy = this.battleTeamStore.IsEnemy(checkerEntryNumber);
        }
        cp.ClientApply(isChecked, checkerEntryNumber, isEnemy);
    }

    /// <summary>
    /// ClientApply()の後に呼んでください 
    /// </summary>
    public void ClientApply()
    {
        countApply(false);
    }

    void countApply(bool isServer)
    {
        int countLeft = 0;
        Array.Clear(this.playerCountTemp, 0, this.playerCountTemp.Length);
        for (var idx = 0; idx < this.checkPoints.Length; idx++)
        {
            var cp = this.checkPoints[idx];
            if (cp.Checked)
            {
                // A checked point whose checker is outside the member range counts for no player,
                // and it does not count as left either.
                if (cp.CheckerEntryNumber >= 0 && cp.CheckerEntryNumber < this.playerCountTemp.Length)
                {
                    this.playerCountTemp[cp.CheckerEntryNumber]++;
                }
            }
            else
            {
                countLeft++;
            }
        }
        var change = false;
        for (int i = 0; i < this.playerCount.Length; i++)
        {
            if (this.playerCount[i] != this.playerCountTemp[i])
            {
                change = true;
                // Example: if entry 0 held 1 point and now holds 2, the event receives (0, 2,
                // true); dropping back to 1 gives (0, 1, false).
                var increase = this.playerCount[i] < this.playerCountTemp[i];
                this.playerCount[i] = this.playerCountTemp[i];
                this.OnChangeCheckPointCount?.Invoke(i, this.playerCount[i], increase);
            }
        }

        // カウントに使っていいのはサーバーだけ
        if (isServer & change && countLeft == 0)
        {
            this.ServerAllClearOrChecked(false);
        }
    }

    public Action<int, int, bool> OnChangeCheckPointCount { get; set; }

    /// <summary>
    /// EntryNumber,Point
    /// </summary>
    public Action<int, int> OnServerCheck { get; set; }

    public void ServerDebugCheckPointOneLeft()
    {
        // CheckとOnrServerCheckをしないと増えないよ
        foreach (var eTeamP in this.battleTeamStore.Members.Select((member, entryNumber) => (member, entryNumber)))
        {
            var member = eTeamP.member;
            int entryNumber = eTeamP.entryNumber;
            if(member.Role == GameConstants.Role.Getter)
            {
                var cps = this.checkPoints.Where(cp => !cp.Checked).ToList();
                // Starting at index 1 leaves the first unchecked point free. Only the first member
                // with the Getter role is used.
                for(var i = 1; i < cps.Count; i++)
                {
                    cps[i].Check(entryNumber, battleTeamStore.IsEnemy(entryNumber));
                }
                break;
            }
        }
    }
}
