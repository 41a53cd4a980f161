/*
 * Turns the battle's data-store events into UI events for the HUD and the matching UI. Setup must
 * run first: it stores the data stores, hands a shared input object to the input senders,
 * registers this object with the event receivers, subscribes to the stores through Follow, and
 * then raises the set-up events in order, ending with OnUiEnter. After that, store handlers
 * translate each store event into one or more UI events, and some are filtered to the client's own
 * entry. FixedUpdate and LateUpdate poll each frame while the stores are set. Dispose undoes the
 * subscriptions and registrations and clears the stores, which stops the frame work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using UnityEngine;
using Phase = GameMainPhaseDefine.Phase;

/// <summary>
/// The battle's UI events ("GameUIMain"): raised from the stores of one battle as they change, for the parts of scene
/// "GameUI" that the game-main owner hands them to. Entry numbers are the players' ids; GetPlayerInfoId gives their UI ids
/// (0 the client, then its friends, then the enemies). A chat before the entry demo goes to the matching UI's event.
/// </summary>
public class GameUIMain : MonoBehaviour, IGameUIEvent, IMatchingUIEvent
{
    public Action InitializeVoid { get; set; }
    public Action FinalizeVoid { get; set; }
    public Action<int, int, int, string, ShogoParam, GameConstants.Role, int> InitializeCharacters { get; set; }
    public Action<int> InitializeMyCharacter { get; set; }
    public Action<int, int, string, string, string, string, List<int>, List<int>> InitializeMyPlayerDetail { get; set; }
    public Action OnUiEnter { get; set; }
    public Action<GameConstants.Role> OnChangeRoleStart { get; set; }
    public Action<GameConstants.Role, int> OnChangeRole { get; set; }
    public Action<GameConstants.Role> OnChangeRoleEnd { get; set; }
    public Action<GameConstants.Role> OnChangeRoleFinished { get; set; }
    public Action<int> OnTimerChange { get; set; }
    public Action<int, int> OnScoreChange { get; set; }
    public Action<int, int> OnScoreChangePlayer { get; set; }
    public Action<int, int> OnKeyPowerChangePlayer { get; set; }
    public Action<int> OnSkillActivate { get; set; }
    public Action<int, string, int, bool, bool, int> PlaySkillCutIn { get; set; }
    public Action<GameConstants.Skill> OnSkillChange { get; set; }
    public Action<int, int> OnPlayerGetItem { get; set; }
    public Action<bool, bool> SetSkillEnable { get; set; }
    public Action<bool, bool> SetSkillEnough { get; set; }
    public Action<float, float> SetSkillGauge { get; set; }
    public Action<GameConstants.Role> OnFeverEnable { get; set; }
    public Action<int> PlayCheckPointBalloon { get; set; }
    public Action<int, int> OnCheckPointChanged { get; set; }
    public Action<int, bool, int> OnCheckPointStatusChanged { get; set; }
    public Action<int> OnDown { get; set; }
    public Action<int, string, int> OnGekihaOwn { get; set; }
    public Action<bool, int, int, string, int, int, string, int> OnGekihaOther { get; set; }
    public Action<int, int, int> OnDownPlayer { get; set; }
    public Action<int> OnResetDownPlayer { get; set; }
    public Action<int, int> OnChatReceived { get; set; }
    /// <summary>
    /// An explicit interface property, separate from the public OnChatReceived. Code that reaches
    /// this object as IMatchingUIEvent sees this one, and Chat chooses between the two by phase.
    /// </summary>
    Action<int, int> IMatchingUIEvent.OnChatReceived { get; set; }
    public Action<int, List<Sprite>> OnBuffChange { get; set; }
    public Action OnGameStartReady { get; set; }
    public Action OnGameStartGo { get; set; }
    public Action<GameConstants.Role> OnRoleChangeStartReady { get; set; }
    public Action<GameConstants.Role> OnRoleChangeStartGo { get; set; }
    public Action<string> PlayStageName { get; set; }
    public Action<GameConstants.WINTYPE> OnGoalCutScene { get; set; }
    public Action OnIntoOverTime { get; set; }
    public Action<GameConstants.Role> OnFailedOverTime { get; set; }
    public Action OnIntoSuddenDeath { get; set; }
    public Action<GameConstants.WINTYPE, GameConstants.SETTLETYPE> OnGameEnd { get; set; }
    public Action<float, Vector3> InitStageStatus { get; set; }
    public Action<Transform> InitChargePointMiniMap { get; set; }
    public Action<int, bool> SetChargePointMiniMapMode { get; set; }
    public Action<Transform, bool, bool, int> InitPlayerMiniMap { get; set; }
    public Action<int, bool> SetPlayerMiniMapIconVisible { get; set; }
    public Action<int, Transform, Transform> SetPlayerPositionMiniMap { get; set; }
    public Action<bool> OnRecoveryEnable { get; set; }
    public Action OnRecoveryStart { get; set; }
    public Action<float> OnRecoveryProgress { get; set; }
    public Action<int> OnRecoveryEnd { get; set; }
    public Action<int, int> OnRecoveryPlayer { get; set; }
    public Action<bool> OnTargetNear { get; set; }
    public Action<bool> OnDanger { get; set; }
    public Action OnStartSadakoEffect { get; set; }
    public Action OnEndSadakoEffect { get; set; }
    public Action<float> SetSadakoEffectAlpha { get; set; }
    public Action<int, float, ISakasamaDataStore.RULE_STATUS> OnChangeSakasamaRuleStatus { get; set; }
    public Action<GameConstants.SkillType> OnStartInfoPressButton { get; set; }
    public Action<GameConstants.SkillType> OnEndInfoPressButton { get; set; }
    public Action<int, GameConstants.Role, SpecialEffect, string> OnPlayerSpecialEffect { get; set; }

    /// <summary>
    /// Null before Setup and again after Dispose. FixedUpdate, LateUpdate and Dispose return early
    /// while it is null.
    /// </summary>
    IGameMainDataStores s;
    IBattlePlayerForUIDataStore forUI;
    NetworkingPlayerInput input;
    BalloonTipsRoot tips;
    string stageId;
    /// <summary>
    /// The client's entry number, used to filter store events down to the cabinet player.
    /// </summary>
    int client;
    /// <summary>
    /// Set on the first Normal phase, so the game-start "go" fires once and later Normal phases are
    /// told apart.
    /// </summary>
    bool started;

    /// <summary>
    /// Gives -1 when Setup has not run yet (forUI is null) or when the entry has no UI player.
    /// </summary>
    public int GetPlayerInfoId(int playerId) => forUI?.BattlePlayerForUI(playerId)?.UIId ?? -1;

    /// <summary>
    /// These helpers have no null guards and read the stores each time. MyRole and MyTeam therefore
    /// reflect the current role and team after a role change.
    /// </summary>
    IBattlePlayerUnit Unit(int en) => s.BattlePlayerUnitRoot.BattlePlayerUnit(en);
    IBattlePlayerForUI Player(int en) => forUI.BattlePlayerForUI(en);
    GameConstants.Role MyRole => s.BattleTeamStore.Member(client).Role;
    BattleTeamDefs.EntryTeam MyTeam => s.BattleTeamStore.Member(client).Team;

    /// <summary>
    /// Loads the seats' battle voices, hands the cabinet player's UI input to the input senders and this to the receivers of
    /// the loaded "GameUI", follows the stores and raises the set-up events (players, skills and chats, stage, minimap).
    /// </summary>
    public void Setup(IGameMainDataStores stores, string stage)
    {
        // The stores must be assigned before the helpers below are used, because Unit and Player
        // read through them.
        s = stores;
        forUI = s.BattlePlayerForUIDataStore;
        stageId = stage;
        client = s.BattleTeamStore.ClientPlayerEntryNumber;
        var units = s.BattlePlayerUnitRoot.BattlePlayerUnits;
        // Distinct loads each character's voices once, even when two seats share a character.
        foreach (var id in units.Select(u => u.CharaId).Distinct()) UJKAudio.LoadBattleVox(id);
        ChatVoice.ClientEntryNumber = client;

        // One input object is given to both sender kinds; FixedUpdate passes it on and clears it
        // each fixed step. shortCut is null when the client unit has no sync use case or its input
        // does not implement the shortcut interface.
        input = new NetworkingPlayerInput();
        var shortCut = Unit(client).SyncUseCase?.ChaseBattleInput as IInputBattleShortCut;
        foreach (var sender in FindObjectsOfType<GameUIInputSender>()) sender.SetInputUI(input, shortCut);
        foreach (var sender in FindObjectsOfType<MatchingUIInputSender>()) sender.SetInputUI(input, shortCut);
        // Only active objects are found by default, so receivers that are inactive at this point
        // are not registered.
        foreach (var r in FindObjectsOfType<MonoBehaviour>().OfType<IMatchingUIReceiver>()) r.SetEvent(this);
        FindObjectOfType<GameUIEventReceiver>()?.SetEvent(this);
        Follow(true);

        InitializeVoid?.Invoke();
        var teams = s.BattleTeamStore;
        // Ordering by UI id sends InitializeCharacters in UI order: client first, then friends,
        // then enemies.
        foreach (var u in units.OrderBy(u => GetPlayerInfoId(u.EntryNumber)))
        {
            var p = Player(u.EntryNumber);
            InitializeCharacters?.Invoke(p.UIId, u.EntryNumber, p.CharacterId, p.PlayerName, p.PlayerTitle, u.TeamMember.Role, teams.DownRemain);
        }
        var me = s.MatchingStore.Players[client].PlayerData;
        var skills = MasterDataManager.GetInstance().SkillData;
        InitializeMyCharacter?.Invoke(me.CharaId);
        // The client's customized effect is announced once for each of the two roles.
        foreach (var role in new[] { GameConstants.Role.Getter, GameConstants.Role.Chaser })
        {
            var (effect, param) = ChaseGame.UserData.XrpcDataManager.Instance.CharaCustomize.GetCharaEffect(me.CharaId, role);
            OnPlayerSpecialEffect?.Invoke(client, role, effect, param);
        }
        InitializeMyPlayerDetail?.Invoke(me.USkillId, me.CSkillId, Player(client).Skill1, Player(client).Skill2,
            skills.GetSkillData(me.USkillId)?.infoText, skills.GetSkillData(me.CSkillId)?.infoText, me.GetterChatIds.ToList(), me.ChaserChatIds.ToList());
        InitStageStatus?.Invoke(s.MinimapStore.Size, s.MinimapStore.Center);
        foreach (var cp in s.SyncStageObjects.ChargePoints) InitChargePointMiniMap?.Invoke(cp.Transform);
        // The second argument is true for human players, the third for the client's own unit.
        foreach (var u in units) InitPlayerMiniMap?.Invoke(u.GameObject.transform, !u.IsCpu, u.EntryNumber == client, u.EntryNumber);
        OnUiEnter?.Invoke();

        // The tips root may be missing; LateUpdate also uses it null-safely.
        tips = FindObjectOfType<BalloonTipsRoot>();
        tips?.RegisterTipsTarget(s.ShutterStore);
        tips?.RegisterTipsTarget(s.WarpPointMlapiStore);
        tips?.RegisterTipsTarget(s.BigJumpPointStore);
        tips?.RegisterTipsTarget(s.ItemDataStore);
    }

    /// <summary>Starts or stops following the stores.</summary>
    void Follow(bool on)
    {
        // Read once so that adding and removing use the same danger object. Each subscription
        // below has a matching removal in the other branch; adding one without the other would
        // leave a handler attached after Dispose.
        var d = s.RuleJudgements.ClientDanger;
        if (on)
        {
            // The stores' own disposal runs Dispose, which calls Follow(false) and removes this
            // handler too.
            s.OnDispose += Dispose;
            s.PhaseStore.OnChange += PhaseChange;
            s.BattleTimerStore.OnServerChangeTimeLeft += Timer;
            s.MasterKeyStore.OnChangePower += Score;
            s.MasterKeyStore.OnTeamIsFull += Full;
            s.SakasamaDataStore.OnChangeRuleStatus += Rule;
            s.PlayerKeyPowerStore.OnChangingKeyPower += KeyPower;
            s.BattleTeamStore.OnDown += Down;
            s.BattleTeamStore.OnResetDown += ResetDown;
            s.BattleTeamStore.OnServerChangeTeamRole += Role;
            s.SkillDataStore.OnChangeSkill += Skill;
            s.SkillDataStore.OnChangeEnough += Enough;
            s.SkillDataStore.OnChangeEnableRole += Enable;
            s.SkillDataStore.OnChangeGauge += Gauge;
            s.SkillDataStore.OnPlaySkill += PlaySkill;
            s.ItemDataStore.OnPlayerUpdateItem += Item;
            s.ChatStore.OnBattleChat += Chat;
            s.CheckPointStore.OnChangeCheckPointCount += CheckPoint;
            s.ResultInfoStore.OnFixResultInfo += Result;
            d.OnTargetNear += Near;
            d.OnClientDanger += Danger;
        }
        else
        {
            s.OnDispose -= Dispose;
            s.PhaseStore.OnChange -= PhaseChange;
            s.BattleTimerStore.OnServerChangeTimeLeft -= Timer;
            s.MasterKeyStore.OnChangePower -= Score;
            s.MasterKeyStore.OnTeamIsFull -= Full;
            s.SakasamaDataStore.OnChangeRuleStatus -= Rule;
            s.PlayerKeyPowerStore.OnChangingKeyPower -= KeyPower;
            s.BattleTeamStore.OnDown -= Down;
            s.BattleTeamStore.OnResetDown -= ResetDown;
            s.BattleTeamStore.OnServerChangeTeamRole -= Role;
            s.SkillDataStore.OnChangeSkill -= Skill;
            s.SkillDataStore.OnChangeEnough -= Enough;
            s.SkillDataStore.OnChangeEnableRole -= Enable;
            s.SkillDataStore.OnChangeGauge -= Gauge;
            s.SkillDataStore.OnPlaySkill -= PlaySkill;
            s.ItemDataStore.OnPlayerUpdateItem -= Item;
            s.ChatStore.OnBattleChat -= Chat;
            s.CheckPointStore.OnChangeCheckPointCount -= CheckPoint;
            s.ResultInfoStore.OnFixResultInfo -= Result;
            d.OnTargetNear -= Near;
            d.OnClientDanger -= Danger;
        }
    }

    /// <summary>The phases as the HUD shows them: stage name, ready and go, role change, overtime and the end.</summary>
    void PhaseChange(Phase prev, Phase next)
    {
        // Read at the moment of the phase change, so the role-change cases report the team store's
        // role as it stands now.
        var role = MyRole;
        switch (next)
        {
            case Phase.EntryDemoEnter: PlayStageName?.Invoke(stageId); break;
            case Phase.EntryDemoExit: OnGameStartReady?.Invoke(); break;
            // Announces the other role: a Getter client gets Chaser, any other role gets Getter.
            case Phase.RoleChangeEnter: OnChangeRoleStart?.Invoke(role == GameConstants.Role.Getter ? GameConstants.Role.Chaser : GameConstants.Role.Getter); break;
            case Phase.RoleChangeExit: OnChangeRoleEnd?.Invoke(role); OnRoleChangeStartReady?.Invoke(role); break;
            case Phase.OverTime: OnIntoOverTime?.Invoke(); break;
            case Phase.SuddenDeath: OnIntoSuddenDeath?.Invoke(); break;
            // Fires only when the settlement is an overtime time-up; other overtime endings raise
            // nothing here.
            case Phase.OverTimeFinish: if (s.RuleJudgements.WinLoseTeamJudgement.Settle == GameConstants.SETTLETYPE.OVERTIME_TIMEUP) OnFailedOverTime?.Invoke(role); break;
            case Phase.Normal:
                // The first Normal is the game-start go. A later Normal entered straight from
                // RoleChangeExit is the go after a role change. A Normal reached from any other
                // phase raises nothing.
                if (!started) { started = true; OnGameStartGo?.Invoke(); }
                else if (prev == Phase.RoleChangeExit) { OnRoleChangeStartGo?.Invoke(role); OnChangeRoleFinished?.Invoke(role); }
                break;
            case Phase.BattleIsOver:
                var j = s.RuleJudgements.WinLoseTeamJudgement;
                // For example, if not a draw and WinTeam equals the client's team, the result is
                // WIN, otherwise LOSE. A draw skips the goal cut scene but still raises OnGameEnd.
                var win = j.IsDraw ? GameConstants.WINTYPE.DRAW : j.WinTeam == MyTeam ? GameConstants.WINTYPE.WIN : GameConstants.WINTYPE.LOSE;
                if (!j.IsDraw) OnGoalCutScene?.Invoke(win);
                OnGameEnd?.Invoke(win, j.Settle);
                break;
        }
    }

    void Timer(int t) => OnTimerChange?.Invoke(t);
    /// <summary>
    /// The client's team power comes first, then the other team's. For TeamB the pair is (TeamB,
    /// TeamA); any team other than TeamA takes TeamA as the opponent.
    /// </summary>
    void Score(IMasterKeyStore k) => OnScoreChange?.Invoke(k.MasterKeyPower(MyTeam), k.MasterKeyPower(MyTeam == BattleTeamDefs.EntryTeam.TeamA ? BattleTeamDefs.EntryTeam.TeamB : BattleTeamDefs.EntryTeam.TeamA));
    /// <summary>
    /// The full team is ignored; fever is announced with the client's role whichever team filled.
    /// </summary>
    void Full(BattleTeamDefs.EntryTeam team) => OnFeverEnable?.Invoke(MyRole);
    void Rule(int type, float rate, ISakasamaDataStore.RULE_STATUS status) => OnChangeSakasamaRuleStatus?.Invoke(type, rate, status);
    /// <summary>
    /// Only the new power is passed on; the old value is dropped.
    /// </summary>
    void KeyPower(int en, int old, int now) => OnKeyPowerChangePlayer?.Invoke(en, now);
    void ResetDown(int en) => OnResetDownPlayer?.Invoke(en);
    void Role(BattleTeamStore teams) => OnChangeRole?.Invoke(MyRole, teams.DownRemain);
    /// <summary>
    /// The skill handlers forward only the client's own changes, and Gauge drops the max flag.
    /// </summary>
    void Skill(int en, GameConstants.Skill sk) { if (en == client) OnSkillChange?.Invoke(sk); }
    void Enough(int en, bool u, bool c) { if (en == client) SetSkillEnough?.Invoke(u, c); }
    void Enable(int en, bool u, bool c) { if (en == client) SetSkillEnable?.Invoke(u, c); }
    void Gauge(int en, float u, float c, bool max) { if (en == client) SetSkillGauge?.Invoke(u, c); }
    void Item(int en, int item) => OnPlayerGetItem?.Invoke(en, item);
    /// <summary>
    /// Only increases play the balloon; decreases raise nothing.
    /// </summary>
    void CheckPoint(int en, int count, bool up) { if (up) PlayCheckPointBalloon?.Invoke(en); }
    void Near(bool near) => OnTargetNear?.Invoke(near);
    void Danger(bool danger) => OnDanger?.Invoke(danger);

    /// <summary>A down: the player panels, the client's own down, and the knock-down notice of a friend's or an enemy's catch.</summary>
    void Down(int killer, int en, int remain)
    {
        // Every down reaches the player panels, whoever is involved.
        OnDownPlayer?.Invoke(en, killer, remain);
        if (en == client) OnDown?.Invoke(remain);
        var k = Player(killer);
        var d = Player(en);
        // A catch by the client is its own knock-down. A catch of someone else by someone else
        // goes to OnGekihaOther with the victim's friend flag. The client being caught by another
        // raises only OnDown.
        if (killer == client) OnGekihaOwn?.Invoke(d.CharacterId, d.PlayerName, remain);
        else if (en != client) OnGekihaOther?.Invoke(s.BattleTeamStore.IsFriend(en), en, d.CharacterId, d.PlayerName, killer, k.CharacterId, k.PlayerName, remain);
    }

    void PlaySkill(int en, int skillId)
    {
        OnSkillActivate?.Invoke(en);
        // The flags are whether the user is a Getter and whether the user is an enemy of the
        // client.
        PlaySkillCutIn?.Invoke(en, Player(en).PlayerName, Player(en).CharacterId, Unit(en).TeamMember.Role == GameConstants.Role.Getter, s.BattleTeamStore.IsEnemy(en), skillId);
    }

    void Chat(int en, int chatId)
    {
        // Phases ordered before EntryDemoEnter send the chat to the matching UI's event, later
        // ones to the battle UI's.
        if (s.PhaseStore.Phase < Phase.EntryDemoEnter) ((IMatchingUIEvent)this).OnChatReceived?.Invoke(en, chatId);
        else OnChatReceived?.Invoke(en, chatId);
    }

    /// <summary>
    /// The result UI is looked up each time a result is fixed; if none exists, nothing is shown.
    /// </summary>
    void Result(IResultInfo result) => FindObjectOfType<BattleResultUI>()?.Show(result);

    /// <summary>The cabinet player's chat presses reach the chat store.</summary>
    void FixedUpdate()
    {
        if (s == null) return;
        // Clearing after handing the input over counts each press once per fixed step.
        s.ChatStore.OnPlayerInputFixedUpdate(client, input);
        input.InputClear();
    }

    /// <summary>The minimap follows the players, the balloon tips the cabinet player.</summary>
    void LateUpdate()
    {
        if (s?.BattlePlayerUnitRoot?.BattlePlayerUnits == null) return;
        // cam is null when there is no main camera, and it is passed on that way.
        var cam = Camera.main != null ? Camera.main.transform : null;
        foreach (var u in s.BattlePlayerUnitRoot.BattlePlayerUnits) SetPlayerPositionMiniMap?.Invoke(u.EntryNumber, u.GameObject.transform, cam);
        tips?.UpdateTarget(Unit(client).GameObject.transform);
    }

    public void Dispose()
    {
        // Guards a second call, for example an explicit Dispose after the stores' disposal has
        // already run this.
        if (s == null) return;
        // Raised while the stores are still followed, before the handlers are removed.
        FinalizeVoid?.Invoke();
        Follow(false);
        foreach (var r in FindObjectsOfType<MonoBehaviour>().OfType<IMatchingUIReceiver>()) r.ResetEvent(this);
        UJKAudio.UnloadVoxBattleAll();
        // Clearing the stores stops FixedUpdate and LateUpdate and makes later Dispose calls
        // return early.
        s = null;
    }

}
