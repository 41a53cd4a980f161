/*
 * Wraps one player's GameObject in a battle. It caches the object's physics components and a
 * cloned collider material, and routes the ChasePlayer's hit callbacks to rule checks that depend
 * on the game phase. Each physics step, OnFixedUpdate advances the player. On clients it
 * reconciles the local state with server data in ResultApply by state sequence number. It then
 * applies pending warps, drives the Rigidbody, sizes the collider, sets its friction and, on the
 * server, adds up the run distance. OnLateUpdate then moves the visible model onto the body pose,
 * hiding its renderers while physics is invalid, during cut scenes or when out of bounds. Buff
 * methods feed a fall limit, extra gravity and a directional force into ConstantForce and the
 * movement step.
 */
using System;
using System.Linq;
using UnityEngine;
using ChaseGame.BattleBuffConstants;

public class BattlePlayerUnit : IBattlePlayerUnit, IDisposable
{
    private GameObject gameObject = null;

    /// <summary>
    /// The child capsule on the "Player" layer, found when GameObject is assigned; ChangeModelType
    /// always resets CurrentCollider back to it.
    /// </summary>
    private CapsuleCollider normalCollider = null;

    private ChasePlayer chasePlayer = null;

    /// <summary>
    /// Written only through IsCutScene; OnLateUpdate treats it like invalid physics and hides the
    /// model.
    /// </summary>
    private bool _isCutScene = false;
    
    /// <summary>
    /// Dirty flag so that OnLateUpdate pushes the spring bone freeze setting to the active model
    /// once per assignment rather than every frame.
    /// </summary>
    private bool isChangedSpringBoneFrees = false;

    private bool isSpringBoneFrees = false;

    public int EntryNumber { get; private set; }

    public GameObject GameObject
    {
        get => gameObject;
        // Assigning null drops the cached components, the result objects and Player. A non-null
        // object has its components read again. Either way CurrentCollider ends up as the normal
        // collider.
        set
        {
            gameObject = value;
            if (gameObject == null)
            {
                Rigidbody = null;
                ConstantForce = null;
                ChaseCharaBody = null;
                normalCollider = null;
                Effect = null;
                // Going through the Player setter unsubscribes the three hit callbacks from the
                // old ChasePlayer.
                Player = null;
                SyncUseCase = null;
                Result = null;
                ResultApply = null;
                TeamMember = null;
            }
            else
            {
                var rigidbody = gameObject.GetComponent<Rigidbody>();
                Rigidbody = rigidbody;

                var con = gameObject.GetComponent<ConstantForce>();
                ConstantForce = con;

                // The body wrapper is built on the same Rigidbody, so OnLateUpdate reads the
                // simulated pose through ChaseCharaBody.
                var chaseCharaBody = new ChaseCharaBodyRb(rigidbody);
                ChaseCharaBody = chaseCharaBody;

                var colliders = gameObject.GetComponentsInChildren<CapsuleCollider>();
                var normalLayer = LayerMask.NameToLayer("Player");
                // First throws InvalidOperationException when no child capsule collider sits on
                // the "Player" layer, so the object must contain one.
                normalCollider = colliders.First(col => col.gameObject.layer == normalLayer);
                // Instantiate gives this unit its own copy of the material, which OnFixedUpdate
                // rewrites every step for friction.
                normalCollider.material = GameObject.Instantiate<PhysicMaterial>(normalCollider.material);

                var effect = gameObject.GetComponentInChildren<BattlePlayerUnitEffect>();
                Effect = effect;

                var item = gameObject.GetComponentInChildren<PlayerCharaItem>();
                Item = item;
            }
            CurrentCollider = normalCollider;
        }
    }

    public BattlePlayerUnitNamePlate NamePlate { get; set; }

    public Rigidbody Rigidbody { get; private set; }

    public ConstantForce ConstantForce { get; private set;}

    public IChaseCharaBody ChaseCharaBody { get; private set; }

    public CapsuleCollider CurrentCollider { get; private set;}

    public BattlePlayerUnitEffect Effect{ get; private set; }

    public PlayerCharaItem Item {get;private set;}

    public ChasePlayer Player
    {
        get { return chasePlayer; }
        // Moves the three hit callbacks from the old ChasePlayer to the new one, so only the
        // current player calls into this unit; assigning null only detaches.
        set
        {
            if (chasePlayer != null)
            {
                chasePlayer.HitPlayerFunc -= SingleAttackHitCheck;
                chasePlayer.HitShutterFunc -= HitShutterCheck;
                chasePlayer.HitBreakableObjectFunc -= HitBreakableObjectCheck;
            }
            chasePlayer = value;
            if (chasePlayer != null)
            {
                chasePlayer.HitPlayerFunc += SingleAttackHitCheck;
                chasePlayer.HitShutterFunc += HitShutterCheck;
                chasePlayer.HitBreakableObjectFunc += HitBreakableObjectCheck;
            }
        }
    }

    public int CharaId { get; set; }

    public IBattlePlayerUnitUseCase SyncUseCase { get; set; }
    public BattlePlayerUnitResult Result { get; set; }
    public BattlePlayerUnitResult ResultApply { get; set; }

    public IGameMainDataStores GameMainDataStores { get; set; }

