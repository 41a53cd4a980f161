/*
 * Decides on the server whether escape is possible and mirrors that decision to clients. Phase
 * changes and master key power changes update two flags in an OpenClose table. When their combined
 * value may have changed, applyPossible notifies OnChangeEscapePossible and enables or disables
 * the escape button. ServerCollectWorldSnapshot writes the flags and the first-escape record into
 * a network object, and ClientApply reads them back. Phase changes also count escape blocks per
 * team and send battle-start or reset requests to the button whether or not this instance is the
 * server.
 */
using System;
using System.Linq;
using UnityEngine;
using static ChaseGame.GameConstants;


public class EscapeButtonStore : IEscapeButtonStore, IDisposable
{
    IGameMainDataStores gameMainDataStores;

    public IEscapeButton EscapeButton { get; private set; }

    /// <summary>
    /// Handlers attached to the master key and phase stores here are detached in Dispose.
    /// </summary>
    public EscapeButtonStore ( ISyncStageObjects stage, IGameMainDataStores iGMDS ) {
        this.EscapeButton = stage.EscapeButton;
        this.gameMainDataStores = iGMDS;

        gameMainDataStores.MasterKeyStore.OnChangePower += onMasterKeyChange;
        gameMainDataStores.PhaseStore.OnChange += onPhaseChange;
        openClose = new OpenClose();
    }

    public void Dispose() {
        if ( gameMainDataStores != null )
        {
            gameMainDataStores.MasterKeyStore.OnChangePower -= onMasterKeyChange;
            gameMainDataStores.PhaseStore.OnChange -= onPhaseChange;
            gameMainDataStores = null;
        }
        EscapeButton = null;

        openClose = null;
    }

    /// <summary>最初に脱出したエントリー番号</summary>
    int _firstEntryNumber = int.MinValue;

    /// <summary>
    /// Only the first call records an entry number; once _escaped is set, later calls return at
    /// once.
    /// </summary>
    public void ServerEnter ( int entryNumber ) {
        if ( _escaped )
        { return; }
        _escaped = true;
        _firstEntryNumber = entryNumber;
        OnServerEscapeEnter?.Invoke();
        OnEscapeEnter?.Invoke(_firstEntryNumber);
    }

    public Action<bool> OnChangeEscapePossible { get; set; }
    public Action OnServerEscapeEnter { get; set; }
    public Action<int> OnEscapeEnter { get; set; }

    /// <summary>
    /// Holds two counters, indexed by the integer value of the team enum.
    /// </summary>
    int[] escapeBlockCount = new int[2];

    #region table

    class OpenClose
    {
        public bool PhaseIsOk { get; set; }
        public bool ScoreIsOk { get; set; }

        /// <summary>
        /// Returns true if either flag changed, so the caller can skip applyPossible when a
        /// snapshot brings nothing new.
        /// </summary>
        public bool ClientApply ( bool apPhase, bool apScore ) {
            bool updated = false;
            if ( PhaseIsOk != apPhase )
            {
                PhaseIsOk = apPhase;
                updated = true;
            }
            if ( ScoreIsOk != apScore )
            {
                ScoreIsOk = apScore;
                updated = true;
            }
            return updated;
        }

        public bool IsPossible ( ) {
            return PhaseIsOk && ScoreIsOk;
        }
    }

    #region interface

    public void ServerCollectWorldSnapshot(IEscapeButtonStore.INetEscape netEscape) {
        netEscape.PhaseIsOk = openClose.PhaseIsOk;
        netEscape.ScoreIsOk = openClose.ScoreIsOk;

        netEscape.Escaped = _escaped;
        netEscape.FirstEntryNumber = _firstEntryNumber;
    }

    public void ClientApply(IEscapeButtonStore.INetEscape netEscape) {
        if ( openClose.ClientApply(netEscape.PhaseIsOk, netEscape.ScoreIsOk) )
        {
            applyPossible();
        }

        _escaped = netEscape.Escaped;
        if ( _escaped )
        {
            // A client raises OnEscapeEnter only when its stored first entry number differs from
            // the snapshot's, so repeated snapshots do not raise it again.
            if ( _firstEntryNumber != netEscape.FirstEntryNumber )
            {
                _firstEntryNumber = netEscape.FirstEntryNumber;
                OnEscapeEnter?.Invoke(_firstEntryNumber);
                Debug.Log(string.Format("FirstEscape:{0}", _firstEntryNumber));
            }
        }
    }

    public int ServerGetFirstEscapeEntryNumber() {
        return _firstEntryNumber;
    }

