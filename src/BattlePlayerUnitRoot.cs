/*
 * Creates one player unit per team member, then connects the game's data stores to those units for
 * the rest of the battle. CoGameMainDataStoreSetup must run first: it keeps the store reference,
 * subscribes handlers to many store and stage-object events, loads three prefabs, and places the
 * units in a ring on the ground. CreateName and the other public methods depend on that setup.
 * Trigger events arrive with a Collider, which unitsCollider maps to a unit before the call goes
 * on to a rule judgement or store. Store notifications arrive with an entry number and mostly
 * index the units array directly. onGameMainDataStoreDispose removes every subscription, and
 * Dispose together with ClearAsset frees the units and the loaded assets.
 */
using ChaseGame;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

/// <summary>
/// プレイヤー 管理者
/// プレイヤーの生成、破棄 などのライフサイクルを管理する。
/// </summary>
public class BattlePlayerUnitRoot : MonoBehaviour, IBattlePlayerUnitRoot, IDisposable
{
    /// <summary>
    /// Three addressable prefab references set in the inspector: the rigidbody player unit, the
    /// name plate used for other players, and the name plate used for the client's own player.
    /// CoGameMainDataStoreSetup loads all three, and CreateName instantiates the two name plates.
    /// </summary>
    [SerializeField] AssetReferenceGameObject FBattlePlayerUnitRbAsset = default;
    [SerializeField] AssetReferenceGameObject FPlayerCharaNameAsset = default;
    [SerializeField] AssetReferenceGameObject FYourPlayerCharaNameAsset = default;

    /// <summary>
    /// Allocated in setup with one slot per team member, and slot i receives the unit built with i.
    /// Many handlers index it with an entry number and no search, so that index must match the
    /// entry number. It is null before setup and after Dispose, which is why handlers test it
    /// before use.
    /// </summary>
    IBattlePlayerUnit[] units = null;
    /// <summary>
    /// These load operators stay alive after setup so that the loaded prefabs remain usable by
    /// CreateName. ClearAsset releases them.
    /// </summary>
    ContentsAssetLoadOperator<GameObject> aopUnitRb = null;
    ContentsAssetLoadOperator<GameObject> aopCharaName = null;
    ContentsAssetLoadOperator<GameObject> aopYourCharaName = null;
    GameObject activePlayer = null;
    /// <summary>
    /// Set at the start of setup and cleared in onGameMainDataStoreDispose after every handler has
    /// been removed. Most methods here dereference it without a check, so they need setup to have
    /// run and the store to still be live.
    /// </summary>
    IGameMainDataStores gameMainDataStores = null;
    /// <summary>
    /// Trigger callbacks receive no server flag, so the flag from the latest OnFixedUpdate is
    /// cached here. The big jump, warp point and Chokurei handlers read it. Until the first fixed
    /// step it stays false, and those handlers return early.
    /// </summary>
    bool _isServer = false;

    /// <summary>プレイヤーユニットの配列</summary>
    public IBattlePlayerUnit[] BattlePlayerUnits => units;

    /// <summary>
    /// Records, for each shutter, the unit whose name plate currently shows the shutter-switch
    /// prompt, or null when no plate does. onSwitchedShutterStateChange reads it to update that
    /// plate when the shutter changes state while the player stays still inside the trigger.
    /// Entries are set to null rather than removed, so ContainsKey can be true while the stored
    /// value is null.
    /// </summary>
    private Dictionary<ISwitchedShutter, IBattlePlayerUnit> shutterUnitMap
        = new Dictionary<ISwitchedShutter, IBattlePlayerUnit>();

    /// <summary>
    /// Each operator is released at most once and then set to null. Because of this, Dispose and
    /// OnDestroy can both call this method without releasing anything twice.
    /// </summary>
    void ClearAsset()
    {
        if (aopUnitRb != null)
        {
            aopUnitRb.Release();
            aopUnitRb = null;
        }
        if (aopCharaName != null)
        {
            aopCharaName.Release();
            aopCharaName = null;
        }
        if (aopYourCharaName != null)
        {
            aopYourCharaName.Release();
            aopYourCharaName = null;
        }
    }

    /// <summary>
    /// プレイヤー ユニット を得る。
    /// </summary>
    /// <param name="entryNumber">プレイヤーのエントリー番号</param>
    /// <returns>プレイヤーユニット</returns>
    public IBattlePlayerUnit BattlePlayerUnit(int entryNumber) => 0 <= entryNumber && entryNumber < units.Length ? units[entryNumber] : null;
    /// <summary>
    /// A negative client entry number returns null. Any other value indexes units with no bounds or
    /// null check, so this method needs setup to have finished.
    /// </summary>
    public IBattlePlayerUnit ClientBattlePlayerUnit()
    {
        int en = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        return en < 0 ? null : units[en];
    }

    void Awake()
    {
    }

    /// <summary>
    /// Passes Unity's late update on to each unit. The method does nothing before setup allocates
    /// the array, and it skips slots that are still null.
    /// </summary>
    private void LateUpdate()
    {
        if (units == null) return;

        foreach (var unit in units)
        {
            unit?.OnLateUpdate();
        }
    }

    /// <summary>
    /// An outside caller drives this method each fixed step and says whether this instance is the
    /// server. The flag is stored before the null check, so _isServer stays current even before the
    /// units exist.
    /// </summary>
    public void OnFixedUpdate(bool isServer)
    {
        _isServer = isServer;

        if (units == null) return;

        // Clearing the attack targets once per step, before any unit runs, means targets gathered
        // during this step's unit updates start from an empty set.
        gameMainDataStores.RuleJudgements.Attack.ClearTarget();

        foreach (var unit in units)
        {
            if (unit == null) continue;
            // The client entry number is passed along with the server flag, so each unit receives
            // both on every step.
            unit.OnFixedUpdate(isServer, gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber);
            // Any unit below y = -30 is logged as an error on every peer, but only the server
            // moves it back up.
            if (unit.GameObject.transform.position.y < -30f)
            {
                Debug.LogError($"落下 {unit.EntryNumber} : {unit.GameObject.transform.position}");
                if (isServer)
                {
                    Transform warpTransform;
                    // Chasers go to the first chaser respawn transform, and every other role goes
                    // to the first getter respawn transform. The lists are read at index 0, so the
                    // matching list must not be empty.
                    if (unit.TeamMember.Role == GameConstants.Role.Chaser)
                    {
                        warpTransform = gameMainDataStores.RespawnPositionStore.ChaserRespawnTransformList[0];
                    }
                    else
                    {
                        warpTransform = gameMainDataStores.RespawnPositionStore.GetterRespawnTransformList[0];
                    }
                    unit.RespawnWarp.SetPositionAndRotation(warpTransform);
                    // The velocity is cleared so the unit does not carry its falling speed into
                    // the new position.
                    unit.Rigidbody.velocity = Vector3.zero;
                }
            }
        }
    }