    public IPlayerSpeedRate SpeedRate { get; set; }
    public IPlayerDash Dash { get; set; }
    public IPlayerSkillUseCase PlayerSkill { get; set; }
    public PlayerSkill006 PlayerSkill006 { get; set; }
    public IPlayerAbilityUseCase PlayerAbility { get; set; }
    public IPlayerItemUseCase PlayerItem { get; set; }
    public IPlayerKeyPowerChargeUseCase KeyPowerCharge { get; set; }
    public BattlePlayerUnitRunDistance RunDistance { get; set; }

    /// <summary>
    /// The three warp requests are polled in OnFixedUpdate while physics is valid; each pending
    /// warp is consumed once by WarpMySelf.
    /// </summary>
    public BattlePlayerUnitWarp RespawnWarp
    {
        get;
        private set;
    } = new BattlePlayerUnitWarp();

    public BattlePlayerUnitWarp WarpPointWarp
    {
        get;
        private set;
    } = new BattlePlayerUnitWarp();

    public BattlePlayerUnitWarpBySkill SkillWarp
    {
        get;
        private set;
    } = new BattlePlayerUnitWarpBySkill();

    /// <summary>
    /// The entry number is compared with the client's entry number in OnFixedUpdate and passed to
    /// the rule checks and warp stores.
    /// </summary>
    public BattlePlayerUnit(int num)
    {
        this.EntryNumber = num;
    }

    /// <summary>
    /// Disposes the name plate, skill and ability use cases and drops the other references.
    /// Clearing GameObject goes through its setter, which also clears TeamMember.
    /// </summary>
    public void Dispose()
    {
        if (NamePlate != null)
        {
            NamePlate.Dispose();
            NamePlate = null;
        }

        Rigidbody = null;
        ChaseCharaBody = null;
        normalCollider = null;
        CurrentCollider = null;
        Effect = null;
        Item = null;
        // Assigning null through the setter unsubscribes the hit callbacks from the current
        // ChasePlayer.
        Player = null;
        SyncUseCase = null;
        Result = null;
        ResultApply = null;
        GameMainDataStores = null;

        if (GameObject != null)
        {
            GameObject = null;
        }

        SpeedRate = null;
        Dash = null;

        if (PlayerSkill != null)
        {
            PlayerSkill.Dispose();
            PlayerSkill = null;
        }

        PlayerSkill006 = null;

        if (PlayerAbility != null)
        {
            PlayerAbility.Dispose();
            PlayerAbility = null;
        }

        PlayerItem = null;
        KeyPowerCharge = null;
        RunDistance = null;
    }

    public IBattleTeamMember TeamMember { get; set; }

    /// <summary>
    /// Holds the enum default, Hito, until a ChangeModelType call gets past its checks.
    /// </summary>
    private BattlePlayerUnitDefines.ModelType lastModelType { get; set; }

    public BattlePlayerUnitDefines.ModelType ModelType
    {
        get { return lastModelType; }
    }

    public bool IsCpu { get; set; }

    public bool IsMatchMakeResultShow { get; set; }

    /// <summary>
    /// マップ範囲外にいる
    /// </summary>
    public bool IsOutSide { get; set; }

    /// <summary>
    /// Places the unit and makes its body kinematic. posPrev is reset so the placement is not
    /// counted as running. warped = 1 is decremented to 0 in the next OnFixedUpdate, so the server
    /// counts that step as a warp rather than as run distance.
    /// </summary>
    public void InitialPosition(Vector3 position, Quaternion rotation)
    {
        GameObject.transform.SetPositionAndRotation(position, rotation);
        posPrev = position;
        Rigidbody.position = position;
        Rigidbody.rotation = rotation;
        Rigidbody.isKinematic = true;
        warped = 1;
    }
    
    /// <summary>
    /// Returns early without a Player, or when the type is unchanged and isForce is false. Any
    /// value other than Hito or Oni throws ArgumentException before lastModelType changes, so a
    /// failed call leaves the recorded type as it was.
    /// </summary>
    public void ChangeModelType(BattlePlayerUnitDefines.ModelType newType, bool resetState, bool isForce=false)
    {
        if (Player == null)
        {
            return;
        }

        if (!isForce && lastModelType == newType)
        {
            return;
        }

        CurrentCollider = normalCollider;

        switch (newType)
        {
            case BattlePlayerUnitDefines.ModelType.Hito:
                Player.ChangeHito(resetState);
                break;
            case BattlePlayerUnitDefines.ModelType.Oni:
                Player.ChangeOni(resetState);
                break;
            default:
                throw new ArgumentException();
        }

        NamePlate?.NameGameObject.SetActive(true);
        lastModelType = newType;
    }

    public bool IsCutScene { set { _isCutScene = value; } }

    /// <summary>
    /// Every set, even to the same value, marks the flag dirty so the next OnLateUpdate applies it
    /// again.
    /// </summary>
    public bool IsSpringBoneFrees
    {
        get
        {
            return isSpringBoneFrees;
        }
        set
        {
            isChangedSpringBoneFrees = true;
            this.isSpringBoneFrees = value;
        }
    }

