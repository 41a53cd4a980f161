/*
 * Holds the per-battle data stores behind one object and manages their lifetime. The constructor
 * creates only the team store. SetStage builds the rest from the loaded stage, passing this object
 * to most of them so they can reach one another. It then attaches respawn events to down handling,
 * key power theft, getter respawn and invincibility, and raises OnSetup. Dispose detaches that
 * wiring and disposes the stores, but only after a SetStage, because the disposed flag starts
 * true. ChangeServerMode sets IsServer for the stores that check it.
 */
using System;
using System.Collections.Generic;
using static JALTEDOR.OblazaXrpcModuleTypes;


public class GameMainDataStores : IGameMainDataStores, IDisposable
{
    public bool IsServer { get; private set; }
    /// <summary>
    /// Assigned from outside. ServerDown indexes into BattlePlayerUnitRoot, so it must be set
    /// before any respawn entry arrives.
    /// </summary>
    public IBattlePlayerUnitRoot BattlePlayerUnitRoot { get; set; }
    public IBattlePlayerForUIDataStore BattlePlayerForUIDataStore { get; set; }

    public ISyncStageObjects SyncStageObjects { get; private set; }
    public IRuleJudgements RuleJudgements { get; private set; }
    public IMinimapDataStore MinimapStore { get; private set; }
    public IGameMainPhaseStore PhaseStore { get; private set; }
    public IBattleTimerStore BattleTimerStore { get; private set; }
    public IMasterKeyStore MasterKeyStore { get; private set; }
    public IBattleTeamStore BattleTeamStore { get; private set; }
    public IRespawnStore RespawnStore { get; private set; }
    public IRespawnPositionStore RespawnPositionStore { get; private set; }
    public IChargePointStore ChargePointStore { get; private set; }
    public ICheckPointStore CheckPointStore { get; private set; }
    public IPlayerKeyPowerStore PlayerKeyPowerStore { get; private set; }
    public IBigJumpPointStore BigJumpPointStore { get; private set; }
    public IWarpPointMlapiStore WarpPointMlapiStore { get; private set; }
    public IShutterStore ShutterStore { get; private set; }
    public ISyncStageObjectAnimationDataStore SyncStageObjectAnimatorDataStore { get; private set; }
    public IEscapeButtonStore EscapeButtonStore { get; private set; }
    public IInvincibleTimeStore InvincibleTimeStore { get; private set; }
    public IChatStore ChatStore { get; private set; }
    public IResultInfoStore ResultInfoStore { get; private set; }
    public ISkillDataStore SkillDataStore { get; private set; }
    public IAbilityDataStore AbilityDataStore { get; private set; }
    public IChainScoreStore ChainScoreStore { get; private set; }
    public IPlayerSurviveTimeStore PlayerSurviveTimeStore { get; private set; }
    public IMatchingDataStore MatchingStore { get; private set; }
    public IItemDataStore ItemDataStore { get; private set; }
    public IBattleBuffDataStore BattleBuffEffectStore { get; private set; }
    public IStageEffectAreaDataStore StageEffectAreaDataStore { get; private set; }
    public ISakasamaDataStore SakasamaDataStore { get; private set; }
    public IMissionDataStore MissionDataStore { get; private set; }


    public GameMainDataStores ( ) {
        // Created here rather than in SetStage, so the same team store serves every SetStage and
        // is neither recreated nor disposed by Dispose.
        BattleTeamStore = new BattleTeamStore(6);
    }

    /// <summary>
    /// Starts true, so calling Dispose before the first SetStage does nothing; SetStage clears it
    /// only at its very end.
    /// </summary>
    bool _disposed = true;


    public Action OnDispose { get; set; }
    public Action OnSetup { get; set; }


