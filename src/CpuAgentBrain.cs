/*
 * Turns the game state into controller input for one CPU-driven player. Each DecideTargetAction
 * call picks a think object by role and stores its target unit, position and action. SetCorners
 * then takes a navigation path, pushes its inner corners forward and reroutes it around obstacles.
 * Each UpdateInput call turns a sight cone, adds newly seen enemies to a list, and writes buttons
 * and stick values toward the next unreached corner into a CpuInput that is cleared first. Store
 * events, phase changes and arrival at the last corner invoke OnMoveFinish so that its subscriber
 * can request a new decision and path.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ChaseGame;
using static ChaseGame.GameConstants;

/// <summary>
/// Owns one CpuInput and seven think objects and subscribes to five store events in the
/// constructor. Dispose must be called to remove those subscriptions.
/// </summary>
public class CpuAgentBrain : IDisposable
{
    /// <summary>
    /// Button an off-mesh link start asks for, taken from the link object's tag by
    /// GetActionByObjectTag; also the kind of request RequestAction accepts.
    /// </summary>
    public enum InputAction
    {
        Jump,
        Slide,
        Action,
        None,
    }

    /// <summary>
    /// Side the sight cone turns toward; Non means no side has been picked yet for the current lost
    /// target.
    /// </summary>
    private enum SightMoveDirection
    {
        Left,
        Right,
        Non,
    }

    //CPU
    private CpuInput cpuInput = null;               //コントローラー入力
    /// <summary>
    /// Source of the phase, team, key power and shutter events, the unit list, the master key power
    /// and the arrow target used throughout.
    /// </summary>
    private IGameMainDataStores gameMainDataStores = null;            //設定データ
    private IBattlePlayerUnit playerUnit;          //プレイヤー情報
    private ICpuSituationData situationData;       //状況認識データ
    /// <summary>
    /// ゲーム開始から行入力を実行し続けた時間
    /// </summary>
    private float cpuActiveTime;

    /// <summary>
    /// Set from the chosen think object on each decision; null means there is no unit to chase or
    /// watch.
    /// </summary>
    private IBattlePlayerUnit targetBPU;           //現在の目標キャラクター
    private Vector3 targetPosition = Vector3.zero;         //現在の目標移動位置
    /// <summary>
    /// Previous value is handed back to RenewTarget, so the think object decides with knowledge of
    /// what it was doing.
    /// </summary>
    private CpuTargetAction targetAction = CpuTargetAction.NONE;      //現在の目標行動
    /// <summary>
    /// Filled by updateSightAngle without duplicates and emptied right after each decision, so it
    /// holds the units seen since the last decision.
    /// </summary>
    private List<IBattlePlayerUnit> enemyInMySightList;  //発見した敵プレイヤーリスト
    //視界:Start
    private SightState sightState = SightState.SearchTarget;                //目標発見状態
    /// <summary>
    /// Kept horizontal: it starts as forward, is turned only about the Y axis, and is reset from a
    /// flattened vector.
    /// </summary>
    private Vector3 sightDirection = Vector3.forward;      //視界の方向
    /// <summary>
    /// Full cone width in degrees; isTargetPlayerInSight compares against half of it.
    /// </summary>
    private float sightAngle = 60;                       //視野角
    /// <summary>
    /// Turn speed of the sight cone in degrees per second, multiplied by Time.deltaTime each frame.
    /// </summary>
    private float anglerVelocityPerSec = 20f;            //角加速度
    /// <summary>
    /// Squared range, 25 units here, compared with squared distances; OnChangeLevel replaces it
    /// through setTargetJudgeThreshold.
    /// </summary>
    private float recognizeSqrDistance = 625f;           //視界距離
    /// <summary>
    /// Re-picked at random on every OnChangeLevel call; a getter with no target turns its sight
    /// this way.
    /// </summary>
    private SightMoveDirection moveDirLoseSightOfTarget = SightMoveDirection.Right;  //目標を見失った場合の回転方向
    /// <summary>
    /// Picked from a cross product the first time the target is out of sight while it is Non, then
    /// reused for later lost-sight frames.
    /// </summary>
    private SightMoveDirection sightMoveDir = SightMoveDirection.Non;
    private SightState presightState = SightState.SearchTarget;             //前回目標発見状態
    /// <summary>
    /// Any unit within 3 units (9 squared) counts as seen whatever the cone direction.
    /// </summary>
    private float SQR_DIST_FIND_ENEMY_REGARDLESS_SIGHT_ANGLE = 3 * 3;        //視野角を無視してターゲッティングを受ける距離
    //視界:End

    private float cpuSpeedRate;                    //スピード補正値

    private bool enable = false;                    //CPU動作を開始しているか
    /// <summary>
    /// Turning the CPU off also clears cpuInput, so no button or stick value from the last frame
    /// stays applied.
    /// </summary>
    public bool IsEnable
    {
        get => enable;
        set
        {
            if( false == value )
            {
                cpuInput.ClearInput();
            }

            enable = value;
        }
    }

    /// <summary>
    /// True only in the Normal, OverTime and SuddenDeath phases; IsPathCalcEnable reads it.
    /// </summary>
    private bool isEnablePhase = false;            //経路計算を開始してよいか

    /// <summary>
    /// Starts from the personality, where 0 selects the beginner think set. RenewThinkLevel clamps
    /// it to 1 through 9, and ForceChangeThinkLevel accepts 0 through 9.
    /// </summary>
    private int thinkLevel = 0;                    //行動思考レベル
    /// <summary>
    /// CPU入力情報
    /// </summary>
    public IChaseBattleNetInput CpuInput => cpuInput;
    /// <summary>
    /// CPU思考段階レベル。１～９。
    /// </summary>
    public int ThinkLevel => thinkLevel;
    /// <summary>
    /// このCPUの制御キャラクター情報
    /// </summary>
    public IBattlePlayerUnit PlayerUnit => playerUnit;
    /// <summary>
    /// 目標地点に到着した際に実行
    /// </summary>
    public Action OnMoveFinish { get; set; }

    //cpuの次の行動を決める思考モデル：Start
    ACpuOniDefence thinkOniDefence;                //鬼防衛思考
    /// <summary>
    /// These fields are replaced as a set by InitThinkType, whose property picks the tutorial,
    /// beginner or normal implementations.
    /// </summary>
    ACpuOniChase thinkOniChase;                    //鬼追跡思考
    ACpuHitoCollectKeyPower thinkHitoCollectKey;   //逃走者鍵集め思考
    ACpuHitoGoToGoal thinkHitoGotoGoal;            //逃走者逃走思考
    ACpuThinkUseSkillTiming thinkUseSkillTiming;   //スキル使用タイミング判断
    ACpuThinkUseItemTiming thinkUseItemTiming;     //使用アイテム判断
    ACpuThinkUseAbilityTiming thinkUseAbilityTiming;   //能力使用タイミング判断
    //cpuの次の行動を決める思考モデル：End

    private List<ACpuThinkAction> cpuThinkList;                    //cpu思考ロジックリスト

    /// <summary>
    /// Base skill levels that RenewThinkLevel adds its time-based offset to.
    /// </summary>
    CpuPersonalityData personality;                             //CPU性格パラメータ

    //壁角検知:Start
    private const float MAGNITUDE_WHEN_SET_CORNER_THRESHOLD = 0.2f;
    /// <summary>
    /// 0.2 squared, 0.04: corners nearer than this in the XZ plane count as reached.
    /// </summary>
    private const float SQR_MAGNITUDE_WHEN_SET_CORNER_THRESHOLD = MAGNITUDE_WHEN_SET_CORNER_THRESHOLD * MAGNITUDE_WHEN_SET_CORNER_THRESHOLD;
    private const float HEIGHT_MAGNITUDE_WHEN_SET_CORNER_THRESHOLD = 2f;             //コーナー位置設定時、目標コーナー位置に対して高さ方向の到着判定距離

    private const float MAGNITUDE_WHEN_ADJUST_CORNER_THRESHOLD = 1.5f;
    /// <summary>
    /// 1.5 squared, 2.25: inner corners within 1.5 units of the character in XZ are not pushed
    /// forward by SetCorners.
    /// </summary>
    private const float SQR_MAGNITUDE_WHEN_ADJUST_CORNER_THRESHOLD = MAGNITUDE_WHEN_ADJUST_CORNER_THRESHOLD * MAGNITUDE_WHEN_ADJUST_CORNER_THRESHOLD;    //コーナー位置設定時、目標コーナー位置調整を行わない閾値範囲

    /// <summary>
    /// Rebuilt by SetCorners; steering starts from index 1, and the last entry is the destination.
    /// </summary>
    private List<Corner> corners = new List<Corner>();             //navMeshから受け取った経路データ

    /// <summary>
    /// A value type, so every change is made on a copy that has to be written back with corners[i]
    /// = c, or it is lost.
    /// </summary>
    struct Corner
    {
        public Vector3 position;
        public bool isPass;
        public InputAction actionOnOffMeshLinkStart;
        public int obstacleId;

        public void SetIsPassing(bool ispass)
        {
            isPass = ispass;
        }

        public void SetPosition(Vector3 pos)
        {
            position = pos;
        }

        public void SetIsOnObstacle(int id)
        {
            obstacleId = id;
        }
    }
    //壁角検知:End

    //デフォルトレベル設定:Start
    private const float LevelMaintainTime = 20f;    //レベル調整を行わない時間
    /// <summary>
    /// After the first 20 seconds, every 7.5 seconds shifts the level by one.
    /// </summary>
    private const float LevelChangingTime = 7.5f;   //レベルを１上下させるのにかかる時間

    /// <summary>
    /// Set by ForceChangeThinkLevel; RenewThinkLevel obeys it only in debug builds.
    /// </summary>
    private bool isLevelLocked = false;            //レベルが変化しないか
    //デフォルトレベル設定:End

    //入力フラグ:Start
    private bool isJump = false;             //ジャンプ入力を受けたか
    private bool isSliding = false;             //スライディング入力を受けたか
    private bool isAction = false;              //アクション入力を受けたか
    /// <summary>
    /// Set while in the high or big jump state; corner steering is paused until the character lands
    /// off a wall.
    /// </summary>
    private bool inSpecialJump = false;         //特殊ジャンプ中であるか
    //入力フラグ:End

    //コーナー到達チェック許可閾値:Start
    private const float MAGNITUDE_NEAR_CORNER_THRESHOLD = 0.2f;
    /// <summary>
    /// Height tolerance paired with MAGNITUDE_NEAR_CORNER_THRESHOLD; a corner is reached only when
    /// both the XZ gap and the height gap are under their limits.
    /// </summary>
    private const float MAGNITUDE_NEAR_CORNER_HEIGHT_THRESHOLD = 2f; //コーナー到達判定時、目標コーナー位置に対して高さ方向の到着判定距離
    //コーナー到達チェック許可閾値:End

    private const float ConstantsForceMagunitudeToSpeed = 1f / 60f; //フォースの大きさから速度に落とし込む際の係数
    private const float InputJumpThreshold = 40f;

    /// <summary>
    /// Set to FORCE_DITECT_ARROW_TARGET_TIME by LookFirstTarget for a chaser and counted down each
    /// frame in updateSightAngle.
    /// </summary>
    private float forceDitectArrowTargetRemainTime;  //矢印追跡切り替え演出時間
    /// <summary>
    /// Chasers at this level or higher treat the arrow target as seen while the timer runs.
    /// </summary>
    private const int RECOGNIZED_TARGET_ARROW_LEVEL_THREASHOLD = 5; //矢印追跡機能を考慮するレベル範囲
    /// <summary>
    /// Base seconds between decisions before the random spread and crisis scaling in
    /// GetRefreashThinkTime.
    /// </summary>
    private const float THINK_REFREASH_TIME = 1f; //思考更新周期
    private const float FORCE_DITECT_ARROW_TARGET_TIME = 6f; //矢印追跡切り替え演出時間

    /// <summary>
    /// CpuAgentBrainの初期化を行う。
    /// </summary>
    /// <param name="iGMDS">GameMainDataStoreを渡してください。</param>
    /// <param name="iBPU">操作するキャラクターのIBattlePlayerUnitを渡します。</param>
    /// <param name="cpuSituationData">CPUの思考ロジックに必要な情報群を渡します。</param>
    /// <param name="cpuPersonality">CPUの性格情報を渡します。</param>
    public CpuAgentBrain(IGameMainDataStores iGMDS, IBattlePlayerUnit iBPU, ICpuSituationData cpuSituationData,CpuPersonalityData cpuPersonality)
    {
        //初期化
        cpuInput = new CpuInput();
        // Stores are needed before InitThinkType below, which passes them to every think object.
        gameMainDataStores = iGMDS;

        //プレイヤー情報
        playerUnit = iBPU;
        enemyInMySightList = new List<IBattlePlayerUnit>();

        cpuThinkList = new List<ACpuThinkAction>();

        corners = new List<Corner>();

        situationData = cpuSituationData;

        thinkLevel = cpuPersonality.CpuThinkSpeedLevel;
        // Tutorial CPUs push the stick to 0.6 instead of full length, which updateInputLeftStick
        // applies through cpuSpeedRate.
        cpuSpeedRate = cpuPersonality.HitoCollectKey.cpuProperty != CpuProperty.Tutorial ? 1.0f : 0.6f;
        cpuActiveTime = 0f;

        personality = cpuPersonality;


        // The think family comes from the key-collection personality entry, but level 0 overrides
        // it with Beginner.
        CpuProperty property = cpuPersonality.HitoCollectKey.cpuProperty;

        //Level0の場合は初心者用CPUを生成
        if (thinkLevel == 0)
        {
            property = CpuProperty.Beginner;
        }
        // Must run after playerUnit, situationData and cpuThinkList are set, since it initializes
        // each think object with them and fills the list.
        InitThinkType(property,personality);


        //各処理の判定依頼を登録
        gameMainDataStores.PhaseStore.OnChange += onChangePhase;                     //ゲームフェイズ変更
        gameMainDataStores.BattleTeamStore.OnDown += OnDown;                   //誰かがダウン状態
        gameMainDataStores.BattleTeamStore.OnResetDown += OnResetDown;                   //ダウン状態が回復した
        gameMainDataStores.PlayerKeyPowerStore.OnChangingKeyPower += OnChangePlayerKeyPower;  //誰かが所有する鍵エネルギーが増えた
        gameMainDataStores.RuleJudgements.Shutter.OnCloseShutter += OnCloseShutter;              //シャッターを閉じた

    }
    /// <summary>
    /// CPU思考オブジェクトの状態を「非稼働」にする。
    /// </summary>
    public void Dispose()
    {
        // Think objects are disposed in the order InitThinkType added them.
        foreach( var think in cpuThinkList )
        {
            think.Dispose();
        }
        cpuThinkList.Clear();

        thinkHitoCollectKey = null;
        thinkHitoGotoGoal = null;
        thinkOniChase = null;
        thinkOniDefence = null;
        thinkUseItemTiming = null;
        thinkUseSkillTiming = null;

        //登録解除を行う
        gameMainDataStores.PhaseStore.OnChange -= onChangePhase;                     //ゲームフェイズ変更
        gameMainDataStores.BattleTeamStore.OnDown -= OnDown;                   //誰かがダウン状態
        gameMainDataStores.BattleTeamStore.OnResetDown -= OnResetDown;                   //ダウン状態が回復した
        gameMainDataStores.PlayerKeyPowerStore.OnChangingKeyPower -= OnChangePlayerKeyPower;  //誰かが所有する鍵エネルギーが増えた
        gameMainDataStores.RuleJudgements.Shutter.OnCloseShutter -= OnCloseShutter;              //シャッターを閉じた

        // After this point the brain cannot run again: cpuInput, corners and the stores are null.
        targetBPU = null;
        situationData = null;
        cpuInput = null;
        corners = null;
        gameMainDataStores = null;
    }

    /// <summary>
    /// CPUの行動予約を行う。
    /// </summary>
    /// <returns>目標地点。</returns>
    public Vector3 DecideTargetAction()
    {
        //行動決定を行う
        decideTargetAction();


        //発見した敵プレイヤーを削除する
        resetSightEnemyList();


        //目標地点を返す
        return targetPosition;
    }

    /// <summary>
    /// CPUの行動を決定
    /// </summary>
    private void decideTargetAction()
    {
        ACpuThinkAction thinkAction = null;
        // Chasers defend when the defence think asks for it and otherwise chase.
        if (playerUnit.TeamMember.Role == ChaseGame.GameConstants.Role.Chaser)
        {
            if( thinkOniDefence.IsDefence() )
            {
                thinkAction = thinkOniDefence;
            }
            else
            {
                thinkAction = thinkOniChase;
            }

        }
        else if (playerUnit.TeamMember.Role == ChaseGame.GameConstants.Role.Getter)
        {
            // Getters switch from collecting key power to heading for the goal once the team's
            // master key power is at least 1000.
            if( gameMainDataStores.MasterKeyStore.MasterKeyPower( playerUnit.TeamMember.Team ) >= 1000f )
            {
                thinkAction = thinkHitoGotoGoal;
            }
            else
            {
                thinkAction = thinkHitoCollectKey;
            }
        }

        // A downed unit, or a role that is neither Chaser nor Getter, keeps the previous target,
        // position and action unchanged.
        if( thinkAction != null && !playerUnit.TeamMember.IsDown )
        {
            //行動地点を決定する
            targetAction = thinkAction.RenewTarget( targetAction, enemyInMySightList );
            targetBPU = thinkAction.TargetBPU;
            targetPosition = thinkAction.TargetPosition;
        }
    }

    /// <summary>
    /// 経路コーナー情報の更新
    /// </summary>
    /// <param name="currentPos"></param>
    /// <param name="navconers"></param>
    /// <param name="offMeshLinkData"></param>
    public void SetCorners(Vector3 currentPos,Vector3[] navconers, OffMeshLinkData offMeshLinkData)
    {
        // A null path keeps the previous corners.
        if( navconers == null )
        {
            return;
        }

        corners.Clear();
        // Fills the list with default corners, then each one is copied, given its position and
        // link action, and stored back.
        corners = Enumerable.Repeat<Corner>(new Corner(), navconers.Length).ToList();
        for( int i = 0; i < navconers.Length; ++i )
        {
            Corner c = corners[i];
            // A corner is a link start when its XZ position is within about 0.03 units of the link
            // start (squared gap at most 0.001); height is ignored.
            if( offMeshLinkData.valid && offMeshLinkData.offMeshLink != null )
            {
                var distance = new Vector2(Mathf.Abs(navconers[i].x - offMeshLinkData.startPos.x),
                    Mathf.Abs(navconers[i].z - offMeshLinkData.startPos.z));
                if( distance.sqrMagnitude <= 0.001f )
                {
                    c.actionOnOffMeshLinkStart = GetActionByObjectTag( offMeshLinkData.offMeshLink.gameObject );
                }
                else
                {
                    c.actionOnOffMeshLinkStart = InputAction.None;
                }
            }
            else
            {
                c.actionOnOffMeshLinkStart = InputAction.None;
            }
           
            c.SetPosition(navconers[i]);
            corners[i] = c;
        }
        // Runs from the second-to-last corner down to index 1, so the start and the destination
        // stay put. Because it walks backward, corners[i - 1] is still unshifted when it is used
        // for the direction.
        for( int i = corners.Count - 2; i > 0; --i )
        {
            var pos = corners[i].position;
            var adjustVector = new Vector2( Mathf.Abs(pos.x - currentPos.x),
                            Mathf.Abs(pos.z - currentPos.z) );
            // Only corners more than 1.5 units away in XZ and not at a link start are pushed.
            if( SQR_MAGNITUDE_WHEN_ADJUST_CORNER_THRESHOLD < adjustVector.sqrMagnitude
                && corners[i].actionOnOffMeshLinkStart ==  InputAction.None )
            {
                
                var vec = corners[i].position - corners[i - 1].position;
                // Each pushed corner moves further along its incoming segment. Level 3 gives (10 -
                // 3) * 0.15 = 1.05 units, and 1.55 with CloseSight; level 9 gives 0.15.
                var addValue = (10 - ThinkLevel) * .15f;
                addValue += situationData.IsTargetPlayerSightState( playerUnit.EntryNumber,ICpuSituationData.PlayerSightState.CloseSight ) ? .5f:0;
                var c = corners[i];
                c.SetPosition( pos + addValue * vec.normalized );
                corners[i] = c;
                
            }
        }

        var obstacles = situationData.GetObstacles();
        // Each struct element is copied, updated and stored back, so the first obstacle that
        // contains the corner sets its id.
        for( int k = 0; k < corners.Count; ++k )
        {
            var c = corners[k];
            // Resetting to -1 first lets the == -1 test keep only the first matching obstacle id.
            c.SetIsOnObstacle( -1 );
            foreach(var o in obstacles)
            {
                if( o.IsTargetPointExistInObstacle(c.position) && c.obstacleId == -1)
                {
                    c.SetIsOnObstacle( o.Id );
                }
            }
            corners[k] = c;
        }

        // Checks each segment from corners[i] to the next corner and splices in detour corners
        // from the obstacle's CalcCornersForReplace.
        for( int i = 0; i < corners.Count - 1; ++ i)
        {
            var nexti = i+1;
            var pre = corners[i];
            var next = corners[nexti];
            // An id of 0 or below means the next corner is not inside an obstacle; the segment is
            // checked against every obstacle, and the first one it crosses is used.
            if( 0 >= next.obstacleId)
            {
                foreach( var o in obstacles )
                {
                    if( o.IsLinePassingThroughObstacle( pre.position, next.position ) )
                    {
                        var cs = o.CalcCornersForReplace( pre.position, next.position );
                        int j = 0;
                        foreach( var c in cs )
                        {
                            var cor = new Corner();
                            cor.position = c;
                            cor.obstacleId = -1;
                            // Detour corners get obstacleId -1 and are inserted in order before
                            // the old next corner.
                            corners.Insert( nexti + j, cor );
                            ++j;
                        }
                        // Jumps past the inserted corners, so the loop resumes at the old next
                        // corner. With two inserted at index 4 and 5, i goes from 3 to 5, then to
                        // 6 on increment.
                        i += cs.Count();
                        break;
                    }
                }
            }
            else
            {
                // The next corner lies inside obstacle obsId, so every following corner inside the
                // same obstacle is removed. Detour corners are then inserted between pre and the
                // first corner outside it.
                var obsId = next.obstacleId;
                do
                {
                    next = corners[nexti];
                    if( obsId == next.obstacleId )
                    {
                        // nexti stays the same after a removal, because the following corner
                        // shifts into it. If every remaining corner is inside the obstacle, they
                        // are all removed and the loop ends.
                        corners.RemoveAt( nexti );
                    }
                    else
                    {
                        // Example: A, B(obstacle 2), C(obstacle 2), D gives A, detour corners, D,
                        // with the detour computed for A to D.
                        var cs = obstacles.FirstOrDefault(x => x.Id == obsId).CalcCornersForReplace( pre.position, next.position ) ;
                        int j = 0;
                        foreach( var c in cs )
                        {
                            var cor = new Corner();
                            cor.position = c;
                            cor.obstacleId = -1;
                            corners.Insert( nexti + j, cor );
                            ++j;
                        }
                        i += cs.Count();
                        break;
                    }
                }while (nexti < corners.Count());
            }
        }

        bool frontJudePass = false;
        for( int i = corners.Count - 1; 0 <= i; --i)
        {
            var distance = new Vector2( Mathf.Abs( corners[i].position.x - currentPos.x ),
                          Mathf.Abs( corners[i].position.z - currentPos.z ) );
            var distanceHeight = Mathf.Abs( corners[i].position.y - currentPos.y );

            if( !frontJudePass )
            {
                if( SQR_MAGNITUDE_WHEN_SET_CORNER_THRESHOLD <= distance.sqrMagnitude
                        || HEIGHT_MAGNITUDE_WHEN_SET_CORNER_THRESHOLD <= distanceHeight )
                {
                    var c = corners[i];
                    c.SetIsPassing( false );
                    continue;
                }
            }
                frontJudePass = true;
                var cor = corners[i];
                cor.SetIsPassing( true );
        }
    }

    /// <summary>
    /// cpuの思考レベル更新
    /// </summary>
    /// <param name="currentTurnTime"></param>
    public void RenewThinkLevel(int currentTurnTime)
    {

        // The lock set by ForceChangeThinkLevel only stops this update in a debug build. Elsewhere
        // the level always follows the match time.
        if( !isLevelLocked || !Debug.isDebugBuild )
        {
            // Whole steps after the first 20 seconds: currentTurnTime 50 gives (50 - 20) / 7.5 =
            // 4.
            var diff = (int)(Mathf.Max(currentTurnTime - LevelMaintainTime,0f) / LevelChangingTime);
            // Chasers get stronger over time and getters weaker; at 50 seconds a getter with base
            // level 5 drops to 1.
            diff *= (playerUnit.TeamMember.Role == ChaseGame.GameConstants.Role.Chaser ) ? 1 : -1 ;
            // The think objects receive the unclamped sum; only thinkLevel itself is clamped to 1
            // through 9.
            thinkHitoCollectKey.SetLevel( personality.HitoCollectKey.PlaySkillLevel + diff );
            thinkHitoGotoGoal.SetLevel( personality.HitoEscapeAttack.PlaySkillLevel + diff );
            thinkUseItemTiming.SetLevel( personality.HitoUseItem.PlaySkillLevel + diff );
            thinkOniChase.SetLevel( personality.OniChase.PlaySkillLevel + diff );
            thinkOniDefence.SetLevel( personality.OniDefence.PlaySkillLevel + diff );
            thinkUseSkillTiming.SetLevel( personality.OniUseSkill.PlaySkillLevel + diff );

            int level = Mathf.Clamp(personality.CpuThinkSpeedLevel + diff,1,9);
            thinkLevel = level;
            // Also re-rolls the lost-sight turn side and resets cone width, turn speed and range
            // for the new level.
            OnChangeLevel( thinkLevel );
        }
    }

    public void ForceChangeThinkLevel(int level)
    {

        // Levels 0 through 9 lock the level; any other value unlocks it and falls to the else
        // branch.
        if(0 <= level && level <= 9)
        {
            isLevelLocked = true;
            if ( 1 <= level && level <= 9 )
            {
                // Leaving level 0 swaps the beginner think set for the normal set, built from a
                // default personality.
                if ( thinkLevel < 1 || 9 < thinkLevel )
                {
                    InitThinkType(CpuProperty.Normal, default(CpuPersonalityData));
                }
            }
            else if( level == 0 )
            {
                // Entering level 0 swaps to the beginner set unless it is already at level 0.
                if( level != thinkLevel )
                {
                    InitThinkType(CpuProperty.Beginner, default(CpuPersonalityData));
                }
            }

            // Every think object gets the forced level, overriding the skill levels set during
            // InitThinkType.
            foreach( var thinkOn in cpuThinkList )
            {
                thinkOn.SetLevel( level );
            }

            thinkLevel = level;

            OnChangeLevel( thinkLevel );
        }
        else
        {
            // When unlocking from level 0, the normal think set is restored before RenewThinkLevel
            // takes over again.
            if( thinkLevel == 0 )
            {
                InitThinkType(CpuProperty.Normal, default(CpuPersonalityData));
            }
            isLevelLocked = false;
        }
        
    }

    public void RequestAction(InputAction action, bool isDependOffMesh = false)
    {
        // Requests are dropped unless the character exists and is idle or dashing.
        if( playerUnit.Player == null ) return;
        var currentState = playerUnit.Player.StateBehaviour.Output.animationState;
        if( currentState != PlayerCharaStateKey.STATE_HASH_IDLE && currentState != PlayerCharaStateKey.STATE_HASH_DASH )
        {
            return;
        }
        // A new request replaces any pending one; InputAction.None just clears them.
        isJump = false;
        isSliding = false;
        isAction = false;
        switch( action )
        {
            case InputAction.Jump:
                isJump = true;
                break;
            case InputAction.Slide:
                isSliding = true;
                break;
            case InputAction.Action:
                isAction = true;
                break;
        }
    }

    public void UpdateInput(Vector3 currentPos,Quaternion currentRotation)
    {
        if (IsEnable)
        {
            // Sight is updated before input so this frame's sightings are in the enemy list the
            // skill think reads.
            cpuActiveTime += Time.deltaTime;
            updateSightAngle();
            updateInput( currentPos, currentRotation );
        }
    }

    /// <summary>
    /// 入力情報を更新する。
    /// CPU側で制御する場合は、毎フレーム呼び出してください。
    /// </summary>
    /// <param name="currentPos">制御中のキャラの現在位置</param>
    /// <param name="rotation">制御中のキャラの現在の向き</param>
    private void updateInput( Vector3 currentPos, Quaternion rotation )
    {
        // Buttons are set fresh each frame, so anything not re-set below is released this frame.
        cpuInput.ClearInput();

        //現在が有効化されたフェイズかどうかでオンオフを切り替える
        if( (GameMainPhaseDefine.Phase.Normal != situationData.Phase
                && GameMainPhaseDefine.Phase.OverTime != situationData.Phase
                && GameMainPhaseDefine.Phase.SuddenDeath != situationData.Phase ) )
        {
            //フェイズの条件をオフ
            return;
        }

        //CPU機能オフ時オフ
        if( !IsEnable )
        {
            return;
        }

        // When a skill-driven steer is chosen, corner steering below is skipped so it does not
        // overwrite the stick.
        var isControlledBySkill = false;
        //基本アクション系入力
         updateBasicActionInput();


        //鬼行動入力関連
        if( playerUnit.TeamMember.Role == Role.Chaser )
        {
            //鬼アクション系入力
            updateOniActionInput( currentPos, rotation );

            // Direct stick control for chasers happens only when the target is alive and has a
            // rigidbody.
            if( targetBPU != null && targetBPU.Rigidbody != null && !targetBPU.TeamMember.IsDown )
            {
                if( situationData.IsTargetPlayerSightState( playerUnit.EntryNumber,
                        ICpuSituationData.PlayerSightState.HideBodyEffect
                    )
                && situationData.IsTargetPlayerSightState(
                        targetBPU.EntryNumber,
                        ICpuSituationData.PlayerSightState.HideBodyEffect
                    )
                && situationData.IsTargetPlayerSightState( targetBPU.EntryNumber,
                        ICpuSituationData.PlayerSightState.HideNamePlateEffect
                    )
                )
                {
                    // When this CPU and its target are both hidden and the target's name plate is
                    // hidden too, the CPU just runs along its current facing.
                    isControlledBySkill = true;
                    updateInputLeftStick( playerUnit.Rigidbody.transform.forward );
                }
                else if( thinkUseSkillTiming.IsControledBySkill()
                && cpuInput.IsSpecialButtonPress())
                {
                    isControlledBySkill = true;
                    // Skill steering replaces targetPosition with the skill think's turning point
                    // and ignores external force correction.
                    targetPosition = thinkUseSkillTiming.TurningPos(playerUnit, targetBPU);
                    updateInputLeftStick( currentPos, targetPosition, false );
                }
                else 
                {
                    isControlledBySkill = false;
                    // Steers straight at the target. Corner steering below overwrites this unless
                    // the path is finished, so this acts as the fallback once no corners remain.
                    updateInputLeftStick( currentPos, targetPosition, true );
                }
            }
        }
        //逃走者行動入力関連
        else if( playerUnit.TeamMember.Role == Role.Getter )
        {
            //逃走者アクション系入力
            updateHitoActionInput( currentPos, rotation );

            //左スティック系入力
            updateInputLeftStick( currentPos, targetPosition, true );
            // While the getter is in crisis, OnMoveFinish fires on every frame, asking for a new
            // route repeatedly.
            if (thinkHitoCollectKey.OnCrisis(targetBPU))
            {
                OnMoveFinish?.Invoke();
            }
        }
        
        // Corner steering writes the stick last, so it wins over the direct steering above
        // whenever unreached corners remain.
        if (!isControlledBySkill)
        {
            //基本左スティック系入力
            updateBasicMoveInput(currentPos, rotation);
        }
    }

    /// <summary>
    /// アクション入力の監視更新
    /// </summary>
    private void updateBasicActionInput()
    {

        // Outside idle and dash, all pending requests are dropped, including a pending attack.
        var currentState = playerUnit.Player.StateBehaviour.Output.animationState;
        if ( currentState != PlayerCharaStateKey.STATE_HASH_IDLE && currentState != PlayerCharaStateKey.STATE_HASH_DASH )
        {
            isJump = false;
            isSliding = false;
            isAction = false;
        }
        else
        {
            // A jump request takes priority over a slide request on the same frame; isAction is
            // left for the chaser attack check.
            if( isJump )
            {
                setJumpInput(); 
                isJump = false;
            }
            else if( isSliding )
            {
                setSlidingInput();
                isSliding = false;
            }
        }

        //跳ね台使用 : 思考追加
        if( thinkUseAbilityTiming.IsTryPushingJumpBotton(playerUnit, targetPosition) )
        {
            cpuInput.SetBoolInput( global::CpuInput.BoolInputType.JUMP, true );
            cpuInput.SetBoolInput( global::CpuInput.BoolInputType.JUMP_PRESS, true );
        }
    }

    /// <summary>
    /// 基本移動入力の更新
    /// </summary>
    private void updateBasicMoveInput( Vector3 currentPos, Quaternion rotation )
    {
        var currentState = playerUnit.Player.StateBehaviour.Output.animationState;
        //特殊待機モード中の挙動
        var paramenter = playerUnit.Player.StateBehaviour.Parameter;
        // Landing, meaning grounded and not on a wall, ends a special jump and asks for a new
        // route, since the path was planned before the jump.
        if(inSpecialJump && paramenter.isGrounded && !paramenter.isOnWall)
        {
            OnMoveFinish?.Invoke();
            inSpecialJump = false;
        }
        // This runs after the landing check, so a frame still in a high or big jump state keeps
        // the flag set.
        if(currentState == PlayerCharaStateKey.STATE_HASH_HIJUMP
            || currentState == PlayerCharaStateKey.STATE_HASH_BIGJUMP)
        {
            inSpecialJump = true;
        }

        if(!inSpecialJump)
        {
            updateInputLeftStick( currentPos, rotation );
        }
    }

    /// <summary>
    /// ジャンプ入力系を計算
    /// </summary>
    private void setJumpInput()
    {
        // A per-mille roll decides whether a jump request becomes a slide instead.
        int random = UnityEngine.Random.Range(0, 1000);

        int playSkillLevel = 0;
        // Level 1 switches half the time (500 per mille); level 3 with CloseSight gives 150 + 120
        // = 270, a 27 percent chance. Levels 0 and 7 or above use 3 per mille.
        switch( thinkLevel )
        {
            case 1: playSkillLevel = 500; break;
            case 2: playSkillLevel = 300; break;
            case 3: playSkillLevel = 150; break;
            case 4: playSkillLevel =  50; break;
            case 5: playSkillLevel =  10; break;
            case 6: playSkillLevel =  10; break;
            default: playSkillLevel =  3; break;
        }
        if( situationData.IsTargetPlayerSightState( playerUnit.EntryNumber , ICpuSituationData.PlayerSightState.CloseSight ))
        {
            playSkillLevel += 120;
        }
        // The switch happens only when jump is not already pressed this frame, and jumping only
        // when slide is not.
        if( random < playSkillLevel && !cpuInput.IsJumpButtonOn() )
        {
            //特殊滑走に切り替えた
            cpuInput.SetBoolInput( global::CpuInput.BoolInputType.SLIDE, true );
        }
        else if(!cpuInput.IsSlideButtonOn())
        {
            //ジャンプする
            cpuInput.SetBoolInput( global::CpuInput.BoolInputType.JUMP, true );
        }
        isJump = false;
    }

    /// <summary>
    /// スライディング系を計算
    /// </summary>
    private void setSlidingInput()
    {
        // Mirrors setJumpInput with the same level table, but here the roll turns a slide into a
        // jump.
        int random = UnityEngine.Random.Range(0, 1000);
        int playSkillLevel = 0;
        switch( thinkLevel )
        {
            case 1: playSkillLevel = 500; break;
            case 2: playSkillLevel = 300; break;
            case 3: playSkillLevel = 150; break;
            case 4: playSkillLevel =  50; break;
            case 5: playSkillLevel =  10; break;
            case 6: playSkillLevel =  10; break;
            default: playSkillLevel =  3; break;
        }
        if( situationData.IsTargetPlayerSightState( playerUnit.EntryNumber , ICpuSituationData.PlayerSightState.CloseSight ) )
        {
            playSkillLevel += 120;
        }
        // A hidden body adds 30 more: level 4 with CloseSight and HideBodyEffect gives 50 + 120 +
        // 30 = 200, a 20 percent chance to jump instead.
        if( situationData.IsTargetPlayerSightState( playerUnit.EntryNumber ,
                        ICpuSituationData.PlayerSightState.HideBodyEffect ) )
        {
            playSkillLevel += 30;
        }

        if( random < playSkillLevel && !cpuInput.IsSlideButtonOn() )
        {
            //ジャンプに切り替えた
            cpuInput.SetBoolInput( global::CpuInput.BoolInputType.JUMP, true );
        }
        else if( !cpuInput.IsJumpButtonOn() )
        {
            //スライディングする
            cpuInput.SetBoolInput( global::CpuInput.BoolInputType.SLIDE, true );
        }
        isSliding = false;
    }

    /// <summary>
    /// 鬼行動入力の更新
    /// </summary>
    private void updateOniActionInput( Vector3 currentPos, Quaternion rotation )
    {

        //行動入力:Start
        //ダッシュ判定を行う
        if( targetBPU != null && !targetBPU.TeamMember.IsDown
            && (targetAction == CpuTargetAction.TO_ENEMY ||
                targetAction == CpuTargetAction.TO_ENEMY_AFTER_OPEN_GATE
                || targetAction == CpuTargetAction.TO_DEFENCE) )
        {
            // A plain 3D distance, not squared, unlike the getter's dash check.
            var distance = Vector3.Magnitude(targetBPU.Rigidbody.position - currentPos);
            if( thinkOniChase.IsOniDashInput(distance, situationData.GetDashableInAction(playerUnit.EntryNumber)) )
            {
                cpuInput.SetBoolInput( global::CpuInput.BoolInputType.DASH_PRESS, true );
            }

            //攻撃系ボタン押下判定
            if( !cpuInput.IsJumpButtonOn() && !cpuInput.IsSlideButtonOn() && thinkOniChase.IsOniAttackInput(targetBPU.EntryNumber, distance, isAction) )
            {
                cpuInput.SetBoolInput( global::CpuInput.BoolInputType.ACTION_ON, true );
                isAction = false;
            }
        }
        //行動入力:End

        //キャラスキル情報更新
        thinkUseSkillTiming.renewUseSkillState(targetBPU, enemyInMySightList, cpuActiveTime);

        //キャラスキル利用判定
        if( thinkUseSkillTiming.State == ACpuThinkUseSkillTiming.CpuSkillButtonState.Press )
        {
            cpuInput.SetBoolInput(global::CpuInput.BoolInputType.SKILL, true );
        }

        //キャラスキル使用アクションタイプ切り替え判定
        if( thinkUseSkillTiming.isChangeCurrentSkill() )
        {
            // Toggles between the unique and common skill, then locks skill use from the current
            // active time.
            Skill skill = playerUnit.PlayerSkill.SelectedSkill == Skill.Unique ? Skill.Common : Skill.Unique;
            cpuInput.SetIntInput(global::CpuInput.IntInputType.SKILL_INDEX, skill );
            cpuInput.SetBoolInput(global::CpuInput.BoolInputType.SKILL_CHANGE, true );
            thinkUseSkillTiming.LockUseSkill(cpuActiveTime);
        }

    }

    /// <summary>
    /// 逃走者アクション入力を計算
    /// </summary>
    private void updateHitoActionInput( Vector3 currentPos, Quaternion rotation )
    {
        //現在のステート確認
        var currentState = playerUnit.Player.StateBehaviour.Output.animationState;

        //自身から一番近い鬼との距離を算出
        //距離が近いとダッシュ
        var distance = float.MaxValue;
        foreach( var bpu in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits )
        {
            if( bpu.TeamMember.Role == Role.Chaser && !bpu.TeamMember.IsDown)
            {
                var tmpDistance = situationData.GetSqrDistanceBwCharacters( playerUnit.EntryNumber, bpu.EntryNumber );
                if( distance > tmpDistance )
                {
                    distance = tmpDistance;
                }
            }
        }
        //行動入力:Start
        //ダッシュ判定を行う
        if( thinkHitoCollectKey.IsHitoDashInput(distance,targetAction, situationData.GetDashableInAction(playerUnit.EntryNumber)) )
        {
            cpuInput.SetBoolInput( global::CpuInput.BoolInputType.DASH_PRESS, true );
        }
        //キー溜め行動:Start
        //キー溜め可能判定を行う
        if( targetAction == CpuTargetAction.TO_HITO_COLLECT_WAIT_CHARGE )
        {
            //キー溜めに成功した
            if( thinkHitoCollectKey.IsHitoCharge(currentPos, targetPosition) )
            {
                //入力をオフにし再度オンにすることで再入力を促す
                if( cpuInput.IsActionButtonPress() && currentState != PlayerCharaStateKey.STATE_HASH_KEYPOWERCHARGE)
                {
                    cpuInput.SetBoolInput( global::CpuInput.BoolInputType.ACTION_PRESS, false );
                }
                else
                {
                    cpuInput.SetBoolInput( global::CpuInput.BoolInputType.ACTION_PRESS, true );
                }
            }
        }
        //行動入力:End

        //シャッター開閉
        else if( targetAction == CpuTargetAction.TO_HITO_COLLECT_BOOT_SHUTTER
            || targetAction == CpuTargetAction.TO_HITO_COLLECT_FOUND_SHUTTER )
        {
            // The last corner of the path is taken as the shutter position for the close check.
            if( corners != null && 0 < corners.Count() 
                && targetBPU != null)
            {
                //シャッター開閉挙動
                if( thinkHitoCollectKey.IsCloseShutter(currentPos, corners.Last().position,targetBPU.EntryNumber ) 
                     && !cpuInput.IsActionButtonOn() )
                {
                    cpuInput.SetBoolInput( global::CpuInput.BoolInputType.ACTION_ON, true );
                }
            }
        }
        //アイテム使用行動
        if( thinkUseItemTiming.IsTryUsingItem(targetBPU, targetAction, targetPosition) )
        {
            cpuInput.SetBoolInput( global::CpuInput.BoolInputType.SKILL, true );
        }
    }

    /// <summary>
    /// スティック入力情報を更新する
    /// </summary>
    /// <param name="currentPos">制御中のキャラの現在位置</param>
    /// <param name="rotation">制御中のキャラの現在の向き</param>
    private void updateInputLeftStick(Vector3 currentPos, Quaternion rotation)
    {
        //ゴールの地点決定
        //目標地点を決定していく
        Vector3 target = currentPos;
        // Set only when the destination is reached; it stops the stick from being written on that
        // frame.
        bool isFinishedMove = false;

        int animationState = playerUnit.Player.StateBehaviour.Output.animationState;

        //ゴール地点が見つからない場合
        if(0 >= corners.Count || corners[corners.Count -1].isPass)
        {
            //無風ゴール到着Yes、Pathcalcストップ
            //移動を止める
            return;
        }
        //未到達Cornerを目標地点候補とする
        for( int i = 1; i < corners.Count; ++i )
        {
            //コーナー到着までは目標の座標を返す
            Corner corner = corners[i];
            if( !corner.isPass )
            {

                Vector3 cornerpos = corner.position;

                var distance = new Vector2( Mathf.Abs( cornerpos.x - currentPos.x ), 
                                            Mathf.Abs( cornerpos.z - currentPos.z ) );
                var distanceHeight = Mathf.Abs( cornerpos.y - currentPos.y );
                var magnitude = distance.magnitude;

                // A corner is still ahead when it is at least 0.2 units away in XZ or at least 2
                // units away in height. Example: from (0.9,0,1), a corner at (1,0,1) is 0.1 away
                // and counts as reached.
                if( MAGNITUDE_NEAR_CORNER_THRESHOLD <= magnitude || MAGNITUDE_NEAR_CORNER_HEIGHT_THRESHOLD <= distanceHeight )
                {
                    target = cornerpos;
                    break;
                }
                else if( corner.actionOnOffMeshLinkStart != InputAction.None
                    && animationState != PlayerCharaStateKey.STATE_HASH_IDLE
                    && animationState != PlayerCharaStateKey.STATE_HASH_DASH )
                {
                    target = cornerpos;
                    break;
                }
                else 
                if ( i == corners.Count - 1 && MAGNITUDE_NEAR_CORNER_THRESHOLD > magnitude &&
                     MAGNITUDE_NEAR_CORNER_HEIGHT_THRESHOLD > distanceHeight )
                {
                    //無スタックゴール到着
                    corner.isPass = true;
                    // Writing the copy back matters: without it the destination would be found
                    // again on the next frame and OnMoveFinish would fire again.
                    corners[i] = corner;
                    isFinishedMove = true;
                    //移動を止める
                    OnMoveFinish?.Invoke();
                }
                else
                {
                    corner.isPass = true;
                    corners[i] = corner;
                }
            }
        }

        //目標地点に向かって入力操作を作る
        if( !isFinishedMove )
        {
            // If no corner was chosen, target is still currentPos, so the stick is set to zero.
            updateInputLeftStick( currentPos, target );
        }
    }

    /// <summary>
    /// スティック入力情報を更新する
    /// </summary>
    /// <param name="currentPos">制御中のキャラの現在位置</param>
    /// <param name="target">制御中のキャラがこれから走る地点</param>
    /// <param name="recognizeAddForce">外部から加わる力を考慮するか</param>
    private void updateInputLeftStick(Vector3 currentPos, Vector3 target, bool recognizeAddForce = true)
    {
        // External force correction is applied before the dead zone check.
        var direction = AdjustDirection( target, currentPos, recognizeAddForce );

        // Corrected directions shorter than 0.1 units zero the stick instead of pointing it in a
        // noisy direction.
        if( direction.sqrMagnitude <= 0.1f * 0.1f )
        {
            cpuInput.SetFloatInput( global::CpuInput.FloatInputType.HORIZONTAL, 0.0f );
            cpuInput.SetFloatInput( global::CpuInput.FloatInputType.VERTICAL, 0.0f );
        }
        else
        {
            updateInputLeftStick( direction );
        }
    }

    private void updateInputLeftStick(Vector3 direction)
    {
            // LookRotation turns the direction into a unit vector on the stick, so its length is
            // cpuSpeedRate (1, or 0.6 for tutorial CPUs) however far the target is.
            var moveVec = Quaternion.LookRotation( direction, Vector3.up ) * Vector3.forward * cpuSpeedRate;
        cpuInput.SetFloatInput( global::CpuInput.FloatInputType.HORIZONTAL, moveVec.x );
        cpuInput.SetFloatInput( global::CpuInput.FloatInputType.VERTICAL, moveVec.z );
    }

    /// <summary>
    /// 方向調整
    /// </summary>
    /// <param name="target"></param>
    /// <param name="current"></param>
    /// <returns></returns>
    private Vector3 AdjustDirection( Vector3 target, Vector3 current, bool recognizeAddForce = true )
    {
        var direction = target - current;
        var forceAdd = situationData.GetAddPower(playerUnit.EntryNumber);
        // Both vectors are flattened, so only horizontal force and distance affect the correction.
        forceAdd.y = 0f;
        direction.y = 0f;
        //とりあえず強制的にゴール方向にする
        var forceMagnitude = forceAdd.magnitude;
        
        // The raw direction is returned only when the force is weak and correction is turned off;
        // a strong force is corrected even when recognizeAddForce is false.
        if( forceMagnitude <= 0.1f && recognizeAddForce == false )
        {
            return direction;
        }
        var speed = situationData.GetMoveVector(playerUnit.EntryNumber);

        // Angle in degrees, 0 to 180, so its sine below is never negative.
        var theta = Vector3.Angle(forceAdd,direction);
        //初期力がないか速度が０の時は補正をしない
        if( speed <= 0f)
        {
            // When the character is standing still, the force correction is skipped, which also
            // avoids dividing by zero below.
            return direction;
        }


        //スピードと反対向きの力が検知された場合、力を普通の入力操作と同程度で上書きする。
        var directionAddPower = -1 * Mathf.Sin( theta * Mathf.Deg2Rad ) * (forceMagnitude * ConstantsForceMagunitudeToSpeed) * (direction.magnitude / speed);
        //求めた力も考慮した入力方向を返す

        return direction + forceAdd.normalized * directionAddPower;
    }

    /// <summary>
    /// キャラクターの見える範囲と発見した鬼プレイヤーの更新処理
    /// </summary>
    private void updateSightAngle()
    {
        //全プレイヤーユニット情報
        var bpus = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;

        //矢印演出の残り時間を減らす

        if( forceDitectArrowTargetRemainTime > 0f )
        {
            // The timer may end slightly below zero; only its sign is tested.
            forceDitectArrowTargetRemainTime -= Time.deltaTime;
        }

        if(playerUnit.TeamMember.Role == Role.Chaser)
        {
            updateOniSightAngle();
        }
        else if(playerUnit.TeamMember.Role == Role.Getter)
        {
            updateHitoSightAngle();
        }

        //発見した相手プレイヤー情報を置き換え
        if( playerUnit.TeamMember.Role == Role.Chaser && thinkLevel >= RECOGNIZED_TARGET_ARROW_LEVEL_THREASHOLD
            && forceDitectArrowTargetRemainTime > 0 )
        {
            //矢印演出中は矢印に取り込まれた相手を必ず発見状態にする
            var arrowTarget = gameMainDataStores.RespawnPositionStore.GetTargetEntryNumber(playerUnit.EntryNumber);
            // The unit list is indexed directly with the entry number here, while LookFirstTarget
            // searches by EntryNumber.
            var bpu = bpus[arrowTarget];
            if( !bpu.TeamMember.IsDown
                    && !enemyInMySightList.Exists(x => x == bpu) )
            {
                    enemyInMySightList.Add(bpu);
            }
        }
        else
        {
            foreach( var bpu in bpus )
            {
                //自分とは異なる属性を持ち且つ、視野範囲内であった場合以下の動作
                if( playerUnit.TeamMember.Team != bpu.TeamMember.Team
                        && isTargetPlayerInSight(sightDirection, bpu)
                        && !bpu.TeamMember.IsDown
                        && !enemyInMySightList.Exists(x => x == bpu) )
                {
                    enemyInMySightList.Add(bpu);
                }
            }
        }
        if( presightState != sightState )
        {
            presightState = sightState;
        }
    }

    /// <summary>
    /// 鬼視線方向更新処理
    /// </summary>
    private void updateOniSightAngle()
    {
        // Chasers drop a downed target from their sight logic and search instead.
        if( targetBPU != null && !targetBPU.TeamMember.IsDown )
        {
            //目標のプレイヤーへのベクトル
            var charaToCharaVec = situationData.GetCharaToCharaVectores( playerUnit.EntryNumber, targetBPU.EntryNumber );
            //目標へのベクトルが、現在の視野角方向に入っているか
            if( isTargetPlayerInSight( sightDirection, targetBPU ) )
            {
                //目標を見つけた場合の視野角方向回転処理
                sightState = SightState.TargetInSight;
                // Follows the seen target, turning at most the per-frame angular speed toward it.
                moveSightDirection( targetBPU.Rigidbody.position );
            }
            else 
            {
                //見失った場合の視野角方向回転処理
                sightState = SightState.TargetOutSight;

                if( sightMoveDir == SightMoveDirection.Non )
                {
                    var cross = Vector3.Cross( sightDirection,
                                                charaToCharaVec );
                    //0:Left 1:右 2:その他
                    sightMoveDir = cross.y >= 0 ? SightMoveDirection.Right : SightMoveDirection.Left;
                }
                moveSightDirection( sightMoveDir );
            }

        }
        else
        {
            //何も発見していない場合
            sightState = SightState.SearchTarget;

            //右方向に視野角方向回転処理
            moveSightDirection( SightMoveDirection.Right );
        }
    }

    /// <summary>
    /// 逃走者視線方向更新処理
    /// </summary>
    private void updateHitoSightAngle()
    {
        // Unlike the chaser version, a downed target is still tracked here.
        if( targetBPU != null )
        {
            //目標のプレイヤーへのベクトル
            var charaToCharaVec = situationData.GetCharaToCharaVectores( playerUnit.EntryNumber, targetBPU.EntryNumber );

            //目標へのベクトルが、現在の視野角方向に入っているか
            if( isTargetPlayerInSight( sightDirection, targetBPU ) )
            {
                //目標を見つけた場合の視野角方向回転処理
                sightState = SightState.TargetInSight;
                moveSightDirection( targetBPU.Rigidbody.position );
            }
            else
            {
                //見失った場合の視野角方向回転処理
                sightState = SightState.TargetOutSight;
                if( sightMoveDir == SightMoveDirection.Non )
                {
                    var cross = Vector3.Cross( sightDirection,
                                                charaToCharaVec );
                    //0:Left 1:右 2:その他
                    sightMoveDir = cross.y >= 0 ? SightMoveDirection.Right : SightMoveDirection.Left;
                }
                moveSightDirection( sightMoveDir );
            }

        }
        else
        {
            //何も発見していない場合
            sightState = SightState.SearchTarget;

            //見失った方向に基づいて視野角方向回転処理
            moveSightDirection( moveDirLoseSightOfTarget );
        }
    }

    /// <summary>
    /// 発見した敵プレイヤーリストを初期化
    /// </summary>
    private void resetSightEnemyList()
    {
        enemyInMySightList.Clear();
    }

    /// <summary>
    /// 視野角方向回転処理(SightMoveDirectionで指定した方向へ回転)
    /// </summary>
    /// <param name="sightMoveDirection"></param>
    private void moveSightDirection( SightMoveDirection sightMoveDirection, float rate = 1f )
    {
        // Left turns by negative degrees. At level 5 (60 degrees per second) and 60 frames per
        // second that is 1 degree per frame.
        var move = ( sightMoveDirection == SightMoveDirection.Left ? -1 : 1 ) * anglerVelocityPerSec * Time.deltaTime;
        sightDirection = Quaternion.Euler( 0.0f, move * rate, 0.0f ) * sightDirection;
    }

    /// <summary>
    /// ターゲット方向へ視野角方向回転処理
    /// </summary>
    /// <param name="target">ターゲット</param>
    private void moveSightDirection( Vector3 target )
    {
        //見つけた相手への方向ベクトル
        var toEnemy = target - PlayerUnit.Rigidbody.position;
        //ベクトルを水平方向に固定
        toEnemy.y = 0;

        //固定しないと、この結果が0になることがある
        var cross = Vector3.Cross( sightDirection, toEnemy );
        // The clamp below limits the turn to this angle, so the cone stops on the target instead
        // of swinging past it.
        var angle = Vector3.Angle( sightDirection, toEnemy );
        //フレームレートで除算をしない
        var move = anglerVelocityPerSec * Time.deltaTime;

        //Push
        float yd = ( cross.y >= 0 ? +1.0f : -1.0f ) * Mathf.Clamp( angle, 0.0f, move );

        // Per-frame step: min(angle, speed * deltaTime), with its sign taken from the cross
        // product.
        sightDirection = Quaternion.Euler( 0.0f, yd, 0.0f ) * sightDirection;
    }

    /// <summary>
    /// Snaps the cone to face the target at once, unlike the gradual turns.
    /// </summary>
    private void forceMoveSightDirection(Vector3 target)
    {
        var toEnemy = target - PlayerUnit.Rigidbody.position;
        //ベクトルを水平方向に固定
        toEnemy.y = 0;

        sightDirection = toEnemy.normalized;
    }
    
    /// <summary>
    /// プレイヤーが視野内面によって認識可能かを判定
    /// </summary>
    /// <param name="sightVelocity"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    private bool isTargetPlayerInSight( Vector3 sightVelocity, IBattlePlayerUnit target )
    {
        //索敵スキル時は必ず視野に入る
        if(situationData.IsTargetPlayerSightState( playerUnit.EntryNumber , ICpuSituationData.PlayerSightState.UseSearching ) )
        {
            // The order of checks matters: searching, key charging and very close range all count
            // as seen before range and cone are tested.
            return true;
        }
        //距離の２乗値を求める
        float sqrMagnitude = situationData.GetSqrDistanceBwCharacters( playerUnit.EntryNumber, target.EntryNumber );

        //key充電中は必ず視野に入る処理
        if( situationData.IsTargetPlayerSightState( target.EntryNumber,
                        ICpuSituationData.PlayerSightState.ChargingKey ) )
        {
            // A target charging its key is seen from any distance unless it has the hide-on-map
            // effect.
            if(!situationData.IsTargetPlayerSightState( target.EntryNumber,
                        ICpuSituationData.PlayerSightState.HideMapEffect ) )
            { return true; }
        }

        if( sqrMagnitude <= SQR_DIST_FIND_ENEMY_REGARDLESS_SIGHT_ANGLE )
        {
            return true;
        }

        // The range is compared in squared units. At level 3 the range is 40, so this limit is
        // 1600.
        if( sqrMagnitude > recognizeSqrDistance )
        {
            return false;
        }

        //２本のベクトル
        var charaToCharaVec = situationData.GetCharaToCharaVectores(playerUnit.EntryNumber, target.EntryNumber);
        charaToCharaVec.y = 0f;

        //成す角度を計算（π以上はならない）
        return Vector3.Angle( sightVelocity, charaToCharaVec ) <= ( sightAngle / 2.0f );
    }

    public float GetRefreashThinkTime()
    {
        // The crisis check uses the key-collection think whatever the role.
        var isCrisisState = thinkHitoCollectKey.OnCrisis(targetBPU);
        // Returns 0.7 to 1.3 seconds normally; in crisis, dividing by 0.5 doubles it to 1.4 to 2.6
        // seconds.
        return (THINK_REFREASH_TIME + UnityEngine.Random.Range(-0.3f,0.3f)) / (isCrisisState ? 0.5f : 1f);
    }

    /// <summary>
    /// ゲーム進行フェイズ変更検知
    /// </summary>
    /// <param name="fromP"></param>
    /// <param name="toP"></param>
    private void onChangePhase( GameMainPhaseDefine.Phase fromP, GameMainPhaseDefine.Phase toP )
    {

        // Must match the phases updateInput accepts, so path calculation and input run in the same
        // phases.
        if( toP == GameMainPhaseDefine.Phase.SuddenDeath || toP == GameMainPhaseDefine.Phase.Normal || toP == GameMainPhaseDefine.Phase.OverTime )
        {
            isEnablePhase = true;
        }
        else
        {
            isEnablePhase = false;
        }

        // After an entry or role-change demo, the old path is discarded and the sight faces the
        // first target again.
        if ( toP == GameMainPhaseDefine.Phase.EntryDemoExit || toP == GameMainPhaseDefine.Phase.RoleChangeExit )
        {
            //キャラのデモが終了した時点で経路計算を行う
            corners.Clear();

            LookFirstTarget();
        }

        if( isEnablePhase )
        {
            // Entering an active phase faces the first target again and, for chasers, restarts the
            // arrow timer. It also resets every think object and asks for a new route.
            LookFirstTarget();
            foreach(var think in cpuThinkList )
            {
                think.ResetState();
                think.OnRoleChange();
            }

            OnMoveFinish?.Invoke();
        }
    }

    /// <summary>
    /// 最初の視界方向を決定する
    /// </summary>
    private void LookFirstTarget()
    {
        var bpus = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        var distance = float.MaxValue;

        // Chasers face their arrow target at once and start the timer that keeps that target
        // counted as seen.
        if(playerUnit.TeamMember.Role == Role.Chaser)
        {
            //鬼だった場合は対応した逃走者の方向を正面とする
            var arrowTarget = gameMainDataStores.RespawnPositionStore.GetTargetEntryNumber(playerUnit.EntryNumber);
            var target = bpus.FirstOrDefault(x => x.EntryNumber == arrowTarget);
            //矢印演出が済んだ状態にするため、矢印向けになる際先にターゲット視線にする。（初期１枚目の加担が倍になるのを防ぐため)
            forceMoveSightDirection(target.Rigidbody.position);

            //矢印演出を行うよう設定する。
            forceDitectArrowTargetRemainTime = FORCE_DITECT_ARROW_TARGET_TIME;

            return;
        }

        // Getters end up facing the nearest unit on another team, including downed ones. The sight
        // snaps to each closer unit in turn as the loop goes.
        foreach( var bpu in bpus )
        {
            //敵対関係にある相手を
            if( playerUnit.TeamMember.Team != bpu.TeamMember.Team )
            {
                //距離を算出する
                var tmpDistance = situationData.GetSqrDistanceBwCharacters( playerUnit.EntryNumber, bpu.EntryNumber );

                //一番近い相手の方へ向く。
                if(distance > tmpDistance)
                {
                    distance = tmpDistance;
                    forceMoveSightDirection(bpu.Rigidbody.position);
                }
            }
        }
    }

    /// <summary>
    /// 死亡時処理
    /// </summary>
    private void OnDown(int killer,int target,int remain)
    {
        //操作キャラクターを殺してしまったとき
        if(killer == playerUnit.EntryNumber)
        {
            foreach(var think in cpuThinkList)
            {
                think.ResetState();
            }
            OnMoveFinish?.Invoke();
        }
    }
    
    private void OnResetDown(int entryNumber)
    {
        //復帰キャラ
        if(entryNumber == playerUnit.EntryNumber)
        {
            foreach(var think in cpuThinkList)
            {
                think.ResetState();
            }
            //考慮範囲が初期化されるため,探索を促す
            OnMoveFinish?.Invoke();
        }
    }

    private void OnChangePlayerKeyPower(int en,int oldVal,int newVal)
    {
        if(en == playerUnit.EntryNumber)
        {
            // キー保持数による思考外判定を行う際次ルートを探索する
            if(oldVal > 0 && newVal <= 0)
            {
                OnMoveFinish?.Invoke();
            }
        }
     }

     private void OnCloseShutter(int actEntryNumber, ISwitchedShutter shutter)
    {
        // シャッターを閉じた時次ルートを探索する
        if(actEntryNumber == playerUnit.EntryNumber)
        {
            // Not awaited: the handler returns at once and OnMoveFinish runs about 500 ms later.
            DelayRefeshAsync(500);
        }
    }

    private async Task DelayRefeshAsync(int miliSeconds)
    {
        await Task.Delay( miliSeconds );
        OnMoveFinish?.Invoke();
    }

    /// <summary>
    /// CPU性格パラメータから思考オブジェクトを初期化する
    /// </summary>
    /// <param name="property">性格を指定</param>
    private void InitThinkType(CpuProperty property,CpuPersonalityData cpuPersonality = new CpuPersonalityData())
    {
        // Each branch builds a full set of seven think objects of one family, so the set is never
        // mixed.
        if( property == CpuProperty.Tutorial )
        {
            thinkHitoCollectKey = new CpuHitoCollectKeyPowerTutorial();
            thinkHitoGotoGoal = new CpuHitoGoToGoalTutorial();
            thinkOniChase = new CpuOniChaseTutorial();
            thinkOniDefence = new CpuOniDefenceTutorial();

            thinkUseSkillTiming = new CpuThinkUseSkillTimingTutorial();
            thinkUseItemTiming = new CpuThinkUseItemTimingTutorial();
            thinkUseAbilityTiming = new CpuThinkUseAbilityTimingTutorial();
        }
        else if( property == CpuProperty.Beginner )
        {
            thinkHitoCollectKey = new BeginnerCpuHitoCollectKeyPower();
            thinkHitoGotoGoal = new BeginnerCpuHitoGoToGoal();
            thinkOniChase = new BeginnerCpuOniChase();
            thinkOniDefence = new BeginnerCpuOniDefence();

            thinkUseSkillTiming = new BeginnerCpuThinkUseSkillTiming();
            thinkUseItemTiming = new BeginnerCpuThinkUseItemTiming();
            thinkUseAbilityTiming = new BeginnerCpuThinkUseAbilityTiming();
        }
        else
        {
            thinkHitoCollectKey = new CpuHitoCollectKeyPowerNormal();
            thinkHitoGotoGoal = new CpuHitoGoToGoalNormal();
            thinkOniChase = new CpuOniChaseNormal();
            thinkOniDefence = new CpuOniDefenceNormal();

            thinkUseSkillTiming = new CpuThinkUseSkillTimingNormal();
            thinkUseItemTiming = new CpuThinkUseItemTimingNormal();
            thinkUseAbilityTiming = new CpuThinkUseAbilityTimingNormal();
        }

        // Each think object gets its own personality skill level; the ability and item think
        // objects use the current thinkLevel instead.
        thinkHitoGotoGoal.Initialize( gameMainDataStores, playerUnit, situationData,cpuPersonality.HitoEscapeAttack.PlaySkillLevel );
        thinkHitoCollectKey.Initialize( gameMainDataStores, playerUnit, situationData,cpuPersonality.HitoCollectKey.PlaySkillLevel  );
        thinkOniChase.Initialize( gameMainDataStores, playerUnit, situationData, cpuPersonality.OniChase.PlaySkillLevel );
        thinkOniDefence.Initialize( gameMainDataStores, playerUnit, situationData, cpuPersonality.OniDefence.PlaySkillLevel );
        thinkUseSkillTiming.Initialize( gameMainDataStores, playerUnit, situationData,cpuPersonality.HitoUseItem.PlaySkillLevel  );
        thinkUseAbilityTiming.Initialize( gameMainDataStores, playerUnit, situationData, thinkLevel );
        thinkUseItemTiming.Initialize( gameMainDataStores, playerUnit, situationData, thinkLevel );


        // Called with thinkLevel before any caller changes it; ForceChangeThinkLevel calls
        // OnChangeLevel again with the new level.
        OnChangeLevel( thinkLevel );

        // The list is rebuilt in this fixed order, which SetLevel, ResetState, OnRoleChange and
        // Dispose loops follow.
        cpuThinkList.Clear();

        cpuThinkList.Add(thinkHitoGotoGoal);
        cpuThinkList.Add(thinkHitoCollectKey);
        cpuThinkList.Add(thinkOniChase);
        cpuThinkList.Add(thinkOniDefence);
        cpuThinkList.Add(thinkUseSkillTiming);
        cpuThinkList.Add(thinkUseAbilityTiming);
        cpuThinkList.Add(thinkUseItemTiming);
    }


    /// <summary>
    /// CPUの思考レベル変更に伴う変化
    /// </summary>
    /// <param name="Level">今契機CPU思考スピード段階</param>
    protected void OnChangeLevel( int Level )
    {
        // The lost-sight turn side is re-rolled on every level change, so it can differ between
        // calls at the same level.
        moveDirLoseSightOfTarget = UnityEngine.Random.Range(0f, 1f) > 0.5f ? SightMoveDirection.Right : SightMoveDirection.Left;
        // Arguments are cone width in degrees, turn speed in degrees per second and sight range.
        // Example: level 9 sees 50 degrees wide, turns 150 degrees per second and sees 66 units
        // (4356 squared).
        switch( Level )
        {

            case 0:
                //旧　チュートリアル用CPU　初期設定
                setTargetJudgeThreshold(60.0f, 15f, 30f);
                break;
            case 1:
                //現在CPU難易度レベル１　雑魚的
                setTargetJudgeThreshold(60.0f, 15f, 30f);
                break;
            case 2:
                //現在CPU難易度レベル2　雑魚的
                setTargetJudgeThreshold(50.0f, 25f, 35f);
                break;
            case 3:
                //現在CPU難易度レベル3 平凡的
                setTargetJudgeThreshold(45.0f, 35f, 40f);
                break;
            case 4:
                //現在CPU難易度レベル4 平凡的
                setTargetJudgeThreshold(45.0f, 45f, 45f);
                break;
            case 5:
                //現在CPU難易度レベル5 エリートレベル
                setTargetJudgeThreshold(40.0f, 60f, 50f);
                break;
            case 6:
                //現在CPU難易度レベル6 エリートレベル
                setTargetJudgeThreshold(40.0f, 80f, 54f);
                break;
            case 7:
                //現在CPU難易度レベル7 達人級
                setTargetJudgeThreshold(45.0f, 100f, 58f);
                break;
            case 8:
                //現在CPU難易度レベル8 達人級
                setTargetJudgeThreshold(45.0f, 120f, 62f);
                break;
            case 9:
                //現在CPU難易度レベル9 達人級
                setTargetJudgeThreshold(50.0f, 150f, 66f);
                break;
            // Levels outside 0 through 9 use a 30-degree cone, 30 degrees per second and a range
            // of 30.
            default:
                //不明なレベル
                setTargetJudgeThreshold(30.0f, 30f, 30f);
                break;
        }

}

    public bool IsPathCalcEnable()
    {
        // Path calculation is held back only while heading to boot a shutter with a path of at
        // least three corners, so that path stays in use.
        var isOtherThanShutterOpen = targetAction != CpuTargetAction.TO_HITO_COLLECT_BOOT_SHUTTER;
        // Outside the active phases it returns false whatever the target action is.
        return (isOtherThanShutterOpen || !(corners != null && corners.Count >= 3)) && isEnablePhase;
    }

    /// <summary>
    /// 認識距離、視野角、視線変更の際の角中心を設定
    /// </summary>
    /// <param name="sAngle"></param>
    /// <param name="sAngleVelocity"></param>
    /// <param name="recognizeDistance"></param>
    private void setTargetJudgeThreshold( float sAngle, float sAngleVelocity, float recognizeDistance )
    {
        sightAngle = sAngle;
        anglerVelocityPerSec = sAngleVelocity;
        // Squared here so isTargetPlayerInSight can compare it with squared distances without a
        // square root.
        recognizeSqrDistance = Mathf.Pow( recognizeDistance, 2.0f );
    }
    
    private CpuAgentBrain.InputAction GetActionByObjectTag(GameObject obj)
    {
        // Tags on the off-mesh link object pick the button sent at the link start; an untagged
        // link needs no button.
        if( obj.tag == "NeedJump" )       return InputAction.Jump;
        if( obj.tag == "NeedSliding" )  return InputAction.Slide;
        if( obj.tag == "BreakableObject" )   return InputAction.Action;

        return InputAction.None;
    }
}