    /// <summary>
    /// Countdown set to 1 by InitialPosition and to 2 by a warp. OnFixedUpdate decrements it while
    /// it is at least 0, and the server counts a warp on the step it reaches 0; it then stays at
    /// -1.
    /// </summary>
    private int warped = 0;

    /// <summary>
    /// The server adds horizontal travel here; clients copy RunDistance.Distance back into it.
    /// </summary>
    private float totalRunLength = 0;

    /// <summary>
    /// Rigidbody position at the end of the previous counted step; the reference point for run
    /// distance.
    /// </summary>
    private Vector3 posPrev;

    private string messageCache = "";
    /// <summary>
    /// Logs only when the text differs from the last logged one, so a desync message repeated each
    /// step appears once. It reads Player, which OnFixedUpdate has already checked.
    /// </summary>
    private void cachedMessageLog(string mes)
    {
        if (messageCache.CompareTo(mes) != 0)
        {
            messageCache = mes;
            if (Player.Logger != null)
            {
                Player.Logger?.Log(mes);
            }
            else
            {
                UnityEngine.Debug.Log(mes);
            }
        }
    }

    // ChaseRigidbodyTest.FixedUpdateから移動
    public void OnFixedUpdate(bool isServer, int clientEntryNumber)
    {
        // Without a Player, the collider is switched off and the body is frozen at its transform
        // pose, so it neither collides nor drifts.
        if (Player == null)
        {
            if (CurrentCollider != null)
            {
                CurrentCollider.enabled = false;
            }

            if (Rigidbody != null)
            {
                Rigidbody.isKinematic = true;
                Rigidbody.position = Rigidbody.transform.position;
                Rigidbody.rotation = Rigidbody.transform.rotation;
            }
            return;
        }

        // Result holds this unit's own movement data, and ResultApply holds server data with its
        // own SetCount; clients read ResultApply below.
        BattlePlayerUnitResult result = Result;
        if (result == null)
        {
            return;
        }
        BattlePlayerUnitResult applyResult = ResultApply;

        var rb = Rigidbody;
        if (rb == null)
        {
            return;
        }

        var collider = CurrentCollider;
        if (collider == null)
        {
            return;
        }

        // The player advances before reconciliation, so the state hash compared below is already
        // this step's.
        Player.Update(UnityEngine.Time.fixedDeltaTime);

        // 操作状態の更新
        StateBehaviourControllerChasePlayer stateBehaviour = Player.StateBehaviour;

        // applied means the body snaps to the server position this step. syncd means server data
        // arrived; without a snap, that data causes a half-way blend.
        bool applied = false;
        bool syncd = false;

        if (isServer)
        {
            // The server is authoritative, so its own sequence number is the synced one.
            syncedSequenceNumber = result.stateSequenceNumber;
        }
        else
        {
            // SetCount above 0 means server data arrived since the last step; both counts are
            // cleared near the end of this method.
            if (applyResult.SetCount > 0)
            {
                syncd = true;
                bool isSelf = EntryNumber == clientEntryNumber;
                bool isEqual = false;
                // For other players, isEqual is true when the server state differs from the local
                // one, so the server state is pushed; their position is always snapped.
                if (!isSelf)
                {
                    // 他の人のステートはそのまま反映する
                    isEqual = result.stateNumber != applyResult.stateNumber;
                    syncedSequenceNumber = applyResult.stateSequenceNumber;
                    applied = true;
                }
                else
                {
                    // The client's sequence number is ahead of the server's. The server state is
                    // adopted if it is the same animation, or if the current state's
                    // GetAnimePriority value is lower than the server state's. It is also adopted
                    // if the server number has passed syncedSequenceNumber, or after waiting more
                    // than 1 second. Otherwise local prediction stays.
                    if (applyResult.stateSequenceNumber < result.stateSequenceNumber)
                    {
                        applied = true;
                        isEqual = EqualsAnimationHash(stateBehaviour.CurrentHash, applyResult.stateNumber, result.emoteId, applyResult.emoteId);
                        if (!isEqual)
                        {
                            int lv = PlayerCharaStateKey.GetAnimePriority(stateBehaviour.CurrentHash);
                            int sv = PlayerCharaStateKey.GetAnimePriority(applyResult.stateNumber);
                            if (lv < sv)
                            {
                                isEqual = true;
                            }
                        }
                        if (!isEqual)
                        {
                            if (applyResult.stateSequenceNumber > syncedSequenceNumber)
                            {
                                // 時間軸に沿ってサーバーの方が進んでいるなら以降は問答無用でサーバーのを反映する
                                isEqual = true;
                                Player.Logger?.Log($"同期済みシーケンス番号よりサーバーが進んでいるのでサーバーに合わせる {applyResult.stateSequenceNumber}/{PlayerCharaStateKey.FullPathHash2Name(applyResult.stateNumber)} {result.stateSequenceNumber}/{PlayerCharaStateKey.FullPathHash2Name(result.stateNumber)} {syncedSequenceNumber}");
                            }
                        }
                        if (!isEqual)
                        {
                            // At a 0.02 s fixed step, about 50 unreconciled steps pass before the
                            // timeout forces the server state.
                            seqSyncWaitTimer += UnityEngine.Time.fixedDeltaTime;
                            if (seqSyncWaitTimer > 1.0f)
                            {
                                Player.Logger?.Log($"同期タイムアウト {applyResult.stateSequenceNumber}/{PlayerCharaStateKey.FullPathHash2Name(applyResult.stateNumber)} {result.stateSequenceNumber}/{PlayerCharaStateKey.FullPathHash2Name(result.stateNumber)} {syncedSequenceNumber} timer:{seqSyncWaitTimer}");
                                isEqual = true;
                            }
                        }

                        var cmes = $"クライアントが先行している en:{EntryNumber} {applyResult.stateSequenceNumber}/{PlayerCharaStateKey.FullPathHash2Name(applyResult.stateNumber)} {result.stateSequenceNumber}/{PlayerCharaStateKey.FullPathHash2Name(result.stateNumber)} {isEqual} {syncedSequenceNumber}";
                        cachedMessageLog(cmes);

                        // サーバーのステートの方が先行しているからサーバーの方に合わせて上げる
                        if (isEqual)
                        {
                            syncedSequenceNumber = applyResult.stateSequenceNumber;
                        }
                    }
                    else if (applyResult.stateSequenceNumber == result.stateSequenceNumber)
                    {
                        // 同じ場合はStateHashを反映する
                        isEqual = !this.EqualsAnimationHash(stateBehaviour.CurrentHash, applyResult.stateNumber, result.emoteId, applyResult.emoteId);
                        syncedSequenceNumber = applyResult.stateSequenceNumber;
                        // Here isEqual is inverted: it is true when the animations differ. A
                        // mismatch at the same sequence number therefore forces the server state
                        // and a snap, while a match keeps the local prediction.
                        applied = isEqual;
                        seqSyncWaitTimer = 0;
                    }
                    else
                    {
                        // The server is ahead of the client, so both its state and its position
                        // are taken.
                        isEqual = true;
                        applied = true;
                        var cmes = $"サーバーが先行した en:{EntryNumber} {applyResult.stateSequenceNumber}/{PlayerCharaStateKey.FullPathHash2Name(applyResult.stateNumber)} {result.stateSequenceNumber}/{PlayerCharaStateKey.FullPathHash2Name(result.stateNumber)} {syncedSequenceNumber}";
                        cachedMessageLog(cmes);
                        syncedSequenceNumber = applyResult.stateSequenceNumber;
                    }
                }

                // ステートを調整
                if (isEqual)
                {
                    // 自分でもサーバーへ送信したり、サーバーのを受信したりしてるでの、自分のEmoteIdとサーバーで見てきたEmoteIdは、違う事があります。
                    // なので下のように、サーバーから受信したEmoteIdを使用するようにしています。
                    SyncUseCase.SyncStateChange?.Invoke(applyResult.stateNumber, applyResult.emoteId, applyResult.stateSequenceNumber);
                    seqSyncWaitTimer = 0;
                }

                // NOTE: クライアントとサーバーではFixedUpdateが正確に同期ができていない事を考慮
                // 前回反映した位置情報とサーバーから受け取ったFixedUpdateのタイミングでの位置情報が乖離していたら位置情報をリセットする
                // 位置情報はリセットしないと、オンラインゲームにおける一般的なゲージがたまっていく現象が起こり始める
                var thresholdSqrMagnitudeToForceApply = 100.0f;
                // The threshold is a squared distance, so a gap over 10 units forces a snap; a
                // 12-unit gap gives 144, which is over 100.
                if ((rb.position - applyResult.AppliedPosition).sqrMagnitude > thresholdSqrMagnitudeToForceApply)
                {
                    applied = true;
                }

                result.SetUpdateResult(applyResult);
            }
        }

        // With invalid physics the unit neither collides nor simulates. Clients still copy the
        // server position, velocity and rotation whenever new data arrived.
        if (result.IsPhysicsInvalid)
        {
            collider.enabled = false;
            rb.isKinematic = true;

            if (!isServer)
            {
                // クライアント側は即時反映
                if (applyResult.SetCount > 0)
                {
                    rb.position = applyResult.AppliedPosition;
                    result.AppliedPosition = applyResult.AppliedPosition;
                    BodyApplyerLocalRb.Move(rb, applyResult.velocity, applyResult.rotation, null);
                }
            }
        }
        else
        {
            collider.enabled = true;
            rb.isKinematic = false;

            // Warps are applied in the order warp point, skill, respawn. If several are pending in
            // one step, each later one overwrites the transform, so respawn wins. Only the
            // warp-point warp notifies the store on the server side.
            WarpMySelf(WarpPointWarp, rb, isRespawn:false, true);
            WarpMySelf(SkillWarp, rb, isRespawn:false,false);
            WarpMySelf(RespawnWarp, rb, isRespawn:true, false);

            float run = 0;

            // サーバー側とクライアントの自分の操作アバター側は、快適環境を目指しているだけなので計算情報を適用
            if (isServer)
            {
                // The server moves the body with its own computed velocity, limited by the fall
                // value from buffs.
                BodyApplyerLocalRb.Move(rb, result.velocity, result.rotation, fallVelocityMin);
                run = result.run;
            }
            else
            {
                // While the match-making result is shown, the body is stopped instead of following
                // server data.
                if (IsMatchMakeResultShow)
                {
                    BodyApplyerLocalRb.Stop(rb);
                }
                else
                {
                    // Without a snap, fresh server data pulls the body half way: a local x of 0
                    // and a server x of 4 give x = 2. Only this path passes the fall limit to
                    // Move.
                    if (applied)
                    {
                        rb.position = applyResult.AppliedPosition;
                        result.AppliedPosition = applyResult.AppliedPosition;
                        BodyApplyerLocalRb.Move(rb, applyResult.velocity, applyResult.rotation, null);
                    }
                    else
                    {
                        if(syncd)
                        {
                            var wpos = (rb.position + applyResult.AppliedPosition)*0.5f;
                            rb.position = wpos;
                            result.AppliedPosition = wpos;
                        }
                        BodyApplyerLocalRb.Move(rb, applyResult.velocity, applyResult.rotation, fallVelocityMin);
                    }

                    run = applyResult.run;

                    // NOTE: ミニマップで座標位置を更新
                    this.GameMainDataStores.WarpPointMlapiStore.ClientWarped(this.EntryNumber);
                }
            }

            // Collider height follows the result, and its center is set to half the height so the
            // capsule's bottom stays at the transform origin; a height of 1.6 gives center.y 0.8.
            var height = result.height;
            collider.height = height;

            var col = collider;
            var center = col.center;
            center.y = height * 0.5f;
            col.center = center;

            // ジャンプ中は常に与えられている重力量を無視して滑らないように調整
            var isJump = false;
            // Any of the three jump states counts as jumping for the friction choice below.
            if (Player.StateBehaviour.CurrentHash == PlayerCharaStateKey.STATE_HASH_JUMP ||
                Player.StateBehaviour.CurrentHash == PlayerCharaStateKey.STATE_HASH_HIJUMP ||
                Player.StateBehaviour.CurrentHash == PlayerCharaStateKey.STATE_HASH_BIGJUMP)
            {
                isJump = true;
            }

            var rayHeightGap = 0.3f;
            bool hitObj = false;
            {
                // The ray starts 0.3 above the collider's transform and reaches 0.7, so ground up
                // to 0.4 below the origin counts as a hit.
                var rayStart = collider.transform.position + new Vector3(0f, rayHeightGap, 0f);
                var rayLength = 0.7f;
                hitObj = Physics.Raycast(rayStart, Vector3.down, out var hitInfo, rayLength, 512);
            }
            // Friction is 0 while running (run above float.Epsilon), jumping or without ground
            // under the unit. Standing on ground gives friction 1 with Maximum combine, so the
            // unit does not slide while idle.
            var isSlippery = ((run > float.Epsilon) || isJump || !hitObj);

            collider.material.staticFriction = isSlippery ? 0f : 1f;
            collider.material.dynamicFriction = isSlippery ? 0f : 1f;
            collider.material.frictionCombine = isSlippery ? PhysicMaterialCombine.Average : PhysicMaterialCombine.Maximum;
            
            stateBehaviour.ForceChangeStateParamRun(run);
        }

        // Clearing both counts means the next step treats only data that arrived in between as
        // new.
        result.ClearSetCount();
        applyResult.ClearSetCount();

        // Stops at -1, so after a warp has been counted the branch below keeps adding distance.
        if (warped >= 0)
        {
            warped--;
        }

        // 走行距離
        {
            if (isServer)
            {
                // The step where the countdown reaches 0 counts a warp and adds no distance for
                // that jump.
                if (warped == 0)
                {
                    RunDistance.WarpCount++;
                }
                else
                {
                    // Distance is added only in Normal, OverTime and SuddenDeath; any other phase
                    // returns before posPrev is updated.
                    var cur = GameMainDataStores.PhaseStore.Phase;
                    switch (cur)
                    {
                        case GameMainPhaseDefine.Phase.Normal:
                        case GameMainPhaseDefine.Phase.OverTime:
                        case GameMainPhaseDefine.Phase.SuddenDeath:
                            {
                                // Only horizontal movement counts. Distance is the floor of the
                                // running total, so a total of 3.7 gives 3.
                                var diff = posPrev - rb.position;
                                diff.y = 0;
                                var d = diff.magnitude;
                                if (d > float.Epsilon)
                                {
                                    totalRunLength += d;
                                    RunDistance.Distance = Mathf.FloorToInt(totalRunLength);
                                }
                            }
                            break;
                        default:
                            return;
                    }
                }
            }
            else
            {
                // Clients mirror the synced distance, so their own total follows the server's.
                totalRunLength = RunDistance.Distance;
            }
        }

        posPrev = rb.position;
    }

