using System.Collections;
using System.Linq;
using ChaseGame;
using UnityEngine;

/// <summary>
/// Owner of one battle (the "GameMainManeger" that holds the stores): creates the stores on the server, loads the stage,
/// sets up the player units and moves the phases from MatchMaking to the result, then disposes the stores.
/// </summary>
public class GameMainManager : MonoBehaviour
{
    /// <summary>Stage of the match, as the master data's stage id (the scene is "GameStage" + id).</summary>
    public string StageId = "Shibuya01";
    /// <summary>Entry number of the cabinet's player; the other seats are CPU seats.</summary>
    public int ClientEntryNumber = 0;
    /// <summary>Length of each of the entry demo's three phases and of the role change's (the ready voice ends within its last), and of the battle-is-over display.</summary>
    public float DemoSeconds = 1f;

    public GameMainDataStores Stores { get; private set; }
    public BattlePlayerUnitRoot Root { get; private set; }
    public bool IsFinished { get; private set; }

    GameMainPhaseStore phase;
    bool roleChangeRequested;

    IEnumerator Start()
    {
        MasterDataManager.LoadMasterData();
        Stores = new GameMainDataStores();
        Stores.ChangeServerMode();

        bool loaded = false;
        StageLoader.CreateInstance().Load("GameStage" + StageId, () => loaded = true);
        while (!loaded) yield return null;
        var stage = FindObjectsOfType<MonoBehaviour>().OfType<ISyncStageObjects>().First();
        while (!stage.IsLoaded) yield return null;
        // The server's judgements are in place when the stores set up, as the stores that subscribe to them then (abilities) need.
        Stores.OnSetup += SetServerJudgements;
        Stores.SetStage(stage, BattleItems());

        phase = (GameMainPhaseStore)Stores.PhaseStore;
        phase.ServerSetup();
        phase.OnReadyOverTime += () => StartCoroutine(CoOverTime());
        phase.OnReadySuddenDeath += () => StartCoroutine(CoSuddenDeath());
        // With a pre-fix handler the result store leaves FixResult to the owner, after the battle-is-over phase.
        Stores.ResultInfoStore.OnPreFixResultInfo = () => StartCoroutine(CoBattleIsOver());
        // The fixed result goes into the play log and the cabinet player's data before the result views, added later, show it.
        Stores.ResultInfoStore.OnFixResultInfo += RecordPlay;
        Stores.RuleJudgements.Role.OnReady += () => roleChangeRequested = true;

        Enter(GameMainPhaseDefine.Phase.MatchMaking);
        var teams = (BattleTeamStore)Stores.BattleTeamStore;
        var coms = MasterDataManager.GetInstance().ComParameter.param;
        for (int en = 0; en < teams.Members.Length; en++)
        {
            var pd = en == ClientEntryNumber ? new MatchingPlayerData(ChaseGame.UserData.XrpcDataManager.Instance) : new MatchingPlayerData(coms[en % coms.Count]);
            Stores.MatchingStore.Players[en].SetPlayerData(pd);
            Stores.SkillDataStore.SetSkill(en, pd.USkillId, pd.USkillLevel, pd.CSkillId, pd.CSkillLevel);
            Stores.AbilityDataStore.SetAbility(en, pd.UAbilityId, pd.CAbility1Id, pd.CAbility2Id, pd.UAbilityLevel, pd.CAbility1Level, pd.CAbility2Level);
            for (int i = 0; i < pd.ChaserChatIds.Length && i < pd.GetterChatIds.Length; i++) Stores.ChatStore.SetChatId(en, i, pd.ChaserChatIds[i], pd.GetterChatIds[i]);
        }
        Stores.MatchingStore.MatchMakeFix(0, StageId, Stores.MatchingStore.Players.Count(p => p.PlayerData.IsHuman), GameConstants.Role.Getter, GameConstants.Role.Chaser);

        // The first half of the seats is team A, the rest team B; the roles are given once the units exist (a role change reaches them).
        Enter(GameMainPhaseDefine.Phase.MatchTeamMaking);
        for (int en = 0; en < teams.Members.Length; en++) teams.SetTeam(en, en < teams.Members.Length / 2 ? BattleTeamDefs.EntryTeam.TeamA : BattleTeamDefs.EntryTeam.TeamB);
        teams.ClientPlayerEntryNumber = ClientEntryNumber;
        teams.RenewTeamFriends();
        Stores.RespawnPositionStore.SetupTeamRanking();

        Enter(GameMainPhaseDefine.Phase.BattleLoading);
        var root = GetComponentInChildren<BattlePlayerUnitRoot>();
        var forUI = new BattlePlayerForUIDataStore(Stores.MatchingStore);
        Stores.BattlePlayerUnitRoot = root;
        Stores.BattlePlayerForUIDataStore = forUI;
        yield return root.CoGameMainDataStoreSetup(Stores);
        root.CreateName(forUI);
        forUI.SetUiId(root);
        foreach (var unit in root.BattlePlayerUnits)
        {
            var pd = Stores.MatchingStore.Players[unit.EntryNumber].PlayerData;
            CharacterModels models = null;
            CharacterLoader.CreateInstance().LoadAsync((CharacterSlot)unit.EntryNumber, pd.CharaId, pd.Customize, m => models = m);
            while (models == null) yield return null;
            unit.CharaId = pd.CharaId;
            unit.IsCpu = !pd.IsHuman;
            var useCase = new BattlePlayerUnitUseCase(unit, Stores, unit.EntryNumber == ClientEntryNumber ? new LocalPlayerInput() : new NopPlayerInput());
            var player = new ChasePlayer(unit);
            player.Setup(unit.CharaId, useCase, unit.Effect, models, unit.Item);
            unit.Player = player;
        }
        Root = root;
        // The server's respawn (after the respawn judgement's time) puts the runner back; a down plays the downed state.
        Stores.RespawnStore.ServerOnRespawn += root.OnRespawn;
        teams.OnDown += (killer, en, remain) => root.BattlePlayerUnit(en).Player?.RequestDown();
        // The stage shows the turned objects of the cabinet player's role, from the start and after each role change.
        teams.OnServerChangeTeamRole += t => stage.Change(t.Member(ClientEntryNumber).Role);
        teams.ServerChangeRole(GameConstants.Role.Getter, GameConstants.Role.Chaser);
        Root.ServerChangeTeamRole(teams);
        Root.WarpToStartPoint();
        Stores.ItemDataStore.SetGameStartItemList();
        Stores.ItemDataStore.ResetItem();
        // The stage's CPU manager gives the CPU seats their brains, before the entry demo whose end they watch.
        stage.CpuManager?.Initialize(Stores, root, false);
        yield return CoGameUI();

        foreach (var p in new[] { GameMainPhaseDefine.Phase.EntryDemoEnter, GameMainPhaseDefine.Phase.EntryDemoKeep, GameMainPhaseDefine.Phase.EntryDemoExit })
        {
            Enter(p);
            yield return new WaitForSeconds(DemoSeconds);
        }
        Stores.BattleTimerStore.BattleStart();
        Enter(GameMainPhaseDefine.Phase.Normal);
    }