    /// <summary>
    /// A coroutine whose order matters. It stores the store reference, subscribes every handler,
    /// allocates the units array, starts the three asset loads, yields each operator, and only then
    /// instantiates the units. The returned enumerator must be run to the end before CreateName or
    /// any other method that touches units or the name plate prefabs.
    /// </summary>
    public IEnumerator CoGameMainDataStoreSetup(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;
        // Subscribing to OnDispose lets the store start the matching teardown in
        // onGameMainDataStoreDispose.
        gameMainDataStores.OnDispose += onGameMainDataStoreDispose;
        gameMainDataStores.RuleJudgements.DashGauge.OnChangeGaugeEnergy += onChangeGauge;
        // ShutterStore may report no switched shutters. A null collection is skipped here, and the
        // dispose path applies the same check.
        var shutters = gameMainDataStores.ShutterStore.SwitchedShutters;
        if (shutters != null)
        {
            foreach (var c in shutters)
            {
                c.OnTriggerExitPlayer += onSwitchedShutterTriggerExit;
                c.OnTriggerStayPlayer += onSwitchedShutterTriggerStay;
                c.OnStateChange += onSwitchedShutterStateChange;
                c.CloseShock.OnEnterPlayer += onEnterCloseShock;
            }
        }
        // Charge points report enter, stay and leave separately. All three handlers map the
        // collider to a unit before calling the charge point judgement.
        foreach (var a in gameMainDataStores.ChargePointStore.ChargePoints)
        {
            a.OnEnter += onEnterChargePoint;
            a.OnStay += onStayChargePoint;
            a.OnLeave += onLeaveChargePoint;
        }
        foreach (var a in gameMainDataStores.CheckPointStore.CheckPoints)
        {
            a.OnTriggerEnteredPlayer += onCheckPointEnter;
        }
        gameMainDataStores.CheckPointStore.OnChangeCheckPointCount += onChangeCheckPointCount;
        gameMainDataStores.MasterKeyStore.OnTeamIsFull += onTeamMasterKeyFull;
        gameMainDataStores.BigJumpPointStore.BigJump += onBigJump;
        foreach (var a in gameMainDataStores.BigJumpPointStore.BigJumpPoints)
        {
            a.OnTriggerEnteredPlayer += onBigJumpPointEnter;
        }
        // ExecWarp is the store's order to move a unit. The per-point trigger handlers below only
        // report contact to the store, and only on the server.
        gameMainDataStores.WarpPointMlapiStore.ExecWarp += execWarp;
        foreach (var w in gameMainDataStores.WarpPointMlapiStore.WarpPoints)
        {
            w.OnTriggerEnterPlayer += onWarpPointTriggerEnterPlayer;
            w.OnTriggerStayPlayer += onWarpPointTriggerStayPlayer;
            w.OnTriggerExitPlayer += onWarpPointTriggerExitPlayer;
        }
        gameMainDataStores.EscapeButtonStore.EscapeButton.OnTriggerEnteredPlayer += onEscapeButtonTriggerEnter;
        gameMainDataStores.EscapeButtonStore.OnEscapeEnter += onEscapeButtonEnter;
        gameMainDataStores.InvincibleTimeStore.OnChange += onChangeInvincible;
        gameMainDataStores.PhaseStore.OnChange += onChangePhase;
        gameMainDataStores.BattleTeamStore.OnDown += onDown;
        gameMainDataStores.BattleTeamStore.OnResetDown += onResetDown;
        gameMainDataStores.SkillDataStore.OnChange += onChangeSkillState;
        gameMainDataStores.SkillDataStore.OnChangeGauge += onChangeSkillGauge;
        // The Enki and Miyomi skill events are subscribed on nested objects of SkillDataStore.
        // These exact paths have to be repeated in onGameMainDataStoreDispose.
        gameMainDataStores.SkillDataStore.SkillEnki.OnCursed += onSkillEnkiCursed;

        gameMainDataStores.SkillDataStore.SkillMiyomiChokurei.OnSkillActivate += onSkillMiyomiChokureiEnter;
        gameMainDataStores.SkillDataStore.SkillMiyomiChokurei.OnSkillDeactivate += onSkillMiyomiChokureiExit;

        gameMainDataStores.SyncStageObjects.PineBombDataStore.OnTriggerEnteredBombPlayer += onPineBombTriggerEnteredPlayer;
        gameMainDataStores.SyncStageObjects.PineBombDataStore.OnTriggerEnteredBlastPlayer += onPineBombBlastTriggerEnteredPlayer;
        gameMainDataStores.SyncStageObjects.WaterMelonLandMineDataStore.OnTriggerEnteredPlayer += onWaterMelonLandMineTriggerEnteredPlayer;
        gameMainDataStores.SyncStageObjects.WaterMelonLandMineDataStore.OnAttacked += onAttackWaterMelonLandMine;
        gameMainDataStores.SyncStageObjects.WaterMelonLandMineDataStore.OnStay += onNearWaterMelonLandMine;
        gameMainDataStores.SyncStageObjects.KurehaIssenDataStore.OnTriggerEnteredPlayer += onKurehaIssenTriggerEnteredPlayer;
        gameMainDataStores.SyncStageObjects.BotanEquipGhostDataStore.OnTriggerEnteredPlayer += onBotanEquipGhostTriggerEnteredPlayer;

        // Skill-created areas and stage areas are subscribed to different handlers. Skill areas
        // involve an activating player and a team check, while stage areas have no actor.
        gameMainDataStores.StageEffectAreaDataStore.OnStartSkillAreaEffect += OnTriggerPlayerEnterSkillEffectArea;
        gameMainDataStores.StageEffectAreaDataStore.OnEndSkillAreaEffect += OnTriggerPlayerExitSkillEffectArea;
        gameMainDataStores.StageEffectAreaDataStore.OnStartStageAreaEffect += OnTriggerPlayerEnterStageEffectArea;
        gameMainDataStores.StageEffectAreaDataStore.OnEndStageAreaEffect += OnTriggerPlayerExitStageEffectArea;

        gameMainDataStores.AbilityDataStore.OnChangeEnableAbility += OnChangeEnableAbility;
        gameMainDataStores.AbilityDataStore.OnChangeAbilityPoint += OnChangeAbilityPoint;
        // SkillDataStore.OnChange has two subscribers. onChangeSkillState, added above, drives the
        // acting unit's visual effect. OnChangeSkillState applies buffs and assist points.
        gameMainDataStores.SkillDataStore.OnChange += OnChangeSkillState;
        gameMainDataStores.SkillDataStore.OnChangeTeamEffect += OnChangeSkillTeamEffect;
        gameMainDataStores.ItemDataStore.OnChangeEffect += OnChangeItemEffect;

        gameMainDataStores.ItemDataStore.OnTriggerEnteredPlayer += onPlayerOpenItemBox;

        gameMainDataStores.PlayerKeyPowerStore.OnChangingKeyPower += onChangePlayerKeyPower;
        gameMainDataStores.PlayerKeyPowerStore.OnGetKeyPower += onPlayerGetKeyPower;
        gameMainDataStores.PlayerKeyPowerStore.OnAutoCharging += onChangeAutoChargingState;
        gameMainDataStores.RuleJudgements.ClientDanger.OnClientDanger += onGetterDanger;
        gameMainDataStores.RuleJudgements.ClientDanger.OnTargetNear += onGetterNear;
        gameMainDataStores.RuleJudgements.SpeedrateMultiplayUpJudgement.OnChangeTeamBuffEffect += onChangeTeamBuff;
        gameMainDataStores.BattleBuffEffectStore.OnChangeCharacterControlBuff += OnChangeEnableCharacterControlBuff;
        gameMainDataStores.BattleBuffEffectStore.OnChangeCharacterAddMovePower += OnChangeEnableCharacterAddPower;


        // The number of units equals the length of the team member array. Entry numbers from 0 to
        // that length minus one are the valid indexes into units.
        var unitCount = gameMainDataStores.BattleTeamStore.Members.Length;
        Debug.Log($"{GetType()} create BattlePlayerUnits");
        // The array exists before the yields below, so while the assets load, units is non-null
        // and every slot is null. LateUpdate and OnFixedUpdate skip null slots during that window.
        units = new BattlePlayerUnit[unitCount];
        // The ring centre starts 5 units above the origin and is replaced by the position of an
        // EscapeButton when one is found in the scene.
        var posGoal = Vector3.up * 5f;
        var escapeButton = FindObjectOfType<EscapeButton>();
        if (escapeButton != null) posGoal = escapeButton.transform.position;

        // The unit prefab is loaded by its RuntimeKey, and the two name plate prefabs are passed
        // as asset references. All three loads start before the first yield.
        aopUnitRb = ContentsAssetLoader.LoadAssetsByKey<GameObject>(FBattlePlayerUnitRbAsset.RuntimeKey);
        aopCharaName = ContentsAssetLoader.LoadAssetsByKey<GameObject>(FPlayerCharaNameAsset);
        aopYourCharaName = ContentsAssetLoader.LoadAssetsByKey<GameObject>(FYourPlayerCharaNameAsset);

        yield return aopUnitRb;
        yield return aopCharaName;
        yield return aopYourCharaName;

        // Each iteration builds one unit, places it on a ring of radius 8 around posGoal, lifts it
        // above the ground, and gives it its team member.
        for (int en = 0; en < unitCount; en++)
        {
            var i = en;
            var unit = new BattlePlayerUnit(i);
            // The unit is instantiated under this object and then detached, so its GameObject
            // lives at the scene root and does not follow this object's transform.
            unit.GameObject = Instantiate(aopUnitRb.resource, transform);
            unit.GameObject.transform.SetParent(null);
            // The ring is divided evenly by unit count. With 4 units the angles are 0, 90, 180 and
            // 270 degrees, and at 90 degrees Vector3.right rotated about Y becomes (0, 0, -1),
            // which places that unit 8 units along negative Z from posGoal.
            var rot = 360f * i / units.Length;
            var radius = 8f;
            var pos = posGoal + Quaternion.Euler(0, rot, 0) * Vector3.right * radius;

            // A ray starts 2 units above the ring point and runs 10 units straight down. The mask
            // 1 << 9 limits hits to colliders on layer 9. RaycastAll does not sort its hits, so
            // the loop below picks the closest one.
            var hits = Physics.RaycastAll(pos + new Vector3(0, 2, 0), Vector3.down, 10f, 1 << 9);
            // When nothing is hit, the height falls back to posGoal's y.
            var hitPosition = posGoal;
            if (hits.Length != 0)
            {
                var nearest = float.MaxValue;
                foreach (var hit in hits)
                {
                    if (hit.distance < nearest)
                    {
                        nearest = hit.distance;
                        hitPosition = hit.point;
                    }
                }
            }
            // The unit spawns 5 units above the chosen surface. For example, a hit at y = 1.2
            // gives a spawn height of 6.2, while x and z stay on the ring.
            pos.y = hitPosition.y + 5f;
            // The rotation uses the same yaw as the ring angle, so each unit's facing matches its
            // angle around posGoal.
            unit.InitialPosition(pos, Quaternion.Euler(0, rot, 0));
            unit.TeamMember = gameMainDataStores.BattleTeamStore.Member(en);
            units[i] = unit;

            Debug.Log($"{GetType()} create BattlePlayerUnit[{en}]");
        }
    }

