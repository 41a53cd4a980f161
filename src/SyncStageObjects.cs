using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using UnityEngine;

/// <summary>
/// The stage scene's registry. On Awake it collects the stage's objects from its scene and numbers each kind
/// by its index, which the stores and judgements use as its id; the item and skill stores are components under
/// this object.
/// </summary>
public class SyncStageObjects : MonoBehaviour, ISyncStageObjects
{
	public string StageName => this.gameObject.scene.name;
	public bool IsLoaded { get; private set; }
	public IStageBoundData StageBoundData { get; private set; }
	public List<Transform> ChaserRespawnTransformList { get; private set; }
	public List<Transform> GetterRespawnTransformList { get; private set; }
	public RespawnPointList GetterRespawnList { get; private set; }
	public RespawnPointList ChaserRespawnList { get; private set; }
	public IChargePoint[] ChargePoints { get; private set; }
	public ICheckPoint[] CheckPoints { get; private set; }
	public IItemBox[] ItemBoxes { get; private set; }
	public IBigJumpPoint[] BigJumpPoints { get; private set; }
	public IWarpPointParent[] WarpPointParents { get; private set; }
	public ISwitchedShutter[] SwitchedShutters { get; private set; }
	public ISyncStageObjectAnimator[] SyncSwitches { get; private set; }
	public IStageEffectArea[] StageEffectAreas { get; private set; }
	public IEscapeButton EscapeButton { get; private set; }
	public ITurnedGameObjectRoot TurnedGameObjectRoot { get; private set; }

	public IPineBombDataStore PineBombDataStore => this.GetComponentInChildren<IPineBombDataStore>(true);
	public IAilesMauditasDataStore AilesMauditasDataStore => this.GetComponentInChildren<IAilesMauditasDataStore>(true);
	public IKagikoAoEDataStore KagikoAoEDataStore => this.GetComponentInChildren<IKagikoAoEDataStore>(true);
	public IMiyomiChokureiDataStore MiyomiChokureiDataStore => this.GetComponentInChildren<IMiyomiChokureiDataStore>(true);
	public IBotanEquipGhostDataStore BotanEquipGhostDataStore => this.GetComponentInChildren<IBotanEquipGhostDataStore>(true);
	public IKurehaIssenDataStore KurehaIssenDataStore => this.GetComponentInChildren<IKurehaIssenDataStore>(true);
	public IChiamoHeavenWingsDataStore ChiamoHeavenWingsDataStore => this.GetComponentInChildren<IChiamoHeavenWingsDataStore>(true);
	public ITsubakiInvideDataStore TsubakiInvideDataStore => this.GetComponentInChildren<ITsubakiInvideDataStore>(true);
	public IJoukaSlashDataStore JoukaSlashDataStore => this.GetComponentInChildren<IJoukaSlashDataStore>(true);
	public IMirokuThunderboltDataStore MirokuThunderboltDataStore => this.GetComponentInChildren<IMirokuThunderboltDataStore>(true);
	public IThrowSakuraMochiDataStore ThrowSakuraMochiDataStore => this.GetComponentInChildren<IThrowSakuraMochiDataStore>(true);
	public IWaterMelonLandMineDataStore WaterMelonLandMineDataStore => this.GetComponentInChildren<IWaterMelonLandMineDataStore>(true);
	public ISyncBattleItemObject SyncBattleItemObject => this.GetComponentInChildren<ISyncBattleItemObject>(true);
	public ICpuManager CpuManager => this.GetComponentInChildren<ICpuManager>(true);

	/// <summary>
	/// Runs before any Start of the scene, so the ids are set before the objects use them (CheckPointMlapi.Start).
	/// </summary>
	private void Awake()
	{
		var roots = this.gameObject.scene.GetRootGameObjects();
		T[] all<T>() => roots.SelectMany(r => r.GetComponentsInChildren<T>(true)).ToArray();

		var chargePoints = all<ChargePoint>();
		for (int i = 0; i < chargePoints.Length; i++) chargePoints[i].Id = i;
		this.ChargePoints = chargePoints;
		// ChaseGame.CheckPoint is an ICheckPoint too; the stage's check points are the CheckPointMlapi beside it.
		this.CheckPoints = all<CheckPointMlapi>();
		for (int i = 0; i < this.CheckPoints.Length; i++) this.CheckPoints[i].SetId = i;
		this.ItemBoxes = all<IItemBox>();
		for (int i = 0; i < this.ItemBoxes.Length; i++) this.ItemBoxes[i].BoxId = i;
		this.BigJumpPoints = all<IBigJumpPoint>();
		this.WarpPointParents = all<IWarpPointParent>();
		for (int i = 0; i < this.WarpPointParents.Length; i++)
		{
			this.WarpPointParents[i].Id = i;
			this.WarpPointParents[i].SetWarpPointMlapis();
		}
		this.SwitchedShutters = all<ISwitchedShutter>();
		for (int i = 0; i < this.SwitchedShutters.Length; i++) this.SwitchedShutters[i].Id = i;
		this.SyncSwitches = all<ISyncStageObjectAnimator>();
		for (int i = 0; i < this.SyncSwitches.Length; i++) this.SyncSwitches[i].Id = i;
		var areas = all<StageEffectArea>();
		for (int i = 0; i < areas.Length; i++) areas[i].Id = i;
		this.StageEffectAreas = areas;
		this.EscapeButton = all<IEscapeButton>().FirstOrDefault();
		this.TurnedGameObjectRoot = all<ITurnedGameObjectRoot>().FirstOrDefault();
		this.StageBoundData = all<IStageBoundData>().FirstOrDefault();

		// Each respawn point says whose it is, and so does each list by its points.
		var points = all<RespawnPoint>();
		this.ChaserRespawnTransformList = points.Where(p => p.GetUser == RespawnPoint.User.Chaser).Select(p => p.transform).ToList();
		this.GetterRespawnTransformList = points.Where(p => p.GetUser == RespawnPoint.User.Getter).Select(p => p.transform).ToList();
		var lists = all<RespawnPointList>();
		this.ChaserRespawnList = lists.FirstOrDefault(l => l.List.Any(s => s.point1.GetUser == RespawnPoint.User.Chaser));
		this.GetterRespawnList = lists.FirstOrDefault(l => l.List.Any(s => s.point1.GetUser == RespawnPoint.User.Getter));

		this.IsLoaded = true;
	}

	/// <summary>
	/// Shows the turned objects of the local player's role: the first (int)teamRole entries of the root are in
	/// their turn, so a Getter sees the first one's active objects and a Chaser its inactive ones.
	/// </summary>
	public void Change(GameConstants.Role teamRole)
	{
		this.TurnedGameObjectRoot?.ChangeTurn((int)teamRole);
	}
}
