/*
 * Single access point for the battle data stores, so that systems take one object instead of each
 * store separately. Every store is read-only except the player unit root and the UI data store,
 * which are assigned from outside. SetStage attaches the stage objects and an optional battle item
 * list. ChangeServerMode and IsServer concern whether this instance runs as the server. OnSetup
 * and OnDispose let subscribers react to setup and disposal.
 */
using System;

public interface IGameMainDataStores: IDisposable
{
    bool IsServer {get;}
    IBattlePlayerUnitRoot BattlePlayerUnitRoot { get;set;}
    IBattlePlayerForUIDataStore BattlePlayerForUIDataStore { get; set; }
	ISyncStageObjects SyncStageObjects {get;}
	IRuleJudgements RuleJudgements { get; }
	IMinimapDataStore MinimapStore { get; }
	IGameMainPhaseStore PhaseStore { get; }
	IBattleTimerStore BattleTimerStore { get; }
	IMasterKeyStore MasterKeyStore { get; }
	IBattleTeamStore BattleTeamStore { get; }
	IRespawnStore RespawnStore { get; }
	IRespawnPositionStore RespawnPositionStore { get; }
	IChargePointStore ChargePointStore { get; }
	ICheckPointStore CheckPointStore { get; }
	IPlayerKeyPowerStore PlayerKeyPowerStore { get; }
	IBigJumpPointStore BigJumpPointStore { get; }
	IWarpPointMlapiStore WarpPointMlapiStore { get; }
	IShutterStore ShutterStore { get; }
	IEscapeButtonStore EscapeButtonStore { get; }
	IInvincibleTimeStore InvincibleTimeStore { get; }
	IChatStore ChatStore { get; }
	IResultInfoStore ResultInfoStore { get; }
	ISkillDataStore SkillDataStore { get; }
	IAbilityDataStore AbilityDataStore { get; }
	IChainScoreStore ChainScoreStore { get; }
	IPlayerSurviveTimeStore PlayerSurviveTimeStore { get; }
    IMatchingDataStore MatchingStore { get; }
	IItemDataStore ItemDataStore { get; }
	IBattleBuffDataStore BattleBuffEffectStore { get; }
	IStageEffectAreaDataStore StageEffectAreaDataStore { get; }
	ISyncStageObjectAnimationDataStore SyncStageObjectAnimatorDataStore { get; }
	ISakasamaDataStore SakasamaDataStore { get; }
	IMissionDataStore MissionDataStore { get; }
	/// <summary>
	/// battleItems defaults to null, so callers without an item list can omit it.
	/// </summary>
	void SetStage(ISyncStageObjects stage, System.Collections.Generic.List<JALTEDOR.OblazaXrpcModuleTypes.SystemGameConfigBattleItemData.Data> battleItems = null);
	void ChangeServerMode();
	Action OnDispose { get; set; }
	Action OnSetup { get; set; }
}