    /// <summary>
    /// Runs when the store raises OnDispose and removes every handler that setup added, in the same
    /// groupings. After it runs, gameMainDataStores and shutterUnitMap are null. Callers must
    /// therefore stop using OnFixedUpdate, CreateName and any other method that reads the store.
    /// </summary>
    private void onGameMainDataStoreDispose()
    {
        Debug.Log($"{GetType()} onGameMainDataStoreDispose()");
        foreach (var a in gameMainDataStores.ChargePointStore.ChargePoints)
        {
            a.OnEnter -= onEnterChargePoint;
            a.OnStay -= onStayChargePoint;
            a.OnLeave -= onLeaveChargePoint;
        }
        foreach (var a in gameMainDataStores.CheckPointStore.CheckPoints)
        {
            a.OnTriggerEnteredPlayer -= onCheckPointEnter;
        }
        gameMainDataStores.CheckPointStore.OnChangeCheckPointCount -= onChangeCheckPointCount;
        gameMainDataStores.MasterKeyStore.OnTeamIsFull -= onTeamMasterKeyFull;
        gameMainDataStores.BigJumpPointStore.BigJump -= onBigJump;
        foreach (var a in gameMainDataStores.BigJumpPointStore.BigJumpPoints)
        {
            a.OnTriggerEnteredPlayer -= onBigJumpPointEnter;
        }
        gameMainDataStores.WarpPointMlapiStore.ExecWarp -= execWarp;
        foreach (var w in gameMainDataStores.WarpPointMlapiStore.WarpPoints)
        {
            w.OnTriggerEnterPlayer -= onWarpPointTriggerEnterPlayer;
            w.OnTriggerStayPlayer -= onWarpPointTriggerStayPlayer;
            w.OnTriggerExitPlayer -= onWarpPointTriggerExitPlayer;
        }
        var shutters = gameMainDataStores.ShutterStore.SwitchedShutters;
        if (shutters != null)
        {
            foreach (var c in shutters)
            {
                c.OnTriggerExitPlayer -= onSwitchedShutterTriggerExit;
                c.OnTriggerStayPlayer -= onSwitchedShutterTriggerStay;
                c.OnStateChange -= onSwitchedShutterStateChange;
                c.CloseShock.OnEnterPlayer -= onEnterCloseShock;
            }
        }
        // The map is cleared and then dropped, so shutter handlers must no longer fire. That holds
        // because the shutter subscriptions were removed just above.
        shutterUnitMap.Clear();
        shutterUnitMap = null;
        gameMainDataStores.EscapeButtonStore.EscapeButton.OnTriggerEnteredPlayer -= onEscapeButtonTriggerEnter;
        gameMainDataStores.EscapeButtonStore.OnEscapeEnter -= onEscapeButtonEnter;
        gameMainDataStores.InvincibleTimeStore.OnChange -= onChangeInvincible;
        gameMainDataStores.PhaseStore.OnChange -= onChangePhase;
        gameMainDataStores.BattleTeamStore.OnDown -= onDown;
        gameMainDataStores.BattleTeamStore.OnResetDown -= onResetDown;
        gameMainDataStores.SkillDataStore.OnChange -= onChangeSkillState;
        gameMainDataStores.SkillDataStore.OnChangeGauge -= onChangeSkillGauge;
        gameMainDataStores.SkillDataStore.SkillEnki.OnCursed -= onSkillEnkiCursed;
        gameMainDataStores.SkillDataStore.SkillMiyomiChokurei.OnSkillActivate -= onSkillMiyomiChokureiEnter;
        gameMainDataStores.SkillDataStore.SkillMiyomiChokurei.OnSkillDeactivate -= onSkillMiyomiChokureiExit;

        gameMainDataStores.SyncStageObjects.PineBombDataStore.OnTriggerEnteredBombPlayer -= onPineBombTriggerEnteredPlayer;
        gameMainDataStores.SyncStageObjects.PineBombDataStore.OnTriggerEnteredBlastPlayer -= onPineBombBlastTriggerEnteredPlayer;
        gameMainDataStores.SyncStageObjects.WaterMelonLandMineDataStore.OnTriggerEnteredPlayer -= onWaterMelonLandMineTriggerEnteredPlayer;
        gameMainDataStores.SyncStageObjects.WaterMelonLandMineDataStore.OnAttacked -= onAttackWaterMelonLandMine;
        gameMainDataStores.SyncStageObjects.WaterMelonLandMineDataStore.OnStay -= onNearWaterMelonLandMine;
        gameMainDataStores.SyncStageObjects.KurehaIssenDataStore.OnTriggerEnteredPlayer -= onKurehaIssenTriggerEnteredPlayer;
        gameMainDataStores.SyncStageObjects.BotanEquipGhostDataStore.OnTriggerEnteredPlayer -= onBotanEquipGhostTriggerEnteredPlayer;

        gameMainDataStores.StageEffectAreaDataStore.OnStartSkillAreaEffect -= OnTriggerPlayerEnterSkillEffectArea;
        gameMainDataStores.StageEffectAreaDataStore.OnEndSkillAreaEffect -= OnTriggerPlayerExitSkillEffectArea;
        gameMainDataStores.StageEffectAreaDataStore.OnStartStageAreaEffect -= OnTriggerPlayerEnterStageEffectArea;
        gameMainDataStores.StageEffectAreaDataStore.OnEndStageAreaEffect -= OnTriggerPlayerExitStageEffectArea;

        gameMainDataStores.AbilityDataStore.OnChangeEnableAbility -= OnChangeEnableAbility;
        gameMainDataStores.AbilityDataStore.OnChangeAbilityPoint -= OnChangeAbilityPoint;
        gameMainDataStores.SkillDataStore.OnChange -= OnChangeSkillState;
        gameMainDataStores.SkillDataStore.OnChangeTeamEffect -= OnChangeSkillTeamEffect;
        gameMainDataStores.ItemDataStore.OnChangeEffect -= OnChangeItemEffect;

        gameMainDataStores.ItemDataStore.OnTriggerEnteredPlayer -= onPlayerOpenItemBox;

        gameMainDataStores.PlayerKeyPowerStore.OnChangingKeyPower -= onChangePlayerKeyPower;
        gameMainDataStores.PlayerKeyPowerStore.OnGetKeyPower -= onPlayerGetKeyPower;

        gameMainDataStores.PlayerKeyPowerStore.OnAutoCharging -= onChangeAutoChargingState;
        gameMainDataStores.RuleJudgements.ClientDanger.OnClientDanger -= onGetterDanger;
        gameMainDataStores.RuleJudgements.ClientDanger.OnTargetNear -= onGetterNear;
        gameMainDataStores.RuleJudgements.SpeedrateMultiplayUpJudgement.OnChangeTeamBuffEffect -= onChangeTeamBuff;
        gameMainDataStores.BattleBuffEffectStore.OnChangeCharacterControlBuff -= OnChangeEnableCharacterControlBuff;
        gameMainDataStores.BattleBuffEffectStore.OnChangeCharacterAddMovePower -= OnChangeEnableCharacterAddPower;
        // This handler is removed last, and only then is the reference dropped, because every line
        // above still reads gameMainDataStores.
        gameMainDataStores.OnDispose -= onGameMainDataStoreDispose;
        gameMainDataStores = null;
    }

    /// <summary>
    /// Disposes and clears each unit, then drops the array and releases the loaded assets. The loop
    /// calls Dispose on every slot without a null check, so it expects setup to have filled them
    /// all.
    /// </summary>
    public void Dispose()
    {
        Debug.Log($"{GetType()} Dispose()");
        if (units != null)
        {
            for (int i = 0; i < units.Length; i++)
            {
                units[i].Dispose();
                units[i] = null;
            }
            units = null;
        }
        ClearAsset();
    }

    /// <summary>
    /// Unity's destroy callback releases only the loaded assets. The units themselves are released
    /// only through Dispose.
    /// </summary>
    void OnDestroy()
    {
        ClearAsset();
    }

