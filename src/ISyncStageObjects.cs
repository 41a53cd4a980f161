/*
 * Gives access to the synchronized objects of one loaded stage: bounds, respawn lists, placed
 * gimmicks, shutters, switches, effect areas, the data stores for each skill, the item object and
 * a CPU manager.
 */
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;

public interface ISyncStageObjects
{
	/// <summary>
	/// Change, at the end, reconfigures the stage for a team role.
	/// </summary>
	string StageName { get; }
	
	/// <summary>
	/// ステージとキャラクターのPrefabの読み込みが完了したらtrue
	/// </summary>
	bool IsLoaded { get; }
	
	/// <summary>
	/// Gives the stage extent along the X and Z axes.
	/// </summary>
	IStageBoundData StageBoundData { get; }
	
	/// <summary> リヴェルドール用のリスポーン位置リスト </summary>
	List<Transform> ChaserRespawnTransformList { get; }
	
	/// <summary> ペインティアスパイ用のリスポーン位置リスト </summary>
	List<Transform> GetterRespawnTransformList { get; }
	
	/// <summary> ペインティアスパイ用のリスポーン位置SOのリスト </summary>
	RespawnPointList GetterRespawnList { get; }
	
	/// <summary> リヴェルドール用のリスポーン位置SOのリスト </summary>
	RespawnPointList ChaserRespawnList { get; }

	/// <summary>
	/// ステージに配置されているキーパワーを獲得できる場所 インスタンス一覧
	/// </summary>
	IChargePoint[] ChargePoints { get; }
	
	/// <summary>
	/// ステージに配置されている再ゲット可能キーパワー獲得地点
	/// </summary>
	ICheckPoint[] CheckPoints { get; }
	/// <summary>
	/// ステージに配置されているアイテムボックス
	/// </summary>
	IItemBox[] ItemBoxes { get; }
	
	/// <summary>
	/// ステージに配置されている大ジャンプ台
	/// </summary>
	IBigJumpPoint[] BigJumpPoints { get; }
	
	/// <summary>
	/// ステージに配置されているワープポイント親
	/// </summary>
	IWarpPointParent[] WarpPointParents { get; }

	/// <summary>
	/// This is the same shutter type that IShutterStore exposes as its SwitchedShutters.
	/// </summary>
	ISwitchedShutter[] SwitchedShutters { get; }

	/// <summary>
	/// Each switch is an ISyncStageObjectAnimator, so it carries an Id and animator sets that
	/// ISyncStageObjectAnimationDataStore indexes by number.
	/// </summary>
	ISyncStageObjectAnimator[] SyncSwitches { get; }

	IStageEffectArea[] StageEffectAreas { get; }

	IEscapeButton EscapeButton { get; }

	ITurnedGameObjectRoot TurnedGameObjectRoot { get; }

	/// <summary>
	/// One data store for each skill object kind starts here; the pine bomb store expects Init to
	/// be called after its assets finish loading.
	/// </summary>
	IPineBombDataStore PineBombDataStore { get; }
	
	IAilesMauditasDataStore AilesMauditasDataStore { get; }
	
	IKagikoAoEDataStore KagikoAoEDataStore { get; }

	IMiyomiChokureiDataStore MiyomiChokureiDataStore { get; }

	IBotanEquipGhostDataStore BotanEquipGhostDataStore { get; }

	IKurehaIssenDataStore KurehaIssenDataStore { get; }

	IChiamoHeavenWingsDataStore ChiamoHeavenWingsDataStore { get; }

	ITsubakiInvideDataStore TsubakiInvideDataStore { get; }

	IJoukaSlashDataStore JoukaSlashDataStore { get; }

	IMirokuThunderboltDataStore MirokuThunderboltDataStore { get; }

	IThrowSakuraMochiDataStore ThrowSakuraMochiDataStore { get; }

	IWaterMelonLandMineDataStore WaterMelonLandMineDataStore { get; }
	
	/// <summary>
	/// Battle items are handled through one shared object that is moved between usable and unusable
	/// states.
	/// </summary>
	ISyncBattleItemObject SyncBattleItemObject {get;}

	ICpuManager CpuManager {get;}

	/// <summary>
	/// Takes the team's role as its only input.
	/// </summary>
	void Change(GameConstants.Role teamRole);
}