    /// <summary>
    /// Last server sequence number this client has aligned with; the client-ahead case compares
    /// ResultApply against it.
    /// </summary>
    int syncedSequenceNumber = 0;

    /// <summary>
    /// Seconds spent with the client ahead and not reconciled; it resets whenever the server state
    /// is adopted or the numbers match.
    /// </summary>
    float seqSyncWaitTimer = 0;

    /// <summary>
    /// Optional fall limit set by the SET_FALL_VELOCITY_MIN ability; null means no limit is passed
    /// to Move.
    /// </summary>
    float? fallVelocityMin=null;

    /// <summary>
    /// Two one-shot emote states, or two loop emote states, compare by emote id, so EMOTE1 against
    /// EMOTE2 with equal ids counts as the same animation. A one-shot against a loop, or any other
    /// pair, compares raw hashes.
    /// </summary>
    private bool EqualsAnimationHash(int hash1, int hash2, int emoteId1, int emoteId2)
    {
        // ステートがそれぞれの同じエモートにあたる場合はそれらのエモート毎に比較する
        // 例：2種類ともemote1である場合は、emoteIdが1つが同じであれば同一アニメーションとする
        if (hash1 == PlayerCharaStateKey.STATE_HASH_EMOTE1 ||
            hash1 == PlayerCharaStateKey.STATE_HASH_EMOTE2)
        {
            if (hash2 == PlayerCharaStateKey.STATE_HASH_EMOTE1 ||
                hash2 == PlayerCharaStateKey.STATE_HASH_EMOTE2)
            {
                return emoteId1 == emoteId2;
            }
        }
        if (hash1 == PlayerCharaStateKey.STATE_HASH_EMOTE1_LOOP ||
            hash1 == PlayerCharaStateKey.STATE_HASH_EMOTE2_LOOP)
        {
            if (hash2 == PlayerCharaStateKey.STATE_HASH_EMOTE1_LOOP ||
                hash2 == PlayerCharaStateKey.STATE_HASH_EMOTE2_LOOP)
            {
                return emoteId1 == emoteId2;
            }
        }
        return hash1 == hash2;
    }