    /// <summary>
    /// Builds one name plate per unit, parented to that unit's GameObject so it moves with it. The
    /// client's own unit gets the "your" prefab, is flagged as a friend, and keeps its real name.
    /// The other units get the other prefab, a friend flag from IsFriend, and a name that may be
    /// hidden. This needs setup to have finished, because it uses both loaded prefabs and the
    /// store.
    /// </summary>
    public void CreateName(IBattlePlayerForUIDataStore iBPFUI)
    {
        foreach (var unit in units)
        {
            var bpfUI = iBPFUI.BattlePlayerForUI(unit.EntryNumber);
            if (bpfUI == null) Debug.LogError($"{GetType()} CreateName bpfUI == null en:{unit.EntryNumber}");
            if (unit.EntryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber)
            {
                var go = Instantiate(aopYourCharaName.resource, unit.GameObject.transform);
                if (bpfUI == null) Debug.LogError($"{GetType()} CreateName bpfUI == null en:{unit.EntryNumber}");
                if (unit == null) Debug.LogError($"{GetType()} CreateName unit == null en:{unit.EntryNumber}");
                unit.NamePlate = new BattlePlayerUnitNamePlate(unit.EntryNumber, go, true, bpfUI.PlayerName, gameMainDataStores);
            }
            else
            {
                var go = Instantiate(aopCharaName.resource, unit.GameObject.transform);

                if (bpfUI == null) Debug.LogError($"{GetType()} CreateName bpfUI == null en:{unit.EntryNumber}");
                if (unit == null) Debug.LogError($"{GetType()} CreateName unit == null en:{unit.EntryNumber}");
                if (gameMainDataStores == null) Debug.LogError($"{GetType()} CreateName gameMainDataStores == null en:{unit.EntryNumber}");
                if (gameMainDataStores.BattleTeamStore == null) Debug.LogError($"{GetType()} CreateName gameMainDataStores.BattleTeamStore == null en:{unit.EntryNumber}");

                string playerName = bpfUI.PlayerName;
                // When the user's customize setting hides battle member names, other players are
                // shown as プレーヤー followed by the entry number plus one, passed through
                // ConvertFullWidthChar. Entry 2, for example, produces the string "3" before
                // conversion. The client's own plate is not affected.
                if (ChaseGame.UserData.XrpcDataManager.Instance.UserCustomize.GetHideNameBattleMember())
                {
                    playerName = $"プレーヤー{TextMeshProUtility.ConvertFullWidthChar((bpfUI.EntryNumber + 1).ToString())}";
                }
                unit.NamePlate = new BattlePlayerUnitNamePlate(unit.EntryNumber, go, gameMainDataStores.BattleTeamStore.IsFriend(unit.EntryNumber), playerName, gameMainDataStores);
            }
        }
    }

    /// <summary>
    /// Finds the unit by its EntryNumber property rather than by array index, and updates that
    /// unit's dash gauge display when it has a name plate.
    /// </summary>
    void onChangeGauge(int entryNumber, float energy)
    {
        if (units != null)
        {
            var unit = units.FirstOrDefault(x => x != null && x.EntryNumber == entryNumber);
            if (unit != null)
            {
                unit.NamePlate?.OnChangeDashGauge(energy);
            }
        }
    }

    /// <summary>
    /// Colliders that belong to no unit are ignored. Otherwise the entry number and charge point id
    /// go to the charge point judgement.
    /// </summary>
    private void onEnterChargePoint(int chargePointId, Collider colPlayer)
    {
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;

        gameMainDataStores.RuleJudgements.ChargePoint.Enter(unit.EntryNumber, chargePointId);
    }

    private void onStayChargePoint(int chargePointId, Collider colPlayer)
    {
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;

        gameMainDataStores.RuleJudgements.ChargePoint.Stay(unit.EntryNumber, chargePointId);
    }

    /// <summary>
    /// Leave is called with only the entry number and not the charge point id. onDown uses the same
    /// call to force a downed player out.
    /// </summary>
    private void onLeaveChargePoint(int chargePointId, Collider colPlayer)
    {
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;

        gameMainDataStores.RuleJudgements.ChargePoint.Leave(unit.EntryNumber);
    }

    /// <summary>
    /// The judgement gets the checkpoint, the player's role and team, and a callback. It decides
    /// whether to run that callback, which records the check through CheckPointStore.ServerCheck.
    /// </summary>
    private void onCheckPointEnter(ICheckPoint cp, Collider colPlayer)
    {
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;
        gameMainDataStores.RuleJudgements.CheckPoint.Check(cp.CheckPointID, unit.EntryNumber,
            unit.TeamMember.Role, unit.TeamMember.Team, () =>
            {
                gameMainDataStores.CheckPointStore.ServerCheck(cp.CheckPointID, unit.EntryNumber);
            });
    }

    /// <summary>
    /// Only increases in the checkpoint count play the player's CheckPointGet feedback. Decreases
    /// pass through with no effect.
    /// </summary>
    private void onChangeCheckPointCount(int entryNumber, int count, bool isUp)
    {
        if (isUp)
        {
            if (units != null)
            {
                var unit = units[entryNumber];
                if (unit != null)
                {
                    var p = unit.Player;
                    if (p != null) p.CheckPointGet();
                }
            }
        }
    }

    /// <summary>
    /// Asks the checkpoint judgement to confirm a full team, passing a callback that marks all
    /// checkpoints as checked with the argument false.
    /// </summary>
    private void onTeamMasterKeyFull(BattleTeamDefs.EntryTeam team)
    {
        gameMainDataStores.RuleJudgements.CheckPoint.CheckFull(() =>
        {
            gameMainDataStores.CheckPointStore.ServerAllChecked(false);
        });
    }

    /// <summary>
    /// The contact is logged on every peer, but only the server maps the collider and hands the
    /// jump to the store.
    /// </summary>
    private void onBigJumpPointEnter(IBigJumpPoint iBJP, Collider colPlayer)
    {
        Debug.Log($"{GetType()} On BigJumpPoint Enter {colPlayer} sv:{_isServer}");
        if (!_isServer) return;
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;

        Debug.Log($"{GetType()} BigJump {unit.GameObject} {colPlayer}");
        gameMainDataStores.BigJumpPointStore.ServerCheck(unit.EntryNumber, iBJP);
    }

    /// <summary>
    /// The store raises this after ServerCheck accepts a jump. The unit's Player, when present,
    /// then performs it. The entry number indexes units directly.
    /// </summary>
    void onBigJump(int entryNumber)
    {
        Debug.Log($"{GetType()} Request BigJump {entryNumber}");
        if (units != null && units[entryNumber].Player != null)
        {
            units[entryNumber].Player?.RequestBigJump();
        }
    }

    /// <summary>
    /// Restores the unit to the Hito model, resets its state, and chooses the getter respawn point
    /// whose closest non-getter is farthest away. Suppose points A and B have closest non-getter
    /// squared distances of 25 and 100: B is chosen. With no non-getters, every distance stays at
    /// float.MaxValue, and the first point is kept.
    /// </summary>
    public void OnRespawn(int entryNumber)
    {
        Debug.Log($"{GetType()} OnRespawn:{entryNumber}");
        if (units == null) return;
        var unit = units[entryNumber];
        if (unit == null) return;
        unit.ChangeModelType(BattlePlayerUnitDefines.ModelType.Hito, true);
        unit.Player?.ResetState();

        var respawnList = gameMainDataStores.RespawnPositionStore.GetterRespawnTransformList;
        var bts = gameMainDataStores.BattleTeamStore;
        Transform useWarpTransform = respawnList[0];
        float max = float.MinValue;
        for (int i = 0; i < respawnList.Count; i++)
        {
            var rt = respawnList[i];
            var nearPlayerDistance = float.MaxValue;
            // The inner loop reads units[j] for each member index j, which depends on the units
            // array lining up with the member array.
            for (int j = 0; j < bts.Members.Length; j++)
            {
                var member = bts.Member(j);
                if (member.Role == GameConstants.Role.Getter) continue;
                // Squared distances avoid a square root and keep the same ordering, so comparing
                // them picks the same point as comparing real distances.
                var dis = (units[j].Rigidbody.position - rt.position).sqrMagnitude;
                if (dis < nearPlayerDistance) nearPlayerDistance = dis;
            }
            if (max < nearPlayerDistance)
            {
                max = nearPlayerDistance;
                useWarpTransform = rt;
            }
        }
        unit.RespawnWarp.SetPositionAndRotation(useWarpTransform);
    }

    /// <summary>
    /// Copies the flag to each unit. MatchMakeResultShow, CutScene and SpringBoneFrees all need
    /// setup to have filled every slot, because none of them skips null units.
    /// </summary>
    public void MatchMakeResultShow(bool enabled)
    {
        foreach (var unit in units)
        {
            unit.IsMatchMakeResultShow = enabled;
        }
    }

    public void CutScene(bool enabled)
    {
        Debug.Log($"{GetType()} enter CutScene:{enabled}");
        foreach (var unit in units)
        {
            unit.IsCutScene = enabled;
        }
        Debug.Log($"{GetType()} leave CutScene:{enabled}");
    }

    public void SpringBoneFrees(bool enabled)
    {
        foreach (var unit in units)
        {
            unit.IsSpringBoneFrees = enabled;
        }
    }

    /// <summary>
    /// The three warp point trigger handlers only act on the server. They map the collider to a
    /// unit and report enter, stay or exit to the warp store, which may later raise ExecWarp.
    /// </summary>
    private void onWarpPointTriggerEnterPlayer(IWarpPointMlapi iwp, Collider colPlayer)
    {
        if (!_isServer) return;
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;
        gameMainDataStores.WarpPointMlapiStore.WarpPointEnter(unit.EntryNumber, iwp);
    }

    private void onWarpPointTriggerStayPlayer(IWarpPointMlapi iwp, Collider colPlayer)
    {
        if (!_isServer) return;
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;
        gameMainDataStores.WarpPointMlapiStore.WarpPointStay(unit.EntryNumber, iwp);
    }