    /// <summary>
    /// ステージ情報設定
    /// ステージがロードされ、初期化された後に呼び出すこと。
    /// </summary>
    /// <remarks>１回のみ運用</remarks>
    /// <param name="stage"></param>
    public void SetStage ( ISyncStageObjects stage, List<SystemGameConfigBattleItemData.Data> battleItems = null ) {

        UnityEngine.Debug.Log(this.GetType() + " SetStage enter");
        SyncStageObjects = stage;

        // Constructor arguments set the order. The phase store comes before the timer and
        // invincibility stores, and the team store already exists.
        PhaseStore = new GameMainPhaseStore();
        BattleTimerStore = new BattleTimerStore(PhaseStore);
        ChainScoreStore = new ChainScoreStore(this);
        InvincibleTimeStore = new InvincibleTimeStore(BattleTeamStore, PhaseStore);
        ChatStore = new ChatStore(BattleTeamStore);
        AbilityDataStore = new AbilityDataStore(this);
        SkillDataStore = new SkillDataStore(this);

        MinimapStore = new MinimapDataStore(this, stage.StageBoundData);
        RespawnStore = new RespawnStore();
        RespawnPositionStore = new RespawnPositionStore(this, stage);
        ChargePointStore = new ChargePointStore(stage.ChargePoints, this);
        // EscapeButtonStore, created later, subscribes in its constructor to this store's
        // OnChangePower and to PhaseStore.OnChange, so both must already exist.
        MasterKeyStore = new MasterKeyStore(this);  // StageStatus設定後に作成
        CheckPointStore = new CheckPointStore(stage.CheckPoints, this);
        PlayerKeyPowerStore = new PlayerKeyPowerStore(this);
        BigJumpPointStore = new BigJumpPointStore(stage.BigJumpPoints, this);
        WarpPointMlapiStore = new WarpPointMlapiStore(stage.WarpPointParents, BattleTeamStore, this);
        ShutterStore = new ShutterStore(stage.SwitchedShutters, this);
        SyncStageObjectAnimatorDataStore = new SyncStageObjectAnimatorDataStore(stage.SyncSwitches, this);
        EscapeButtonStore = new EscapeButtonStore(stage, this);
        PlayerSurviveTimeStore = new PlayerSurviveTimeStore(this);
        MatchingStore = new MatchingDataStore(this);
        ItemDataStore = new ItemDataStore(stage.ItemBoxes, battleItems, this);
        StageEffectAreaDataStore = new StageEffectAreaDataStore(stage.StageEffectAreas, this);
        BattleBuffEffectStore = new BattleBuffDataStore(this);
        SakasamaDataStore = new SakasamaDataStore( this );
        MissionDataStore = new MissionDataStore(this);

        // Created last, after every other store property has been assigned.
        RuleJudgements = new ServerRuleJudgements(this);
        ResultInfoStore = new ResultInfoStore(this);


        // Four handlers are attached here, and Dispose detaches the same four before disposing the
        // stores.
        RespawnStore.ServerEntried += ServerDown;
        RespawnStore.ServerEntried += PlayerKeyPowerStore.ServerStealPlayerKeyPower;
        RespawnStore.ServerOnRespawn += BattleTeamStore.ServerGetterRespawned;
        RespawnStore.ServerOnRespawn += InvincibleTimeStore.OnRespawn;

        UnityEngine.Debug.Log(this.GetType() + " call OnSetup");
        // Raised while _disposed is still true, so a Dispose called from an OnSetup handler would
        // do nothing.
        OnSetup?.Invoke();

        UnityEngine.Debug.Log(this.GetType() + " SetStage leave");
        _disposed = false;
    }

    public void Dispose ( ) {
        UnityEngine.Debug.Log(this.GetType() + " enter Dispose disposed:" + _disposed);
        if ( !_disposed )
        {
            // OnDispose runs while every store is still alive, before the handlers are removed.
            OnDispose?.Invoke();
            RespawnStore.ServerEntried -= ServerDown;
            RespawnStore.ServerEntried -= PlayerKeyPowerStore.ServerStealPlayerKeyPower;
            RespawnStore.ServerOnRespawn -= BattleTeamStore.ServerGetterRespawned;
            RespawnStore.ServerOnRespawn -= InvincibleTimeStore.OnRespawn;

            BattlePlayerUnitRoot = null;
            BattlePlayerForUIDataStore = null;

            // Disposal broadly reverses creation order, starting with results and rule judgements.
            // BattleTeamStore is not disposed, and the properties keep their references after
            // disposal.
            ResultInfoStore.Dispose();
            RuleJudgements.Dispose();
            MatchingStore.Dispose();
            PlayerSurviveTimeStore.Dispose();
            EscapeButtonStore.Dispose();
            ShutterStore.Dispose();
            BigJumpPointStore.Dispose();
            PlayerKeyPowerStore.Dispose();
            CheckPointStore.Dispose();
            MasterKeyStore.Dispose();
            ChargePointStore.Dispose();
            RespawnPositionStore.Dispose();
            RespawnStore.Dispose();
            MinimapStore.Dispose();
            SkillDataStore.Dispose();
            AbilityDataStore.Dispose();
            ItemDataStore.Dispose();
            BattleBuffEffectStore.Dispose();
            ChatStore.Dispose();
            InvincibleTimeStore.Dispose();
            ChainScoreStore.Dispose();
            BattleTimerStore.Dispose();
            StageEffectAreaDataStore.Dispose();
            SyncStageObjectAnimatorDataStore.Dispose();
            MissionDataStore.Dispose();

            _disposed = true;
        }
        UnityEngine.Debug.Log(this.GetType() + " leave Dispose disposed:" + _disposed);
    }

    /// <summary>
    /// Looks up the downed unit by entry number and checks whether its team's master key is full.
    /// It passes that result, together with the unit's CPU flag, to the team store.
    /// </summary>
    void ServerDown ( int killerEntryNumber, int entryNumber ) {
        var downedBP = BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];
        bool keyIsFull = MasterKeyStore.IsFull(downedBP.TeamMember.Team);
        BattleTeamStore.ServerDown(killerEntryNumber, entryNumber, downedBP.IsCpu, keyIsFull);
    }

    public void ChangeServerMode ( ) {
        // One-way switch; nothing in this class sets IsServer back to false.
        IsServer = true;
    }
}