    // ChaseRigidbodyTest.LateUpdateから移動
    public void OnLateUpdate()
    {
        // Returns unless Result, Player, its active model and the body all exist.
        if (Result == null)
        {
            return;
        }

        if (Player == null)
        {
            return;
        }

        if (Player.ActiveModel == null)
        {
            return;
        }

        if (ChaseCharaBody == null)
        {
            return;
        }

        // Applies a pending spring bone change to whichever model is active now.
        if (isChangedSpringBoneFrees)
        {
            isChangedSpringBoneFrees = false;
            CharacterModels.SetSpringBoneFreeze(Player.ActiveModel, isSpringBoneFrees);
        }

        // While physics is invalid or a cut scene runs, the model still follows the body but is
        // hidden. hide makes only the first hidden frame disable the renderers and log.
        if (Result.IsPhysicsInvalid || _isCutScene)
        {
            Player.ActiveModel.transform.SetPositionAndRotation(ChaseCharaBody.position, ChaseCharaBody.rotation);
            Player.UpdatePos();

            if (!hide)
            {
                if (Player.ActiveModel == Player.OniModel)
                {
                    Player.CharacterModels.SetOniRendererEnabled(false);
                }
                else
                {
                    Player.CharacterModels.SetHitoRendererEnabled(false);
                }
            }

            // ゲーム開始カット等で画面上にいるがキャラの表示が無い場合の原因調査用ログ
            if (!hide)
            {
                // timestamp is when the model last became visible again. A hide within 1000 ms of
                // that is logged as a warning, and later ones as plain logs. Before any
                // reappearance, timestamp holds DateTime's default, so the plain log is used.
                var diffTime = DateTime.UtcNow-timestamp;
                if (diffTime.TotalMilliseconds < 1000)
                {
                    Player.Logger?.LogWarning("player", $"hide {diffTime.TotalMilliseconds} {Result.IsPhysicsInvalid} {_isCutScene}");
                    Debug.LogWarning($"hide {diffTime.TotalMilliseconds} {Result.IsPhysicsInvalid} {_isCutScene}");
                }
                else
                {
                    Player.Logger?.Log($"hide {diffTime.TotalMilliseconds} {Result.IsPhysicsInvalid} {_isCutScene}");
                    Debug.Log($"hide {diffTime.TotalMilliseconds} {Result.IsPhysicsInvalid} {_isCutScene}");
                }
            }

            hide = true;
            return;
        }
        else
        {
            // Out of bounds, the unit is hidden and pinned at y = -10 under the body's x and z,
            // with its constant force cleared. The renderers are disabled every frame this lasts.
            if (IsOutSide)
            {
                if (Player.ActiveModel == Player.OniModel)
                {
                    Player.CharacterModels.SetOniRendererEnabled(false);
                }
                else
                {
                    Player.CharacterModels.SetHitoRendererEnabled(false);
                }

                ConstantForce.force = Vector3.zero; // プレイヤーが穴に落ちたとき敵側が高速移動するバグを修正

                var pos = new Vector3(ChaseCharaBody.position.x, -10f, ChaseCharaBody.position.z);
                var rot = ChaseCharaBody.rotation;
                
                gameObject.transform.SetPositionAndRotation(pos, rot);

                Player.ActiveModel.transform.SetPositionAndRotation(pos, rot);

                // posPrev and the body move with the pin, so the pinning itself adds no run
                // distance.
                posPrev = pos;
                Rigidbody.position = pos;
                Rigidbody.rotation = rot;

                NamePlate.ChangeDown(true);
                // hide is left false here, so the re-enable block below does not run because of
                // this state.
                hide = false;
                return;
            }

            Player.ActiveModel.transform.SetPositionAndRotation(ChaseCharaBody.position, ChaseCharaBody.rotation);
            Player.UpdatePos();
        }

        // Leaving the hidden state enables the active model's renderers once and stamps the time
        // read by the hide log.
        if (hide)
        {
            if (Player.ActiveModel == Player.OniModel)
            {
                Player.CharacterModels.SetOniRendererEnabled(true);
            }
            else
            {
                Player.CharacterModels.SetHitoRendererEnabled(true);
            }
        }

        if (hide)
        {
            timestamp = DateTime.UtcNow;
        }
        hide = false;
    }