    private void onWarpPointTriggerExitPlayer(IWarpPointMlapi iwp, Collider colPlayer)
    {
        if (!_isServer) return;
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;

        gameMainDataStores.WarpPointMlapiStore.WarpPointExit(unit.EntryNumber, iwp);
    }

    /// <summary>
    /// Runs the shutter stay check on every stay callback. The switch prompt is shown only when the
    /// shutter is in the Show state and the player is a Getter. The map records that unit, or null,
    /// so later state changes update the right plate.
    /// </summary>
    private void onSwitchedShutterTriggerStay(ISwitchedShutter shutter, Collider colPlayer)
    {
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;
        gameMainDataStores.RuleJudgements.Shutter.StayCheck(unit.EntryNumber, shutter);
        var state = shutter.ShutterState;
        if (state == ISwitchedShutter.State.Show && unit.TeamMember.Role == GameConstants.Role.Getter)
        {
            unit.NamePlate?.OnShutterSwitchEnable(true);
            shutterUnitMap[shutter] = unit;
        }
        else
        {
            unit.NamePlate?.OnShutterSwitchEnable(false);
            shutterUnitMap[shutter] = null;
        }
    }

    /// <summary>
    /// Leaving the trigger hides the prompt and clears the remembered unit for this shutter,
    /// whichever unit it was.
    /// </summary>
    private void onSwitchedShutterTriggerExit(ISwitchedShutter shutter, Collider colPlayer)
    {
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;
        unit.NamePlate?.OnShutterSwitchEnable(false);
        shutterUnitMap[shutter] = null;
    }

    /// <summary>
    /// First refreshes the prompt of any unit remembered for this shutter, based on the new state.
    /// Then, if the state became Closed or Crashed, it notifies the player at closeEntryNumber.
    /// That number indexes units directly, so it must be a valid entry for those two states.
    /// </summary>
    private void onSwitchedShutterStateChange(ISwitchedShutter shutter,
        ISwitchedShutter.State before, ISwitchedShutter.State after, int closeEntryNumber)
    {
        if (shutterUnitMap.ContainsKey(shutter))
        {
            var unit = shutterUnitMap[shutter];
            if (unit != null)
            {
                if (after == ISwitchedShutter.State.Show)
                {
                    unit.NamePlate?.OnShutterSwitchEnable(true);
                    shutterUnitMap[shutter] = unit;
                }
                else
                {
                    unit.NamePlate?.OnShutterSwitchEnable(false);
                    shutterUnitMap[shutter] = null;
                }
            }
        }
        // Only Closed and Crashed produce close or destroy feedback. Any other state changes only
        // the prompt.
        if (after == ISwitchedShutter.State.Closed)
        {
            var unit = units[closeEntryNumber];
            if (unit != null && unit.Player != null)
            {
                unit.Player.OnCloseShutter();
            }
        }
        else if (after == ISwitchedShutter.State.Crashed)
        {
            var unit = units[closeEntryNumber];
            if (unit != null && unit.Player != null)
            {
                unit.Player.OnDestroyShutter();
            }
        }
    }

    /// <summary>
    /// The player who touched the shock is stunned only when CloseShockCheck accepts this pair.
    /// wakeupEntryNumber is passed to the stun as its first argument.
    /// </summary>
    private void onEnterCloseShock(int wakeupEntryNumber, Collider colPlayer)
    {
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;
        Debug.Log($"{GetType()} {unit.EntryNumber}");
        if (gameMainDataStores.RuleJudgements.Shutter.CloseShockCheck(wakeupEntryNumber, unit.EntryNumber))
        {
            gameMainDataStores.RuleJudgements.Stun.ShutterStun(wakeupEntryNumber, unit.EntryNumber);
        }
    }

    /// <summary>
    /// Moves the unit through WarpPointWarp, which is separate from the RespawnWarp used for falls,
    /// respawns and start points. Nothing happens before units exists.
    /// </summary>
    private void execWarp(int entryNumber, Transform warpTransform)
    {
        if (units != null)
            units[entryNumber].WarpPointWarp.SetPositionAndRotation(warpTransform);
    }

    /// <summary>
    /// Maps the collider to a unit and lets the escape judgement decide. The feedback comes later,
    /// through onEscapeButtonEnter.
    /// </summary>
    private void onEscapeButtonTriggerEnter(IEscapeButton eb, Collider colPlayer)
    {
        Debug.Log($"{GetType()} Fever Button {eb} {colPlayer}");
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;
        gameMainDataStores.RuleJudgements.EscapeJudgement.EnterCheck(unit.EntryNumber);
    }

    /// <summary>
    /// Plays the escape-button feedback on the unit at the entry number. Unlike most handlers here,
    /// it calls Player with no null check.
    /// </summary>
    void onEscapeButtonEnter(int entryNumber)
    {
        if (units == null) return;

        var unit = units[entryNumber];
        if (unit == null) return;
        unit.Player.OnEscapeButtonEnter();
    }

    /// <summary>
    /// The actor is found through the store's BattlePlayerUnitRoot by the bomb's acting entry
    /// number, and its team goes to the hit check. If the check passes, the bomb is ignited by id.
    /// </summary>
    private void onPineBombTriggerEnteredPlayer(IPineBomb pb, Collider colPlayer)
    {
        Debug.Log($"{GetType()} PineBomb OTEP {pb} {colPlayer}");
        var actor = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(pb.ActEntryNumber);
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;

        if (gameMainDataStores.RuleJudgements.SkillJudgement.PineBombJudgement.CheckHitBomb(unit.EntryNumber, actor.TeamMember.Team))
        {
            gameMainDataStores.SyncStageObjects.PineBombDataStore.IgniteBomb(pb.Id);
        }
    }
    /// <summary>
    /// If the stun judgement accepts the victim against the actor's team, the hit is counted for
    /// the actor first and the skill stun is applied after.
    /// </summary>
    private void onPineBombBlastTriggerEnteredPlayer(IPineBomb blast, Collider colPlayer)
    {
        Debug.Log($"{GetType()} PineBombBlast OTEP {blast} {colPlayer}");
        var actor = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(blast.ActEntryNumber);
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;
        var stun = gameMainDataStores.RuleJudgements.Stun;

        if (stun.CheckHit(unit.EntryNumber, actor.TeamMember.Team))
        {
            CountUpHitSKill(actor.EntryNumber, GameConstants.SkillType.PineBomb, unit.EntryNumber);
            stun.SkillStun(blast.ActEntryNumber, unit.EntryNumber, GameConstants.SkillType.PineBomb);
        }
    }

    /// <summary>
    /// A watermelon land mine can go off in three ways: a player entering it, an attack on it, or a
    /// nearby player whose input passes CheckBooting. Each path calls ActivateBlast with the mine's
    /// id.
    /// </summary>
    private void onWaterMelonLandMineTriggerEnteredPlayer(IWaterMelonLandMine wmLandMine, Collider colPlayer)
    {
        Debug.Log($"{GetType()} watermelonLandMine OTEP {wmLandMine} {colPlayer}");
        var actor = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(wmLandMine.ActEntryNumber);
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;

        if (gameMainDataStores.RuleJudgements.SkillJudgement.WaterMelonLandMineJudgement.CheckPlayerHit(unit.EntryNumber, actor.TeamMember.Team))
        {
            gameMainDataStores.SyncStageObjects.WaterMelonLandMineDataStore.ActivateBlast(wmLandMine.Id);
        }
    }

    void onAttackWaterMelonLandMine(IWaterMelonLandMine wmLandMine)
    {
        Debug.Log($"{GetType()} watermelonLandMine Attacked {wmLandMine}");
        if (gameMainDataStores.RuleJudgements.SkillJudgement.WaterMelonLandMineJudgement.CheckAttackHit())
        {
            gameMainDataStores.SyncStageObjects.WaterMelonLandMineDataStore.ActivateBlast(wmLandMine.Id);
        }
    }

    void onNearWaterMelonLandMine(IWaterMelonLandMine wmLandMine, Collider colPlayer)
    {
        var unit = unitsCollider(colPlayer);
        if (unit == null) return;
        if (gameMainDataStores.RuleJudgements.SkillJudgement.WaterMelonLandMineJudgement.CheckBooting(unit.SyncUseCase.ChaseBattleInput))
        {
            gameMainDataStores.SyncStageObjects.WaterMelonLandMineDataStore.ActivateBlast(wmLandMine.Id);
        }
    }

