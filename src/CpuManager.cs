using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using UnityEngine;

/// <summary>
/// The stage's CPU manager: gives every unit of the battle a brain (the CPU seats' run at once and drive their units;
/// the others wait until something enables them, as the aging run does), keeps the situation tables and steps the
/// brains every frame until FinalizeMng.
/// </summary>
public class CpuManager : MonoBehaviour, ICpuManager
{
    /// <summary>The stage's points where runners go for the gate and where they wait.</summary>
    public List<Transform> attackPoints = new List<Transform>();
    public List<Transform> waitPoints = new List<Transform>();

    public CpuSituationDataManager CpuSituation { get; private set; }
    public ICpuNavMeshAgent[] CpuAgents => agents;
    public CpuSituationDataStore SituationData { get; private set; }
    public Action OnInitializeCpuManger { get; set; }
    public bool IsFinishInitialize { get; private set; }

    private CpuNavMeshAgent[] agents;
    private bool lockLevel;
    private float turnStartTime;

    public void Initialize(IGameMainDataStores iGMDS, IBattlePlayerUnitRoot iBPUR, bool lockChangeLevel)
    {
        setup(iGMDS, iBPUR, lockChangeLevel, unit => personality(iGMDS, unit));
    }

    public void InitializeTutorial(IGameMainDataStores iGMDS, IBattlePlayerUnitRoot iBPUR)
    {
        setup(iGMDS, iBPUR, true, unit => { var p = new CpuPersonalityData(); p.SetTutorialParam(); return p; });
    }

    private void setup(IGameMainDataStores iGMDS, IBattlePlayerUnitRoot iBPUR, bool lockChangeLevel, Func<IBattlePlayerUnit, CpuPersonalityData> personalityOf)
    {
        SituationData = new CpuSituationDataStore();
        CpuSituation = new CpuSituationDataManager();
        CpuSituation.Initialize(iGMDS, SituationData, attackPoints, waitPoints);
        var units = iBPUR.BattlePlayerUnits;
        agents = units.Select(u => new CpuNavMeshAgent(new CpuAgentBrain(iGMDS, u, SituationData, personalityOf(u)))).ToArray();
        lockLevel = lockChangeLevel;
        foreach (var agent in agents)
        {
            agent.OnTouchEffectArea += CpuSituation.onAgentTouchEffectArea;
            if (!agent.CpuAgentBrain.PlayerUnit.IsCpu) continue;
            // A CPU seat's unit is driven by its brain's input.
            agent.CpuAgentBrain.IsEnable = true;
            agent.CpuAgentBrain.PlayerUnit.SyncUseCase.ChaseBattleInput = agent.CpuInput;
        }
        // A turn starts when the battle goes (back) to Normal; the level drifts with its time.
        iGMDS.PhaseStore.OnChange += (from, to) => { if (to == GameMainPhaseDefine.Phase.Normal) turnStartTime = Time.time; };
        // A confusing area closes the sight of whoever stands in it.
        var areas = iGMDS.StageEffectAreaDataStore;
        areas.OnStartStageAreaEffect += (en, area) => touch(en, area.EffectType, true);
        areas.OnEndStageAreaEffect += (en, area) => touch(en, area.EffectType, false);
        areas.OnStartSkillAreaEffect += (en, area) => touch(en, area.EffectType, true);
        areas.OnEndSkillAreaEffect += (en, area) => touch(en, area.EffectType, false);
        IsFinishInitialize = true;
        OnInitializeCpuManger?.Invoke();
    }

    /// <summary>
    /// The levels of the mode for every think (practice: the selected level; the tower: its friends' or enemies'
    /// level), else a CPU seat's COM row; other seats think at the fixed level.
    /// </summary>
    private static CpuPersonalityData personality(IGameMainDataStores iGMDS, IBattlePlayerUnit unit)
    {
        var p = new CpuPersonalityData();
        var user = ChaseGame.UserData.XrpcDataManager.Instance.UserCustomize;
        var sakasama = iGMDS.SakasamaDataStore;
        var teams = iGMDS.BattleTeamStore;
        int level = user.SelectMode == GameConstants.Mode.Practice ? user.SelectPracticeModeParameter.cpuLevel
            : !sakasama.IsSakasamaMode ? -1
            : unit.TeamMember.Team == teams.Member(teams.ClientPlayerEntryNumber).Team ? sakasama.GetFriendsCpuLv() : sakasama.GetEnemyCpuLv();
        var comId = iGMDS.MatchingStore.Players[unit.EntryNumber].PlayerData.ComId;
        var com = MasterDataManager.GetInstance().ComParameter.param.FirstOrDefault(c => c.id == comId);
        if (level >= 0) p.SetParam(level, level, level, level, level, level, level);
        else if (unit.IsCpu && com != null) p.SetParam(com.thinkLevel, com.thinkHitoGotoGoalLevel, com.thinkHitoCollectKeyLevel, com.thinkUseItemTimingLevel, com.thinkOniChaseLevel, com.thinkOniDefenceLevel, com.thinkUseSkillTimingLevel);
        else p.SetRandomParam();
        return p;
    }

    private void touch(int entryNumber, GameConstants.AreaEffectType type, bool enable)
    {
        var agent = agents?.FirstOrDefault(a => a.CpuAgentBrain.PlayerUnit.EntryNumber == entryNumber);
        if (type == GameConstants.AreaEffectType.Confuse) agent?.OnTouchEffectArea?.Invoke(entryNumber, ICpuSituationData.PlayerSightState.CloseSight, enable);
    }

    private void Update()
    {
        if (agents == null) return;
        CpuSituation.UpdateSituation();
        for (int i = 0; i < agents.Length; i++) agents[i].Step(lockLevel ? -1 : (int)(Time.time - turnStartTime));
    }

    public void FinalizeMng()
    {
        if (agents == null) return;
        foreach (var agent in agents)
        {
            agent.CpuAgentBrain.IsEnable = false;
            agent.CpuAgentBrain.Dispose();
        }
        CpuSituation.OnManagerDisable();
        agents = null;
        IsFinishInitialize = false;
    }

    public void DebugChangeCpuLevel(int level)
    {
        for (int i = 0; agents != null && i < agents.Length; i++) ChangeCpuLevel(agents[i].CpuAgentBrain.PlayerUnit.EntryNumber, level);
    }

    /// <summary>
    /// The brain's level change: a level of 0-9 is set and locked (0: the beginner's thinks), any other unlocks it. The brain
    /// keeps a locked level from drifting in a debug build only; elsewhere its next think drifts it again with the turn's time.
    /// </summary>
    public void ChangeCpuLevel(int entryNumber, int level)
    {
        int i = Array.FindIndex(agents, a => a.CpuAgentBrain.PlayerUnit.EntryNumber == entryNumber);
        if (i < 0) return;
        agents[i].CpuAgentBrain.ForceChangeThinkLevel(level);
    }
}