    /// <summary>
    /// True while the model is hidden for invalid physics or a cut scene.
    /// </summary>
    bool hide = false;

    DateTime timestamp;

    /// <summary>
    /// In play phases the rule judge decides the hit. In the two match-making phases, a hit on
    /// another unit only plays an effect and a sound and still returns false. Any other phase
    /// returns false.
    /// </summary>
    private bool SingleAttackHitCheck(BattlePlayerUnit target)
    {
        var cur = GameMainDataStores.PhaseStore.Phase;
        switch (cur)
        {
            case GameMainPhaseDefine.Phase.Normal:
            case GameMainPhaseDefine.Phase.OverTime:
            case GameMainPhaseDefine.Phase.SuddenDeath:
                return GameMainDataStores.RuleJudgements.Attack.SingleHitCheck(this, target);
            default:
                break;
        }

        if (cur == GameMainPhaseDefine.Phase.MatchMaking ||
            cur == GameMainPhaseDefine.Phase.MatchTeamMaking)
        {

            if (target != this)
            {
                Vector3 p1 = this.Rigidbody.position;
                Vector3 p2 = target.Rigidbody.position;
                Vector3 diff = p1 - p2;
                diff.y = 0f;
                diff.Normalize();
                float d = 0.3f;
                // The effect sits 0.3 from the target toward this unit, at 0.6 above this unit's
                // height; with equal x and z, Normalize yields zero and the effect lands on the
                // target.
                Vector3 effectPos = p2 + diff * d;
                effectPos.y = this.Rigidbody.position.y + 0.6f;
                var effect = GameObject.FindObjectOfType<PlayerHitEffect>();
                effect?.Fire(effectPos);
                // The sound plays only when a hit effect object exists in the scene.
                if (effect != null) UJKAudio.Play3DSfx("SFX_BTL_DAMAGE1", effect.gameObject);
            }
        }
        return false;
    }