    /// <summary>
    /// Scans every unit for the activating entry number and keeps the last match. If none matches,
    /// actor stays null and is passed to MultiHitCheck as null.
    /// </summary>
    private void onBotanEquipGhostTriggerEnteredPlayer(IBotanEquipGhostEffect eqGhost, Collider colPlayer)
    {
        Debug.Log($"{GetType()} Botan Equip Ghost OTEP {eqGhost} {colPlayer}");

        //ボタンの装備霊効果範囲に対して、発動プレイヤーの情報をエントリーナンバから照合して取得する。
        IBattlePlayerUnit actor = null;
        foreach (var unit in units)
        {
            if (unit.EntryNumber == eqGhost.ActivatePlayerEntryNumber)
            {
                actor = unit;
            }
        }

        //LayerのターゲットがActorじゃないかどうかでチーム判定するため、対象プレイヤーの情報の取得方法はUnisonCurse系と同様。
        var unitchara = unitsCollider(colPlayer);
        if (unitchara == null)
        {
            Debug.LogError($"{GetType()} Target unit not found in Botan Unique Skill Range {eqGhost} {colPlayer}");
            return;
        }
        // Only a hit accepted by MultiHitCheck is counted for the ghost's activator.
        if (gameMainDataStores.RuleJudgements.Attack.MultiHitCheck(actor, unitchara))
        {
            CountUpHitSKill(eqGhost.ActivatePlayerEntryNumber, GameConstants.SkillType.EquipGhosts, unitchara.EntryNumber);
            Debug.Log($"{GetType()} Botan EquipGhost HitEnemy");
        }
    }

    /// <summary>
    /// クレハ一閃当たり判定
    /// </summary>
    /// <param name="issen">一閃インスタンス</param>
    /// <param name="colPlayer">衝突プレイヤー</param>
    /// <param name="effectType">効果種別</param>
    private void onKurehaIssenTriggerEnteredPlayer(IKurehaIssenManager issen, Collider colPlayer, GameConstants.SkillEffectType effectType)
    {
        Debug.Log($"{GetType()}Kureha Issen OTEP {issen} {colPlayer}");

        //一閃の効果範囲に対して、発動プレイヤーの情報をエントリーナンバから照合して取得する。
        IBattlePlayerUnit actor = null;
        foreach (var unit in units)
        {
            if (unit.EntryNumber == issen.ActEntryNumber)
            {
                actor = unit;
            }
        }

        //LayerのターゲットがActorじゃないかどうかでチーム判定するため、対象プレイヤーの情報の取得方法はUnisonCurse系と同様。
        var unitchara = unitsCollider(colPlayer);
        if (unitchara == null)
        {
            Debug.LogError($"{GetType()} Target unit not found in Kureha Unique Skill Range {issen} {colPlayer}");
            return;
        }

        switch (effectType)
        {
            case GameConstants.SkillEffectType.Attack:
                if (gameMainDataStores.RuleJudgements.Attack.MultiHitCheck(actor, unitchara))
                {
                    CountUpHitSKill(actor.EntryNumber, GameConstants.SkillType.KurehaIssen, unitchara.EntryNumber);
                    Debug.Log($"{GetType()} Kureha Issen critical HitEnemy");
                }
                break;
            case GameConstants.SkillEffectType.Confuse:
                IStunJudgement stun = gameMainDataStores.RuleJudgements.Stun;
                if (stun.CheckHit(unitchara.EntryNumber, actor.TeamMember.Team))
                {
                    CountUpHitSKill(actor.EntryNumber, GameConstants.SkillType.KurehaIssen, unitchara.EntryNumber);
                    stun.SkillStun(issen.ActEntryNumber, unitchara.EntryNumber, GameConstants.SkillType.KurehaIssen);
                    Debug.Log($"{GetType()} Kureha Issen nearHit Enemy");
                }
                break;
        }
    }

    /// <summary>
    /// Updates the invincible display on the unit's name plate, which may not exist yet.
    /// </summary>
    private void onChangeInvincible(int entryNumber, bool enabled)
    {
        if (units != null)
        {
            units[entryNumber].NamePlate?.OnChangeInvincible(enabled);
        }
    }

    /// <summary>
    /// Only the new phase is passed to each name plate. Null units and missing plates are skipped.
    /// </summary>
    private void onChangePhase(GameMainPhaseDefine.Phase bPhase, GameMainPhaseDefine.Phase aPhase)
    {
        foreach (var unit in units)
        {
            unit?.NamePlate?.ChangePhase(aPhase);
        }
    }

    /// <summary>
    /// Order of work: the client's own feedback first, chosen by its role; then an assist score for
    /// every unit; then cleanup on the downed target, which stops debuffs, resets area effects,
    /// marks its plate down, and forces it out of any charge point.
    /// </summary>
    private void onDown(int killerEntryNumber, int targetEntryNumber, int downRemain)
    {
        var unit = ClientBattlePlayerUnit();
        if (unit != null)
        {
            if (unit.TeamMember.Role == GameConstants.Role.Getter)
            {
                unit.Player?.OnPlayerDown(unit.EntryNumber == killerEntryNumber, downRemain);
            }
            else if (unit.TeamMember.Role == GameConstants.Role.Chaser)
            {
                unit.Player?.OnPlayerKill(unit.EntryNumber == killerEntryNumber, downRemain);
            }
        }

        // Every unit, killer and target included, gets whatever assist points
        // CalculateAssistKillPoint returns for this down.
        foreach (var playerUnit in units)
        {
            var multi = gameMainDataStores.RuleJudgements.AssistKillJudgement.CalculateAssistKillPoint(playerUnit.EntryNumber, killerEntryNumber, targetEntryNumber);
            gameMainDataStores.BattleTeamStore.ServerAddAssistKillCount(playerUnit.EntryNumber, multi);
        }

        gameMainDataStores.SkillDataStore.StopSkillDebuffEffect(targetEntryNumber);
        gameMainDataStores.StageEffectAreaDataStore.ResetEffect(killerEntryNumber, targetEntryNumber, downRemain);
        units[targetEntryNumber].NamePlate?.ChangeDown(true);
        gameMainDataStores.RuleJudgements.ChargePoint.Leave(targetEntryNumber);
    }

    private void onResetDown(int entryNumber)
    {
        units[entryNumber].NamePlate?.ChangeDown(false);
    }

    /// <summary>
    /// Only for the client's own unit, only when the store marks the gauge as full, and only while
    /// the unit uses the Oni model. Each gauge is compared with 100 using Mathf.Approximately. For
    /// example, gauge1 = 100 and gauge2 = 80 notify only Unique, and both at 100 notify Unique and
    /// Common together.
    /// </summary>
    private void onChangeSkillGauge(int entryNumber, float gauge1, float gauge2, bool isMax)
    {
        if (isMax && units != null && entryNumber == gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber)
        {
            var unit = units[entryNumber];
            if (unit.ModelType == BattlePlayerUnitDefines.ModelType.Oni)
            {
                var u = Mathf.Approximately(gauge1, 100f);
                var c = Mathf.Approximately(gauge2, 100f);

                if (u && c) unit.Player?.OnSkillGaugeMax(
                    new GameConstants.Skill[] { GameConstants.Skill.Unique, GameConstants.Skill.Common });
                else if (u) unit.Player?.OnSkillGaugeMax(new GameConstants.Skill[] { GameConstants.Skill.Unique });
                else if (c) unit.Player?.OnSkillGaugeMax(new GameConstants.Skill[] { GameConstants.Skill.Common });
            }
        }
    }

    /// <summary>
    /// Forwards the curse to the target's Player along with the actor's entry number and whether
    /// the curse starts or ends.
    /// </summary>
    void onSkillEnkiCursed(int actorEntryNumber, int targetEntryNumber, bool isActivate)
    {
        var targetChara = units[targetEntryNumber];
        if (targetChara.Player != null)
        {
            targetChara.Player.CursedSadako(actorEntryNumber, isActivate);
        }
    }

    /// <summary>
    /// Server only. When the Chokurei judgement accepts the player inside the skill, it clears the
    /// player's held item, stops key power charging, counts the hit for the actor, and activates
    /// the effect on the player with the actor's entry number.
    /// </summary>
    void onSkillMiyomiChokureiEnter(Collider col, int actEntryNumber, int skillLv)
    {
        if (!_isServer) return;
        var unit = unitsCollider(col);
        if (unit == null) return;
        if (gameMainDataStores.RuleJudgements.SkillJudgement.MiyomiChokureiJudgement.CheckHit(unit.EntryNumber))
        {
            gameMainDataStores.ItemDataStore.ResetPlayerPossessItem(unit.EntryNumber);
            gameMainDataStores.PlayerKeyPowerStore.ServerStopCharge(unit.EntryNumber);
            CountUpHitSKill(actEntryNumber, GameConstants.SkillType.Chokurei, unit.EntryNumber);
            unit.Player?.ActivateUniqueSkill003(actEntryNumber, true);
        }
    }

    /// <summary>
    /// Leaving deactivates the effect with -1 as the actor, with no judgement check.
    /// </summary>
    void onSkillMiyomiChokureiExit(Collider col)
    {
        if (!_isServer) return;
        var unit = unitsCollider(col);
        if (unit == null) return;
        unit.Player?.ActivateUniqueSkill003(-1, false);
    }

    /// <summary>
    /// The item box opens only when CheckIsPossessItem returns true for this player.
    /// </summary>
    void onPlayerOpenItemBox(IItemBox itemBox, Collider col)
    {
        var unit = unitsCollider(col);
        if (unit == null) return;
        if (gameMainDataStores.RuleJudgements.ItemJudgement.CheckIsPossessItem(unit.EntryNumber))
        {
            gameMainDataStores.ItemDataStore.ServerOpenItemBox(unit.EntryNumber, itemBox);
        }
    }