    public int ServerGetEscapeBlockCount(BattleTeamDefs.EntryTeam team) {
        return escapeBlockCount[(int)team];
    }

    /// <summary>
    /// Recomputes ScoreIsOk. It becomes true when some team has master key power of at least 1000
    /// and the first member listed for that team is a Getter. Example: TeamA at 1000 with a Getter
    /// listed first sets the flag true and ends the loop, while TeamA at 999 is skipped. Returns
    /// whether the flag changed.
    /// </summary>
    bool updateScorePossible ( ) {
        bool old = openClose.ScoreIsOk;
        openClose.ScoreIsOk = false;
        foreach ( BattleTeamDefs.EntryTeam team in Enum.GetValues(typeof(BattleTeamDefs.EntryTeam)) )
        {
            int mkp = gameMainDataStores.MasterKeyStore.MasterKeyPower(team);
            if ( 1000f <= mkp )
            {
                if ( gameMainDataStores.BattleTeamStore.Members.Where(mem => mem.Team == team).First().Role == Role.Getter )
                {
                    openClose.ScoreIsOk = true;
                    break;
                }
            }
        }
        return old != openClose.ScoreIsOk;
    }

    #endregion //interface

    #endregion //table


    OpenClose openClose;
    bool _escaped;


    #region event handling

    void onMasterKeyChange ( IMasterKeyStore iMKS ) {
        if ( gameMainDataStores.IsServer )
        {
            if ( updateScorePossible() )
            {
                applyPossible();
            }
        }
    }

    void onPhaseChange ( GameMainPhaseDefine.Phase befoPhase, GameMainPhaseDefine.Phase aftePhase ) {
        if ( gameMainDataStores.IsServer )
        {
            Debug.Log(string.Format("{0} {1}->{2}", this.GetType(), befoPhase, aftePhase));
            bool old = openClose.PhaseIsOk;

            // The phase permits escape only in Normal, OverTime and SuddenDeath.
            openClose.PhaseIsOk = aftePhase == GameMainPhaseDefine.Phase.Normal
                || aftePhase == GameMainPhaseDefine.Phase.OverTime
                || aftePhase == GameMainPhaseDefine.Phase.SuddenDeath;
            // updateScorePossible is the left operand, so it always runs and refreshes ScoreIsOk
            // even when the phase flag has also changed.
            if ( updateScorePossible()
                || old != openClose.PhaseIsOk )
            {
                applyPossible();
            }
        }

        // On RoleChangeExit, the team currently holding the Getter role is taken as the losing
        // side. If that team's master key is full, the other team's escape block count goes up by
        // one.
        if ( aftePhase == GameMainPhaseDefine.Phase.RoleChangeExit )
        {
            BattleTeamDefs.EntryTeam loseTeam;
            if ( gameMainDataStores.BattleTeamStore.ServerGetRole(BattleTeamDefs.EntryTeam.TeamA) == Role.Getter )
            {
                loseTeam = BattleTeamDefs.EntryTeam.TeamA;
            }
            else
            {
                loseTeam = BattleTeamDefs.EntryTeam.TeamB;
            }
            if ( gameMainDataStores.MasterKeyStore.IsFull(loseTeam) )
            {
                var winTeam = ( loseTeam == BattleTeamDefs.EntryTeam.TeamA )
                    ? BattleTeamDefs.EntryTeam.TeamB
                    : BattleTeamDefs.EntryTeam.TeamA;
                escapeBlockCount[(int)winTeam]++;
                Debug.Log(string.Format("{0} escape block {1} {2}", this.GetType(), winTeam, escapeBlockCount[(int)winTeam]));
            }
        }

        // Entering Normal, or any phase that directly follows RoleChangeExit, plays the gate's IN
        // trigger. Entering RoleChanging resets the gate to closed.
        if ( aftePhase == GameMainPhaseDefine.Phase.Normal
            || befoPhase == GameMainPhaseDefine.Phase.RoleChangeExit )
        {
            EscapeButton.OnBattleStart();
        }
        else if ( aftePhase == GameMainPhaseDefine.Phase.RoleChanging )
        {
            EscapeButton.OnReset();
        }
    }

    #endregion //event handling

    void applyPossible ( ) {
        bool possible = openClose.IsPossible();
        Debug.Log(string.Format("{0} IsPossible:{1} sc:{2} ph:{3}", this.GetType(), possible, openClose.ScoreIsOk, openClose.PhaseIsOk));
        OnChangeEscapePossible?.Invoke(possible);
        EscapeButton.SetEnable(possible);
    }
}