    /// <summary>
    /// Play phases and both match-making phases consult the shutter rule and log its answer; any
    /// other phase returns false.
    /// </summary>
    private bool HitShutterCheck(ISwitchedShutter shutter)
    {
        var cur = GameMainDataStores.PhaseStore.Phase;
        switch (cur)
        {
            case GameMainPhaseDefine.Phase.Normal:
            case GameMainPhaseDefine.Phase.OverTime:
            case GameMainPhaseDefine.Phase.SuddenDeath:
                {
                    var r = GameMainDataStores.RuleJudgements.Shutter.AttackCheck(EntryNumber, shutter);

                    Debug.Log($"{GetType()} en:{EntryNumber} HitShutterCheck:{shutter.Id} r:{r}");
                    return r;
                }
            default:
                break;
        }

        if (cur == GameMainPhaseDefine.Phase.MatchMaking ||
            cur == GameMainPhaseDefine.Phase.MatchTeamMaking)
        {
            var r = GameMainDataStores.RuleJudgements.Shutter.AttackCheck(EntryNumber, shutter);

            Debug.Log($"{GetType()} en:{EntryNumber} HitShutterCheck:{shutter.Id} r:{r}");
            return r;
        }
        return false;
    }

    /// <summary>
    /// Same phase gating as the shutter check, but through the breakable object rule.
    /// </summary>
    private bool HitBreakableObjectCheck(IBreakableObject breakableObject)
    {
        var cur = GameMainDataStores.PhaseStore.Phase;
        switch (cur)
        {
            case GameMainPhaseDefine.Phase.Normal:
            case GameMainPhaseDefine.Phase.OverTime:
            case GameMainPhaseDefine.Phase.SuddenDeath:
                {
                    var r = GameMainDataStores.RuleJudgements.BreakableObject.AttackCheck(EntryNumber, breakableObject);

                    Debug.Log($"{GetType()} en:{EntryNumber} obj:{breakableObject} r:{r}");
                    return r;
                }
            default:
                break;
        }

        if (cur == GameMainPhaseDefine.Phase.MatchMaking ||
            cur == GameMainPhaseDefine.Phase.MatchTeamMaking)
        {
            var r = GameMainDataStores.RuleJudgements.BreakableObject.AttackCheck(EntryNumber, breakableObject);

            Debug.Log($"{GetType()} en:{EntryNumber} obj:{breakableObject} r:{r}");
            return r;
        }
        return false;
    }

    /// <summary>
    /// ChaseRigidbodyTest.WarpMySelf移動
    /// </summary>
    void WarpMySelf(IBattlePlayerUnitWarp warp, Rigidbody unitRb, bool isRespawn, bool isWarpPoint)
    {
        // Calls Warped before moving, so a warp fires once. warped = 2 becomes 1 later in this
        // step, and the next step, reaching 0, counts a warp instead of run distance.
        if (warp.IsWarp)
        {
            warp.Warped();
            unitRb.transform.SetPositionAndRotation(warp.WarpPosition, warp.WarpRotation);
            Player.OnWarp(isRespawn);
            if (isWarpPoint)
            {
                // ミニマップで座標位置を更新
                this.GameMainDataStores.WarpPointMlapiStore.ServerWarped(this.EntryNumber);
            }
            warped = 2;
        }
    }