    /// <summary>
    /// キーパワー増減の通知
    /// </summary>
    private void onChangePlayerKeyPower(int entryNumber, int oldPower, int newPower)
    {
        // Pushes the new key power value to the unit's Player. The old value is not used, and
        // units without a Player are skipped.
        if (units != null)
        {
            var unit = units[entryNumber];
            if (unit == null || unit.Player == null) return;
            unit.Player?.SetKeyPower(newPower);
        }
    }

    /// <summary>
    /// キーパワー増減の通知
    /// </summary>
    private void onPlayerGetKeyPower(int entryNumber)
    {
        if (units != null)
        {
            var unit = units[entryNumber];
            if (unit == null || unit.Player == null) return;
            unit.Player?.OnGetKeyPower();
        }
    }

    /// <summary>
    /// Switches the unit's key power charging to automatic or cancels it. The entry number indexes
    /// units with no null check.
    /// </summary>
    void onChangeAutoChargingState(int entryNumber, bool enable)
    {
        if (units != null)
        {
            var unit = units[entryNumber];
            if (enable)
            {
                unit.SyncUseCase.KeyPowerCharge.TryAutoCharge();
            }
            else
            {
                unit.SyncUseCase.KeyPowerCharge.TryCancelAutoCharge();
            }
        }
    }

    /// <summary>
    /// The danger and near signals concern only the client's own unit. Both do nothing when there
    /// is no client unit or it has no Player.
    /// </summary>
    private void onGetterDanger(bool enable)
    {
        ClientBattlePlayerUnit()?.Player?.OnDanger(enable);
    }

    private void onGetterNear(bool enable)
    {
        ClientBattlePlayerUnit()?.Player?.OnNear(enable);
    }

    /// <summary>
    /// Every collider-based handler uses this lookup to turn a Collider into a unit by matching
    /// each unit's CurrentCollider. It returns null before setup or when no unit matches, and those
    /// handlers treat null as an early return.
    /// </summary>
    private IBattlePlayerUnit unitsCollider(Collider colPlayer)
    {
        if (units == null) return null;

        return units.FirstOrDefault(u => u != null && u.CurrentCollider == colPlayer);
    }

    /// <summary>
    /// サーバーのみで実行してください。
    /// チームの役割を交代する
    /// </summary>
    /// <param name="bts">状態管理</param>
    public void ServerChangeTeamRole(BattleTeamStore bts)
    {
        // Walks the member array and maps Getters to the Hito model and every other role to Oni.
        // Each change uses transition animation, and each Player state is reset. BattlePlayerUnit
        // returns null outside the units range, so the member count and the unit count must match.
        for (int i = 0; i < bts.Members.Length; i++)
        {
            var member = bts.Member(i);
            var unit = BattlePlayerUnit(i);
            BattlePlayerUnitDefines.ModelType modelType = member.Role == GameConstants.Role.Getter ?
                BattlePlayerUnitDefines.ModelType.Hito : BattlePlayerUnitDefines.ModelType.Oni;
            unit.ChangeModelType(modelType, true);
            unit.Player?.ResetState();
        }
    }

    /// <summary>
    /// Acts only when the unit has a Player. The character's master data row is looked up by
    /// CharaId, so a row for that id must exist.
    /// </summary>
    public void ServerChangeLobbyRole(int entryNumber, GameConstants.Role role)
    {
        var unit = BattlePlayerUnit(entryNumber);
        if (unit.Player != null)
        {
            BattlePlayerUnitDefines.ModelType modelType = role == GameConstants.Role.Getter ?
                BattlePlayerUnitDefines.ModelType.Hito : BattlePlayerUnitDefines.ModelType.Oni;
            CharaDataParam charaDataParam = MasterDataManager.GetInstance().CharaData.param.Find(_item => _item.charaID == unit.CharaId);

            // The default is false. It becomes true only when the row says emotes for the target
            // model are unavailable. Example: a character without Oni emotes switching to Oni
            // passes true to ChangeModelType.
            bool transitionAnimation = false;
            // 鬼のみVOが未実装なので未実装キャラで鬼の場合はアニメーションせずに切り替える
            if (!charaDataParam.isAvailableOniEmote && modelType == BattlePlayerUnitDefines.ModelType.Oni)
            {
                transitionAnimation = true;
            }
            if (!charaDataParam.isAvailableHitoEmote && modelType == BattlePlayerUnitDefines.ModelType.Hito)
            {
                transitionAnimation = true;
            }
            unit.ChangeModelType(modelType, transitionAnimation);
        }
    }

    /// <summary>
    /// Moves each unit i through RespawnWarp to the transform of GetRespawnPoint(i). The store must
    /// therefore supply a point for every index below the unit count.
    /// </summary>
    public void WarpToStartPoint()
    {
        Debug.Log($"{GetType()} Warp to StartPoint");
        if (units == null) return;
        for (int i = 0; i < units.Length; i++)
        {
            var unit = units[i];
            unit.RespawnWarp.SetPositionAndRotation(gameMainDataStores.RespawnPositionStore.GetRespawnPoint(i).transform);
        }
    }

    /// <summary>
    /// Has no effect when there is no client entry. Otherwise the client's Player targets the unit
    /// at the entry number that the respawn store pairs with the client.
    /// </summary>
    public void SetClientTarget()
    {
        int clientEntryNumber = gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        if (clientEntryNumber < 0) return;
        var cUnit = units[clientEntryNumber];
        var tUnit = units[gameMainDataStores.RespawnPositionStore.GetTargetEntryNumber(clientEntryNumber)];
        cUnit.Player.SetTarget(tUnit);
    }

    /// <summary>
    /// Returns true only if every unit sits within 0.03 of some respawn point in the list for its
    /// role. The test compares squared distances against 0.0009, so an offset of 0.02 gives 0.0004
    /// and passes. Any miss stops the loop with false, and false is also returned when units is
    /// null.
    /// </summary>
    public bool CheckWarpStartPoint()
    {
        bool result = true;
        var chaserRespawnList = gameMainDataStores.RespawnPositionStore.ChaserRespawnTransformList;
        var getterRespawnList = gameMainDataStores.RespawnPositionStore.GetterRespawnTransformList;

        if (units == null) return false;
        for (int i = 0; i < units.Length; i++)
        {
            var unit = units[i];
            var respawnList = unit.TeamMember.Role == GameConstants.Role.Getter ? getterRespawnList : chaserRespawnList;
            bool hit = false;
            foreach (var rt in respawnList)
            {
                if (0.03f * 0.03f >= (unit.Rigidbody.position - rt.position).sqrMagnitude)
                {
                    hit = true;
                    break;
                }
            }
            if (!hit)
            {
                result = false;
                break;
            }
        }
        Debug.Log($"{GetType()} CheckWarpStartPoint result {result}");
        return result;
    }

    /// <summary>
    /// Enabling requests the selection state on each Player. Disabling clears each pending state
    /// request and then resets the state.
    /// </summary>
    public void PlayerAlign(bool enabled)
    {
        foreach (var unit in units)
        {
            if (enabled)
            {
                unit.Player?.RequestSelect();
            }
            else
            {
                unit.Player?.StateBehaviour.Request.ClearRequest();
                unit.Player?.ResetState();
            }
        }
    }

    /// <summary>
    /// Moves one unit to a given transform through RespawnWarp. Nothing happens before units
    /// exists.
    /// </summary>
    public void WarpToMatchMakePosition(int entryNumber, Transform targetTransform)
    {
        if (units != null)
            units[entryNumber].RespawnWarp.SetPositionAndRotation(targetTransform);
    }

    /// <summary>
    /// The charging flag goes to both the unit's Player and its name plate, and each of the two is
    /// skipped when it is missing.
    /// </summary>
    public void KeyPowerCharging(int entryNumber, bool isCharging)
    {
        if (units != null && units[entryNumber] != null)
        {
            if (units[entryNumber].Player != null)
            {
                units[entryNumber].Player.KeyPowerCharging(isCharging);
            }
            units[entryNumber].NamePlate?.OnChargeStatus(isCharging);
        }
    }

    /// <summary>
    /// Plays the role-change reaction: units on the Getter role request Disap, and all other roles
    /// request Yay.
    /// </summary>
    public void OnRoleChangeAnimation()
    {
        foreach (var unit in units)
        {
            if (unit.TeamMember.Role == GameConstants.Role.Getter)
            {
                unit.Player?.RequestDisap();
            }
            else
            {
                unit.Player?.RequestYay();
            }
        }
    }

    /// <summary>
    /// スキルヒット数計上
    /// </summary>
    /// <param name="entryNumber">アタッカー</param>
    /// <param name="type">スキル種別</param>
    /// <param name="targetEntryNumber">ターゲッター</param>
    void CountUpHitSKill(int entryNumber, GameConstants.SkillType type, int targetEntryNumber = -1)
    {
        // Every skill hit counted here goes into the result store. targetEntryNumber defaults to
        // -1 when a caller passes no victim.
        gameMainDataStores.ResultInfoStore.CountHitSkill(entryNumber, type, targetEntryNumber);
    }