    /// <summary>The HUD: scene "GameUI" loaded beside the battle; GameUIMain hands its receivers the UI events that it raises from the stores.</summary>
    IEnumerator CoGameUI()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene("GameUI", UnityEngine.SceneManagement.LoadSceneMode.Additive);
        yield return null;
        gameObject.AddComponent<GameUIMain>().Setup(Stores, StageId);
    }

    /// <summary>The battle items of the stage's list in the system game config; null (the store's defaults) when none.</summary>
    System.Collections.Generic.List<JALTEDOR.OblazaXrpcModuleTypes.SystemGameConfigBattleItemData.Data> BattleItems()
    {
        var sys = SystemDataManager.Instance;
        var listId = sys.PlayStage?.stage_data?.FirstOrDefault(s => s.stage_id == StageId)?.stage_battleitem_list_id?.FirstOrDefault() ?? -1;
        var lists = sys.GameConfigBattle?.datas;
        return lists != null && 0 <= listId && listId < lists.Count ? lists[listId].datas : null;
    }

    /// <summary>The server's rule judgements replace the stores' default (client) ones; the phase judgement first, as the role judgement reads it.</summary>
    void SetServerJudgements()
    {
        var j = Stores.RuleJudgements;
        j.ChangedToServer?.Invoke();
        j.Phase = new ServerPhaseJudgement(Stores);
        j.Attack = new ServerAttackJudgement(Stores);
        j.Stun = new ServerStunJudgement(Stores);
        j.Respawn = new ServerRespawnJudgement(Stores);
        j.Role = new ServerRoleJudgement(Stores);
        j.ChargePoint = new ServerChargePointJudgement(Stores);
        j.CheckPoint = new ServerCheckPointJudgement(Stores);
        j.Shutter = new ServerShutterJudgement(Stores);
        j.SkillJudgement = new ServerSkillJudgement(Stores);
        j.AbilityJudgement = new ServerAbilityJudgement(Stores);
        j.PlayerKeyPowerRuleJudgement = new ServerPlayerKeyPowerRuleJudgement(Stores);
        j.SakasamaJudgement = new ServerSakasamaJudgement(Stores);
        j.EscapeJudgement = new ServerEscapeJudgement(Stores);
        j.ItemJudgement = new ServerItemJudgement(Stores);
        j.BreakableObject = new ServerBreakableObjectJudgement(Stores);
        j.AssistKillJudgement = new ServerAssistKillJudgement(Stores);
    }

    /// <summary>The abilities' part of the world snapshot that the server collects each step (empty: no client reads it); the collection ends the span of the abilities' staging effects, so an ability whose effect ended turns its staging off.</summary>
    static readonly System.Collections.Generic.Dictionary<(int, int), bool[]> abilitySnapshotTargets = new System.Collections.Generic.Dictionary<(int, int), bool[]>();
    static readonly float[] abilitySnapshotPoints = new float[0];
    static readonly bool[][] abilitySnapshotRows = Enumerable.Repeat(new bool[0], 6).ToArray();

    void Enter(GameMainPhaseDefine.Phase p) => phase.OnStateEnter(p, Animator.StringToHash(p.ToString()));

    void FixedUpdate()
    {
        if (phase == null || Stores.PhaseStore == null || Root == null || Root.BattlePlayerUnits == null) return;
        var s = Stores;
        var j = s.RuleJudgements;
        // The last physics step's hits that the attack judgement accepted down their targets, before the units' step clears them.
        if (j.Attack.LastTarget != null) j.Respawn.Entry(j.Attack.LastKiller.EntryNumber, j.Attack.LastTarget.EntryNumber);
        foreach (var t in j.Attack.TargetList.ToArray()) j.Respawn.Entry(j.Attack.SkillKiller.EntryNumber, t.EntryNumber);
        Root.OnFixedUpdate(s.IsServer);
        foreach (var unit in Root.BattlePlayerUnits)
        {
            var input = unit.SyncUseCase?.ChaseBattleInput;
            if (input != null)
            {
                s.ShutterStore.OnServerInputUpdate(unit.EntryNumber, input);
                s.SkillDataStore.OnServerInputUpdate(unit.EntryNumber, input);
            }
            j.ClientDanger.ServerCollectedUpdate(unit.EntryNumber, unit.GameObject.transform.position);
        }
        j.ClientDanger.ServerCollectedUpdate();
        j.DashGauge.OnServerFixedUpdate();
        j.SpeedrateMultiplayUpJudgement.OnFixedUpdate(j.DashGauge, s.BattleTeamStore);
        j.AssistKillJudgement.OnServerFixiedUpdate();
        s.BattleTimerStore.OnServerFixedUpdate();
        s.CheckPointStore.ServerCollectedUpdate();
        s.ChainScoreStore.OnServerFixedUpdate();
        s.AbilityDataStore.OnServerFixedUpdate();
        s.AbilityDataStore.ServerCollectWorldSnapshot(abilitySnapshotTargets, abilitySnapshotPoints, abilitySnapshotRows);
        s.SkillDataStore.OnServerFixedUpdate();
        s.ItemDataStore.OnServerFixedUpdate();
        s.InvincibleTimeStore.OnServerFixedUpdate();
        s.PlayerSurviveTimeStore.OnServerFixedUpdate();
        s.BigJumpPointStore.OnServerFixedUpdate();
        s.WarpPointMlapiStore.OnServerFixedUpdate();
        s.SyncStageObjectAnimatorDataStore.OnServerFixedUpdate();
        s.StageEffectAreaDataStore.FixedUpdateOnServer();
        s.ResultInfoStore.OnServerFixedUpdate();

        if (roleChangeRequested && phase.Phase == GameMainPhaseDefine.Phase.Normal)
        {
            roleChangeRequested = false;
            StartCoroutine(CoRoleChange());
        }
    }

    /// <summary>The role change: the pending respawns are cancelled, the teams swap their roles and start again from the start points.</summary>
    IEnumerator CoRoleChange()
    {
        Stores.RuleJudgements.Respawn.Reset();
        Stores.RuleJudgements.Role.ChangeStarted();
        Enter(GameMainPhaseDefine.Phase.RoleChangeEnter);
        Root.OnRoleChangeAnimation();
        yield return new WaitForSeconds(DemoSeconds);
        Enter(GameMainPhaseDefine.Phase.RoleChanging);
        Stores.ResultInfoStore.RoleChangeCount++;
        var teams = (BattleTeamStore)Stores.BattleTeamStore;
        teams.ServerSwapRole();
        Root.ServerChangeTeamRole(teams);
        Root.WarpToStartPoint();
        Stores.ItemDataStore.ResetItem();
        yield return new WaitForSeconds(DemoSeconds);
        Enter(GameMainPhaseDefine.Phase.RoleChangeExit);
        Stores.RuleJudgements.Role.ChangeCompleted();
        yield return new WaitForSeconds(DemoSeconds);
        Enter(GameMainPhaseDefine.Phase.Normal);
    }

    IEnumerator CoOverTime()
    {
        yield return null;
        Stores.RuleJudgements.Phase.IntoOverTime();
        Enter(GameMainPhaseDefine.Phase.OverTime);
        Stores.BattleTimerStore.SetOverTimeTimer();
    }

    IEnumerator CoSuddenDeath()
    {
        yield return null;
        Stores.RuleJudgements.Phase.IntoSuddenDeath();
        Enter(GameMainPhaseDefine.Phase.SuddenDeath);
        Stores.BattleTimerStore.SetSuddenDeathTimer();
    }

    IEnumerator CoBattleIsOver()
    {
        yield return null;
        if (phase.Phase == GameMainPhaseDefine.Phase.OverTime) Enter(GameMainPhaseDefine.Phase.OverTimeFinish);
        Enter(GameMainPhaseDefine.Phase.BattleIsOver);
        yield return new WaitForSeconds(DemoSeconds);
        Stores.RuleJudgements.Phase.BattleIsOvered();
        Enter(GameMainPhaseDefine.Phase.BattleResult);
        Stores.ResultInfoStore.FixResult();
        Enter(GameMainPhaseDefine.Phase.end);
        Stores.SyncStageObjects.CpuManager?.FinalizeMng();
        IsFinished = true;
    }

    /// <summary>The play log of the fixed result, from the match and the cabinet player's result (the network statistics stay blank: nothing here measures them).</summary>
    public LocaPlayLogData PlayLog { get; private set; }

    /// <summary>The cabinet player's play from the fixed result: the play log, and in its data the play count, the contribution score and its character's stats on the stage.</summary>
    void RecordPlay(IResultInfo r)
    {
        var data = ChaseGame.UserData.XrpcDataManager.Instance;
        var en = r.ListIndexClientPlayer;
        var me = r.ResultPlayerInfoList[en];
        var pd = Stores.MatchingStore.Players[en].PlayerData;
        var scores = r.GetContributionScores();
        var settlement = r.GetBattleSettlement(me.Team);
        var win = settlement == BattleSettlement.Win ? GameConstants.WINTYPE.WIN : settlement == BattleSettlement.Draw ? GameConstants.WINTYPE.DRAW : GameConstants.WINTYPE.LOSE;
        int team = (int)me.Team;
        var log = PlayLog = new LocaPlayLogData
        {
            modeSelect = (int)data.UserCustomize.SelectMode, matchingId = r.MatchingId, stageId = r.StageId, teamId = team, humanCount = r.HumCount, entryNumber = en,
            firstHito = r.aFirstRole == GameConstants.Role.Getter ? 0 : 1, result = (int)win, roleChangeCount = r.RoleChangeCount, timeRemain = r.TimeRemain,
            myTeamScore = r.MasterKeys[team], rivalTeamScore = r.MasterKeys[1 - team], contributePoint = scores[en], isMvp = scores[en] == scores.Max(), mvpEntryNumber = System.Array.IndexOf(scores, scores.Max()),
            killCount = me.KillGetterCount, assistKillCount = me.AssistKillCount, downCount = me.DownCount, downCountNonFullCharge = me.DownCountNonFullCharge, charge = me.ChargedKeyPower,
            keyPowerGetCount = r.KeyPowertGetCount, chainCount = me.ChainCount, maxEscapeTime = me.MaxSurviveTime, dangerPoint = me.DangerPoint, medals = MedalJudger.GetResultMedalList(r).Select(m => m.medalID).ToArray(),
            matchingRank = (int)me.MatchingRank, matchingPower = me.MatchingPower, charaId = me.CharacterId, mainSkillCount = r.MainSkillCount, subSkillCount = r.SubSkillCount, dashCount = r.DashCount,
            shutterDestroy = me.ShutterDestroyedCount, shutterHit = me.ShutterHitCount, chatCount = r.ChatCount, killGetter3ComboCount = me.KillGetter3ComboCount, escapeBlockCount = r.EscapeBlockCount[team],
            warpCount = me.WarpCount, jumpPointCount = me.JumpPointCount, isAllChara = r.ResultPlayerInfoList.All(p => p.CharacterId == me.CharacterId),
            MainSkillToKillCount = r.MainSkillToKill, MainAbilityCount = r.MainAbilityCount, modelCustomize = pd.Customize, subSkillId = pd.CSkillId, ability1 = pd.UAbilityId, ability2 = pd.CAbility1Id, ability3 = pd.CAbility2Id,
        };
        data.UserPlay.IncrementPlayCount();
        data.UserPlay.AddContributePointHistory(log.contributePoint);
        data.StatsData.AddPlay(data.UserCustomize.SelectMode, log.stageId, log.charaId, win, log.medals, log.isMvp, log.killCount, log.assistKillCount, log.downCount, log.keyPowerGetCount, log.chainCount,
            log.shutterDestroy, log.shutterHit, log.killGetter3ComboCount, log.escapeBlockCount, log.isAllChara, log.chatCount, log.warpCount, log.jumpPointCount, log.MainSkillToKillCount, log.MainAbilityCount, me.RunDistance, log.dangerPoint);
    }

    void OnDestroy()
    {
        // What the battle loaded goes with it: its players' models, the stage, the HUD's scene and the character loader.
        foreach (var unit in Root?.BattlePlayerUnits ?? System.Array.Empty<IBattlePlayerUnit>()) unit.Player?.Dispose();
        Root?.Dispose();
        Stores?.BattlePlayerForUIDataStore?.Dispose();
        Stores?.Dispose();
        StageLoader.DestroyInstance();
        UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync("GameUI");
        CharacterLoader.DestroyInstance();
    }
}