    public void ActivateSkillEffect(ChaseGame.SkillDataParam param, int skillLevel, bool enable)
    {
        // Only enabling has an effect. Skill ids other than 14 and 15 do nothing.
        if (!enable) return;

        switch (param.skillID)
        {
            //スキル「分身」
            case 14:
                // Without data stores, skill 14 does nothing; otherwise it sets up a return toward
                // one of the chaser respawn transforms.
                if (GameMainDataStores != null) SkillWarp.ActiveSubSkillReturnBase(Rigidbody.transform.position, GameMainDataStores.RespawnPositionStore.ChaserRespawnTransformList);
                break;
            //スキル「発煙」
            case 15:
                var t = Rigidbody.transform;
                // skillLevel is 1-based. Levels outside 1 to Length use the first entry.
                var effectLevel = (1 <= skillLevel && skillLevel <= param.effectLevel2.Length) ? param.effectLevel2[skillLevel - 1] : param.effectLevel2[0];
                // The step-in starts from the body's current position, angles and forward
                // direction.
                SkillWarp.ActiveSubSkillStepIn(t.position, t.eulerAngles, t.forward, effectLevel);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// ABILITY and AREA sources go to their own handlers; any other source only logs an error.
    /// </summary>
    public void RenewEffect(BuffSource source, EffectCharacterControlType type, float val)
    {
        switch (source)
        {
            case BuffSource.ABILITY:
                RenewAbilityEffect(type, val);
                break;
            case BuffSource.AREA:
                RenewAreaEffect(type, val);
                break;
            default:
                Debug.LogError($"{source}では{type}効果が適用されません");
                break;
        }
    }

    /// <summary>
    /// Vector3 values are accepted only from AREA; any other source logs an error.
    /// </summary>
    public void RenewEffect(BuffSource source, EffectCharacterControlType type, Vector3 val)
    {
        if (source != BuffSource.AREA)
        {
            Debug.LogError($"{source}では{type}効果が適用されません");
        }
        else
        {
            RenewAreaUsingVaector3Effect(type, val);
        }
    }

    /// <summary>
    /// A positive value turns the two toggle abilities on, and zero or below turns them off. A
    /// negative fall value sets the limit, while zero or above clears it: -5 sets it, 0 removes it.
    /// </summary>
    public void RenewAbilityEffect(EffectCharacterControlType type, float val)
    {
        switch (type)
        {
            case EffectCharacterControlType.JUMPABLE_ON_WALL:
                Player?.ActivateJumpableOnWall((val > 0f) ? true : false);
                break;
            case EffectCharacterControlType.DASHABLE_IN_ACTION:
                Player?.ActivateDashableInAction((val > 0f) ? true : false);
                break;
            case EffectCharacterControlType.SET_FALL_VELOCITY_MIN:
                if (val < 0)
                {
                    SetFallVelocityMin(val);
                }
                else
                {
                    SetFallVelocityMin(null);
                }
                break;
            case EffectCharacterControlType.GRAVITATIONAL_ACCELERATION:
                SetGravitationalAcceleration(val);
            break;
            case EffectCharacterControlType.ADD_TARGET_NAVI_TIME:
                Player?.SetTargetNaviAdditiveTime(val);
                break;
            default:
                break;
        }
    }

    public void RenewAreaEffect(EffectCharacterControlType type, float val)
    {
        switch (type)
        {
            case EffectCharacterControlType.ADD_JUMP_POWER:
                Player?.AddJumpPower(val);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Only the server applies directional power; clients ignore it.
    /// </summary>
    public void RenewAreaUsingVaector3Effect(EffectCharacterControlType type, Vector3 val)
    {
        switch (type)
        {
            case EffectCharacterControlType.ADD_POWER:
                //ゲームマネージャーが存在する鬼側のみ計算を行う。
                if (GameMainDataStores.IsServer) RenewDirectonalPower(val);
                else return;
                break;
            default:
                break;
        }
    }

    private void SetFallVelocityMin(float? val)
    {
        fallVelocityMin = val;
    }

    /// <summary>
    /// Gravity is rebuilt from a base of -20 each time rather than added on, so repeated calls do
    /// not stack: a value of 5 gives force.y = -15. The x and z parts are kept.
    /// </summary>
    private void SetGravitationalAcceleration(float val)
    {
        extraGravitationalAcceleration = val;
        var force = ConstantForce.force;
        force.y = -20f + extraGravitationalAcceleration;
        ConstantForce.force = force;
    }

    float extraGravitationalAcceleration = 0;

    /// <summary>
    /// Replaces the whole force with val plus the -20 base on y, which drops any earlier x, z and
    /// extra gravity: (3, 0, 0) gives (3, -20, 0).
    /// </summary>
    private void RenewDirectonalPower(Vector3 val)
    {
        var force = val;
        force.y -= 20f;
        ConstantForce.force = force;
    }
}