    /// <summary>
    /// TeamBuffを仕様開始する
    /// </summary>
    void onChangeTeamBuff(int entryNumber, float rate)
    {
        // Forwards the team buff rate to the unit's Player only when the array, the unit and its
        // Player all exist.
        if (units != null && units[entryNumber] != null && units[entryNumber].Player != null)
        {
            units[entryNumber].Player.OnChangeEnableTeamBuff(entryNumber, rate);
        }
    }

    void onChangeSkillState(int aID, int actEntryNum, SkillDataParam param, int skillLevel, bool enable)
    {
        // The bounds check ignores an invalid acting entry number. Otherwise the unit's visual
        // skill effect is switched on or off at the given level.
        if (0 <= actEntryNum && actEntryNum < units.Length)
        {
            units[actEntryNum].ActivateSkillEffect(param, skillLevel, enable);
        }
    }

    /// <summary>
    /// OnChangeEnableAbility, OnChangeAbilityPoint, OnChangeSkillTeamEffect and OnChangeItemEffect
    /// pass store events straight to BattleBuffEffectStore, so buff logic lives there and not in
    /// this object.
    /// </summary>
    void OnChangeEnableAbility(int actor, int target, IAbilityDataSet param, bool enable)
    {
        gameMainDataStores.BattleBuffEffectStore.ApplyAbilityEffect(actor, target, param, enable);
    }

    void OnChangeAbilityPoint(int actor, IAbilityDataSet param)
    {
        gameMainDataStores.BattleBuffEffectStore.UpdateAbilityEffect(actor, param);
    }

    /// <summary>
    /// Always applies the skill buff. Only when the skill turns on does it record the active skill
    /// for assist judgement and add the boot-skill assist points to the target entry.
    /// </summary>
    void OnChangeSkillState(int aID, int target, SkillDataParam param, int skillLevel, bool enable)
    {
        gameMainDataStores.BattleBuffEffectStore.ApplySkillEffect(aID, target, param, skillLevel, enable);
        if (enable)
        {
            gameMainDataStores.RuleJudgements.AssistKillJudgement.SetActivateingSkill(target, param.SkillType);
            var multi = gameMainDataStores.RuleJudgements.AssistKillJudgement.CalculateBootSkillAssistPoint(target, param.SkillType);
            gameMainDataStores.BattleTeamStore.ServerAddAssistKillCount(target, multi);
        }
    }

    void OnChangeSkillTeamEffect(int actor, int target, SkillDataParam param, int skillLevel, bool enable)
    {
        gameMainDataStores.BattleBuffEffectStore.ApplySkillTeamEffect(actor, target, param, skillLevel, enable);
    }

    void OnChangeItemEffect(int entryNumber, int itemId, bool enable)
    {
        gameMainDataStores.BattleBuffEffectStore.ApplyItemEffect(entryNumber, itemId, enable);
    }

    /// <summary>
    /// Skips units that are missing or have no Player. Confuse stuns with -1 as the actor because a
    /// stage area has none, and ForceHiJump requests a normal jump. The buff is applied for every
    /// effect type, and the staging effect plays only when the area asks for it.
    /// </summary>
    void OnTriggerPlayerEnterStageEffectArea(int entryNumber, IStageEffectArea area)
    {
        var unit = units.FirstOrDefault(x => x != null && x.EntryNumber == entryNumber);
        if (unit == null || unit.Player == null)
        {
            return;
        }

        switch (area.EffectType)
        {
            case GameConstants.AreaEffectType.Confuse:
                gameMainDataStores.RuleJudgements.Stun.Stun(-1, unit.EntryNumber, area.EffectVal);
                break;
            case GameConstants.AreaEffectType.ForceHiJump:
                unit.Player?.RequestNormalJump();
                break;
        }

        gameMainDataStores.BattleBuffEffectStore.ApplyAreaEffect(entryNumber, area, true);
        if (area.IsPlayStagingEffect)
        {
            unit.Player?.PlayEnterAreaEffect(area.EffectType);
        }
    }

    /// <summary>
    /// Removes the stage area buff for a known unit. No Player is needed here.
    /// </summary>
    void OnTriggerPlayerExitStageEffectArea(int entryNumber, IStageEffectArea area)
    {
        var unit = units.FirstOrDefault(x => x != null && x.EntryNumber == entryNumber);
        if (unit == null)
        {
            return;
        }
        gameMainDataStores.BattleBuffEffectStore.ApplyAreaEffect(entryNumber, area, false);
    }

    /// <summary>
    /// Both the activator and the target must be found, or an error is logged and nothing is
    /// applied. The hit counting below depends on the effect type, but the area buff is applied
    /// whenever both units exist.
    /// </summary>
    void OnTriggerPlayerEnterSkillEffectArea(int entryNumber, ISkillEffectArea area)
    {
        //スキルエリアに対して、発動プレイヤーの情報をエントリーナンバから照合して取得する。
        var actor = units.FirstOrDefault(x => x != null && x.EntryNumber == area.ActivatePlayerEntryNumber);
        if (actor == null)
        {
            Debug.LogError($"{GetType()} act unit not found in {area.EffectType}");
            return;
        }

        //LayerのターゲットがActorじゃないかどうかでチーム判定するため、対象プレイヤーの情報の取得方法はUnisonCurse系と同様。
        var unit = units.FirstOrDefault(x => x != null && x.EntryNumber == entryNumber);
        if (unit == null)
        {
            Debug.LogError($"{GetType()} Target unit not found in {area.EffectType}");
            return;
        }

        // Teams are compared directly, so the hit effect below plays on any target whose team
        // differs from the activator's, even when no hit was counted.
        bool isEnemy = unit.TeamMember.Team != actor.TeamMember.Team;
        bool isCountUp = false;
        switch (area.EffectType)
        {
            case GameConstants.AreaEffectType.Attack:
                if (gameMainDataStores.RuleJudgements.Attack.MultiHitCheck(actor, unit))
                {
                    isCountUp = true;
                    Debug.Log($"{GetType()} {area.SkillType} {area.EffectType}");
                }
                break;
            case GameConstants.AreaEffectType.Confuse:
                IStunJudgement stun = gameMainDataStores.RuleJudgements.Stun;
                if (stun.CheckHit(unit.EntryNumber, actor.TeamMember.Team))
                {
                    isCountUp = true;
                    // The stun duration here comes from area.EffectValues.x, while stage areas
                    // pass EffectVal.
                    stun.Stun(area.ActivatePlayerEntryNumber, unit.EntryNumber, area.EffectValues.x);
                    Debug.Log($"{GetType()} {area.SkillType} {area.EffectType}");
                }
                break;
        }

        // The buff uses the activator's entry number as its source and is applied whether or not
        // the switch above counted a hit.
        gameMainDataStores.BattleBuffEffectStore.ApplyAreaEffect(area.ActivatePlayerEntryNumber, entryNumber, area, true);

        if (isCountUp)
        {
            CountUpHitSKill(actor.EntryNumber, area.SkillType, unit.EntryNumber);
        }

        //発動者（Actor）ではなくヒットしたプレイヤー（Unit）に対してエフェクト再生
        if (isEnemy) unit.Player.PlaySkillHitEffect(area.SkillType);
    }

    /// <summary>
    /// A missing unit is only logged, not treated as an error. Otherwise the skill area buff is
    /// removed and the exit effect plays on the unit's Player.
    /// </summary>
    void OnTriggerPlayerExitSkillEffectArea(int entryNumber, ISkillEffectArea area)
    {
        var unit = units.FirstOrDefault(x => x != null && x.EntryNumber == entryNumber);
        if (unit == null)
        {
            Debug.Log($"{GetType()} Target unit not found in {area.EffectType}");
            return;
        }
        gameMainDataStores.BattleBuffEffectStore.ApplyAreaEffect(area.ActivatePlayerEntryNumber, entryNumber, area, false);
        unit.Player.PlayEffectExitSkillArea(area.EffectType);
    }

    /// <summary>
    /// Control buffs and added movement power reach the unit through two RenewEffect overloads, one
    /// taking a float and one a Vector3. Units are found by EntryNumber, and unknown targets are
    /// ignored.
    /// </summary>
    void OnChangeEnableCharacterControlBuff(BattleBuffConstants.BuffSource source,
        BattleBuffConstants.EffectCharacterControlType type, int target, float val)
    {
        units.FirstOrDefault(x => x != null && x.EntryNumber == target)?.RenewEffect(source, type, val);
    }

    void OnChangeEnableCharacterAddPower(BattleBuffConstants.BuffSource source,
        BattleBuffConstants.EffectCharacterControlType type, int target, Vector3 val)
    {
        units.FirstOrDefault(x => x != null && x.EntryNumber == target)?.RenewEffect(source, type, val);
    }
}
