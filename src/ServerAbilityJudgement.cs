/*
 * Decides, for one ability of one player entry, whether the ability's activation condition holds
 * right now, and marks which players receive its effect in a bool list indexed by entry number.
 * CheckEnableEffect first clears the list and gates the ability by phase flags that OnChangePhase
 * keeps from phase-change events. It then stores the result of the data set's timing delegate,
 * applies role, input and motion filters, and finally lets SetTarget mark the targets. Stateful
 * checks, such as dash consumption and passing through jump or sliding points, keep their progress
 * between calls in the data set's JudgeParamIntList, which InitJudgeParamList sizes with
 * NoJudgeVal. CheckExistLastingEffect refreshes the remaining effect time whenever any target is
 * marked, and keeps marking targets while that time remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ChaseGame.GameConstants;

// 効果発動条件 判定プロセス

/// <summary>
/// サーバー動作用効果発動条件判定クラス
/// </summary>
public class ServerAbilityJudgement : IAbilityJudgement {

    // 定数変数
    // 判定処理関連
    private const int NoJudgeVal = -1;

    /// Dash判定内における、リストインデックス
    private enum CheckDashJudgeListIndex
    {
        /// <summary>
        /// Slots of JudgeParamIntList used by CheckEnableDash: beforeGauge keeps the gauge rate
        /// seen on the previous call, and remain keeps how much gauge still has to be consumed;
        /// both hold NoJudgeVal (-1) while no dash is being tracked.
        /// </summary>
        beforeGauge = 0,
        remain      = 1
    }

    // 自機潜り抜けJPSP判定関数以下全般
    // int型リストに状態を格納する
    private enum ThroughState
    {
        /// <summary>
        /// CheckEnableThroughJPSP keeps its progress as one int in list slot 0, which is the value
        /// of Wait; the numbers of these members match the case labels 0 to 4 of that state
        /// machine, while NoJudgeVal (-1) marks a freshly created slot.
        /// </summary>
        Wait        = 0,
        InAction    = 1,
        Correct     = 2,
        Finish      = 3,
        Interval    = 4,
    }

    /// CheckTeamScore判定内における、Type
    private enum CheckTeamScoreType
    {
        /// <summary>
        /// Selects the comparison in CheckEnableByTeamScore: Win and Lose compare the score
        /// difference with the requirement value, while Eqaul only checks for a zero difference.
        /// </summary>
        Win = 0,
        Lose,
        Eqaul,
    }

    // インスタンス変数
    /// <summary>ゲームメイン DataStores</summary>
    private IGameMainDataStores gameMainDataStores;
    
    /// キャラ操作可能なフェーズかどうか
    private bool isControlableCharaPhase = false;

    /// マッチメイキング中か
    private bool inMatchMaking = false;


    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="iGMDS">ゲームメイン DataStores</param>
    public ServerAbilityJudgement(IGameMainDataStores iGMDS) {
        // The phase flags are updated only through this subscription, so until the first phase
        // change both stay false. Until then CheckEnableEffect rejects every ability whose
        // targetParam is not ExtraShowTargetArrowTime and whose requirement is not GameStart,
        // RoleChange or RoleChangeProbability.
        gameMainDataStores = iGMDS;
        gameMainDataStores.PhaseStore.OnChange += OnChangePhase;

        // 破棄処理を登録する
        gameMainDataStores.OnDispose += onDisposeGameMainDataStore;
    }

    /// <summary>
    /// 破棄処理
    /// </summary>
    private void onDisposeGameMainDataStore() {
        // Removing both handlers on dispose stops phase tracking; the OnDispose handler also
        // removes itself, so it runs at most once per registration.
        gameMainDataStores.PhaseStore.OnChange -= OnChangePhase;
        gameMainDataStores.OnDispose -= onDisposeGameMainDataStore;
    }
    
    /// <summary>
    /// 発動条件達成しているか判定する関数
    /// </summary>
    /// <param name="entryNumber">PlayerEntryNumber</param>
    /// <param name="abilityDataSet">効果データ</param>
    /// <param name="targetList">効果を受けるキャラクター一覧</param>
    public void CheckEnableEffect(int entryNumber, IJudgeAbilityDataSet abilityDataSet, List<bool> targetList) {

        // 要求をセット
        AbilityRequirement requirement = abilityDataSet.Parameter.requirement;

        // 前の判定で送られたtargetListを初期化
        ResetTarget(targetList);

        // ※※※※※修正：効果時間延長機能 (START)
        if (abilityDataSet.Parameter.targetParam == AbilityEffectTargetParam.ExtraShowTargetArrowTime)
        {
            // ExtraShowTargetArrowTime skips the phase check below and is blocked only during
            // matchmaking, so it can be judged even in phases where characters cannot be
            // controlled.
            if (inMatchMaking)
            {
                // Returning here leaves targetList all false because ResetTarget already ran, so
                // no player receives the effect on this call.
                return;
            }
        }
        else 
        // ※※※※※修正：効果時間延長機能 （END）
        {
            // フェーズ条件
            if (isControlableCharaPhase == false && 
                requirement != AbilityRequirement.GameStart && 
                requirement != AbilityRequirement.RoleChange &&
                requirement != AbilityRequirement.RoleChangeProbability)
            {
                // Outside Normal, OverTime, SuddenDeath and MatchMaking, only GameStart,
                // RoleChange and RoleChangeProbability go on to be judged.
                return;
            }
        }

        // ※※※※※修正：チェイスバトル：キー確保数が増える効果が発動する不具合
        // キー確保数が増える効果は、オンラインバトルを考慮していないため、
        // マッチメイキング中は、仕様を考慮したチェックをしない。
        if (inMatchMaking && abilityDataSet.Parameter.targetParam == AbilityEffectTargetParam.SkillGaugeChangedFixedVal)
        {
            return;   
        }

        // 能力持ちのプレイヤーを取得
        IBattlePlayerUnit unit = this.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];

        // InRange is the one requirement that writes targets itself: CheckEnableInRange marks
        // nearby friends or enemies directly, and the timing flag is forced true. The final
        // SetTarget below is skipped for it.
        if (requirement == AbilityRequirement.InRange)
        {
            // 範囲条件の時
            // 対象が自分でないため、
            // 対象者を特定してから判定を行う
            CheckEnableInRange(entryNumber, abilityDataSet, targetList);

            abilityDataSet.IsTimingRequirementCollected = true;
        }
        else 
        {
            // A null timing delegate yields a null bool?, which falls to the else branch and
            // counts as not met.
            bool? timingJudgement = abilityDataSet.JudgeTimingRequirementFunc?.Invoke(entryNumber, abilityDataSet);
            // XOR flips the result when isReverseRequirement is set: true ^ true gives false and
            // false ^ true gives true, while a false flag leaves the result unchanged.
            if (timingJudgement.HasValue == true)  
            {
                // ※※※※※修正：ゲームフェイス ３ゲーム目 指定キャラ２０%　スキル効果
                // 条件達成判定を反転できるようにする
                abilityDataSet.IsTimingRequirementCollected = timingJudgement.Value ^ abilityDataSet.Parameter.isReverseRequirement;
            }
            else
            {
                abilityDataSet.IsTimingRequirementCollected = false;
            }
        } 

        // role
        if (CheckRoleRequirement(unit.TeamMember.Role, abilityDataSet.Parameter.requirementRole) == false)
        {
            // Role, input and motion act as filters after the timing flag is stored. Failing any
            // of them clears targets already written by CheckEnableInRange, but
            // IsTimingRequirementCollected keeps the value set above.
            ResetTarget(targetList);
            return;
        }

        // input 
        if (CheckInputRequirement(unit.SyncUseCase.ChaseBattleInput, abilityDataSet.Parameter.requirementInput) == false)
        {
            ResetTarget(targetList);
            return;
        }

        // motion
        if (CheckMotionRequirement(unit, abilityDataSet.Parameter.motionRequirement) == false)
        { 
            ResetTarget(targetList);
            return;
        }

        // targetを設定。
        if (abilityDataSet.IsTimingRequirementCollected == true &&
            requirement != AbilityRequirement.InRange)
        {
            // For every requirement other than InRange, targets are set only when the timing
            // result, after any reversal, is true and all three filters passed.
            SetTarget(entryNumber, abilityDataSet, targetList);
        }
    }

    /// <summary>
    /// 判定関数を返す（種類が増えたらこの関数内を修正する）
    /// </summary>
    /// <param name="requirement">発動条件フラグ</param>
    /// <returns>判定を行う関数参照</returns>
    public Func<int, IJudgeAbilityDataSet, bool> GetJudgeFunc(AbilityRequirement requirement) {

        // Returns a judge delegate for the requirement. The Through and TeamScore cases wrap
        // shared helpers in lambdas that fix their extra arguments. Requirements not listed get
        // null, and that includes InRange, which CheckEnableEffect handles itself.
        switch (requirement) {
            // 無条件の判定は固定値を返す
            case AbilityRequirement.Always:
                return CheckEnableUnconditional;

            // ダッシュゲージ参照条件
            // スキルを持っているキャラがダッシュゲージ消費しているときのみ
            // ゲージが残っている場合に、効果を標的に与える    
            case AbilityRequirement.Dash:
                return CheckEnableDash;

            // 落下条件
            // スキルを持っているキャラが落下中に、効果を標的に与える
            case AbilityRequirement.Fall:
                return CheckEnableFall;

            // 自機JP/SP潜り抜け条件
            // ジャンプ可能ポイント/スライディング可能ポイントを持っているギミック下をくぐった後に
            // JP/SPでギミックを抜けた場合に、発動する
            case AbilityRequirement.ThroughJumpPoint:
                // Jump point only: the sliding branch of the state machine is disabled by passing
                // false for enableSP.
                return (int entryNum, IJudgeAbilityDataSet ads) => {
                    return CheckEnableThroughJPSP(true, false, entryNum, ads);
                };
            case AbilityRequirement.ThroughSlidingPoint:
                return (int entryNum, IJudgeAbilityDataSet ads) => {
                    return CheckEnableThroughJPSP(false, true, entryNum, ads);
                };
            // With both flags on, either a jump under a jump point or a slide over a sliding point
            // advances the state machine.
            case AbilityRequirement.ThroughJPSP:
                return (int entryNum, IJudgeAbilityDataSet ads) => {
                    return CheckEnableThroughJPSP(true, true, entryNum, ads);
                };
            
            // 味方インレンジ条件
            // スキルを持っているキャラの近く(指定距離内)に味方がいるときに、効果を与える
            case AbilityRequirement.NearFriend:
                return CheckEnableFriendInRange;

            // エネミー・アウトレンジ条件
            // スキルを持っているキャラの近く(指定距離内)に敵がいないときに、効果を与える
            case AbilityRequirement.NotNearEnemy:
                return CheckEnableEnemyOutRange;

            // エネミーインレンジ条件
            // スキルを持っているキャラの近く(指定距離内)に敵がいるときに、効果を与える
            case AbilityRequirement.NearEnemy:
                return CheckEnableEnemyInRange;

            // ダッシュ量A以上条件
            // ダッシュ量(ゲージ)がAパーセント以上
            case AbilityRequirement.OverCertainValOfDashGauge:
                return CheckEnableOverSertainValOfDashGauge;
            // ダッシュ量A以下条件
            // ダッシュ量(ゲージ)がAパーセント以下
            case AbilityRequirement.UnderCertainValOfDashGauge:
                return CheckEnableUnderSertainValOfDashGauge;

            // 特性ポイントL2%以上残っている場合条件
            case AbilityRequirement.OverCertainValOfAbilityPoint:
                return CheckEnableOverSertainValOfAbilityPoint;

            // 親の特性ポイントがL2%以上残っている場合条件
            case AbilityRequirement.OverCertainValOfParentAbilityPoint:
                return CheckEnableOverSertainValOfParentAbilityPoint;

            // キー確保が指定数以上の場合条件
            case AbilityRequirement.OverCertainValOfKeyPower:
                return CheckEnableOverSertainValOfKeyPower;

            // 降参ポイントがP2のとき条件
            case AbilityRequirement.SoulCount:
                return CheckEnableSoulCount;

            // 所持アイテムチェック
            case AbilityRequirement.PossessingBattleItem:
                return CheckPossessItem;
            
            // WaitWarp条件
            case AbilityRequirement.WaitWarp:
                return CheckEnableWaitWarpPoint;
            // キーマッチ専用 条件
            case AbilityRequirement.TeamScoreWin:
                // The three TeamScore requirements share one helper, and the enum value passed in
                // picks the comparison.
                return (int entryNum, IJudgeAbilityDataSet ads ) => {
                    return CheckEnableByTeamScore(CheckTeamScoreType.Win, entryNum, ads);
                };
            case AbilityRequirement.TeamScoreLose:
                return (int entryNum, IJudgeAbilityDataSet ads ) => {
                    return CheckEnableByTeamScore(CheckTeamScoreType.Lose, entryNum, ads);
                };
            case AbilityRequirement.TeamScoreEqual:
                return (int entryNum, IJudgeAbilityDataSet ads ) => {
                    return CheckEnableByTeamScore(CheckTeamScoreType.Eqaul, entryNum, ads);
                };
            // 残り時間 未満 条件
            case AbilityRequirement.UnderCertainValOfRemainTime: 
                return CheckEnableRemainTime;

            // ロール情報を見る条件はバッファの発動条件を見ること。
            // CheckEnableEffectを参照。
            case AbilityRequirement.RoleChange:
            // Event-type requirements share CheckEnableCorrectRequirement, which returns true once
            // for each time the CorrectRequirement flag is raised and then clears it.
            case AbilityRequirement.RoleChangeProbability:
            case AbilityRequirement.DefeatEnemy:
            case AbilityRequirement.Defeated:
            case AbilityRequirement.OpenGoal:
            case AbilityRequirement.GameStart:
            case AbilityRequirement.EnterChargePoint:
            case AbilityRequirement.LeaveChargePoint:
            case AbilityRequirement.GetKeyPower:
            case AbilityRequirement.CloseShutter:
            case AbilityRequirement.CrushShutter:

            // アンチセコム
            case AbilityRequirement.DefeatFriend:
            case AbilityRequirement.DefeatHito:

            case AbilityRequirement.Revive:
            case AbilityRequirement.ExecWarp:
            case AbilityRequirement.ExecWarpPoint:
            case AbilityRequirement.ExecGimmik:
            case AbilityRequirement.UseBattleItem:
            case AbilityRequirement.UseSkill:
                return CheckEnableCorrectRequirement;

            default:
                return null;
        }
    }


    /// <summary>
    /// 標的リストに対象がいる場合は効果時間をセットし、
    /// 効果時間が残っている間は標的を設定する
    /// </summary>
    /// <param name="entryNumber">PlayerEntryNumber</param>
    /// <param name="abilityDataSet">効果データ</param>
    /// <param name="targetList">標的リスト</param>
    public void CheckExistLastingEffect(int entryNumber, IJudgeAbilityDataSet abilityDataSet, List<bool> targetList) {

        // Any true entry refreshes EffectRemainTime to the full effective time; the loop does not
        // stop at the first match, but later matches only reassign the same value.
        foreach (bool target in targetList) {
            if (target == true) {
                abilityDataSet.EffectRemainTime = abilityDataSet.GetEffectiveTime();
            }
        }

        // 影響を受けた場合
        if (abilityDataSet.EffectRemainTime > 0f) {
            // While time remains, targets are added on top of whatever the list already holds,
            // following the ability's targetPlayer rule; the list is not cleared here.
            SetTarget(entryNumber, abilityDataSet, targetList);
        }
    }


    /// <summary>ゲームメイン BattlePlayerUnitRoot</summary>
    private IBattlePlayerUnitRoot BattlePlayerUnitRoot {
        get {  return gameMainDataStores.BattlePlayerUnitRoot; }
    }

    #region 機能別関数

    /// <summary>
    /// sendListの初期化
    /// </summary>
    /// <param name="targetList">初期化するtargetList</param>
    private void ResetTarget(List<bool> targetList) {
        // Clears in place instead of replacing the list, so the caller's list keeps the length
        // that SetTarget and CheckEnableInRange index by entry number.
        for (int i = 0; i < targetList.Count; i++) {
            targetList[i] = false;
        }
    }

    /// <summary>
    /// targetPlayer として、設定された種類に合わせて標的リストを作成する関数
    /// </summary>
    /// <param name="entryNumber">PlayerEntryNumber</param>
    /// <param name="targetList">標的リスト</param>
    /// <param name="abilityDataSet">IAbilityDataSet型</param>
    private void SetTarget(int entryNumber, IAbilityDataSet abilityDataSet, List<bool> targetList) {

        // ability持ちのキャラ
        IBattlePlayerUnit unit = this.BattlePlayerUnitRoot.BattlePlayerUnit(entryNumber);

        // Team membership is decided by comparing Role values. Each case only sets entries to true
        // and never clears any, and a targetPlayer not listed leaves the list unchanged. Example:
        // owner 0 and entry 2 share a role, so MyTeam marks 0 and 2 while Friend marks only 2.
        switch (abilityDataSet.Parameter.targetPlayer) {
            // 自分
            case AbilityEffectTargetPlayer.Myself:
                targetList[entryNumber] = true;
                break;
            // 自分と同陣営
            case AbilityEffectTargetPlayer.MyTeam:
                foreach (IBattlePlayerUnit battlePlayerUnit in this.BattlePlayerUnitRoot.BattlePlayerUnits) {
                    if (battlePlayerUnit.TeamMember.Role == unit.TeamMember.Role) {
                        targetList[battlePlayerUnit.EntryNumber] = true;
                    }
                }
                break;
            // フレンド（自分と同陣営の自分以外のキャラ）
            case AbilityEffectTargetPlayer.Friend:
                foreach (IBattlePlayerUnit battlePlayerUnit in this.BattlePlayerUnitRoot.BattlePlayerUnits) {
                    if (battlePlayerUnit.TeamMember.Role == unit.TeamMember.Role &&
                        battlePlayerUnit.EntryNumber != entryNumber) {

                        targetList[battlePlayerUnit.EntryNumber] = true;
                    }
                }
                break;
            // エネミー（自分と異なる陣営のキャラ）
            case AbilityEffectTargetPlayer.Enemy:
                foreach (IBattlePlayerUnit battlePlayerUnit in this.BattlePlayerUnitRoot.BattlePlayerUnits) {
                    if (battlePlayerUnit.TeamMember.Role != unit.TeamMember.Role) {
                        targetList[battlePlayerUnit.EntryNumber] = true;
                    }
                }
                break;
        }
    }
    #endregion

    #region CheckEnable用関数

    /// <summary>
    /// RuleDefinition.Role.NONEでない場合、自分の陣営を判定条件にする
    /// </summary>
    /// <param name="playerRole">プレイヤー陣営</param>
    /// <param name="requirement">条件陣営</param>
    /// <returns>陣営条件を満たしているか</returns>
    private bool CheckRoleRequirement(Role playerRole, Role requirement) {
        // Role.NONE means there is no role restriction; any other value requires the owner to have
        // exactly that role.
        if (requirement != ChaseGame.GameConstants.Role.NONE && playerRole != requirement) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// 条件指定された種類のinput判定関数
    /// </summary>
    /// <param name="input">入力</param>
    /// <param name="requirementInput">入力条件</param>
    /// <return>設定した条件に入力が一致しているか</return>
    private bool CheckInputRequirement(IChaseBattleInput input, AbilityEffectRequirementInput requirementInput) {
         // Stick passes on any non-zero axis, JumpButton also accepts the special button, and an
         // input requirement not listed here fails.
         switch (requirementInput) {
            case AbilityEffectRequirementInput.None:
                return true;
            case AbilityEffectRequirementInput.Stick:
                return Mathf.Abs(input.GetHorizontal()) > 0.0f || Mathf.Abs(input.GetVertical()) > 0.0f;
            case AbilityEffectRequirementInput.ActionButton:
                return input.IsActionButtonPress();
            case AbilityEffectRequirementInput.JumpButton:
                return input.IsJumpButtonPress() || input.IsSpecialButtonPress();
            case AbilityEffectRequirementInput.SlidingButton:
                return input.IsSlideButtonPress();
            case AbilityEffectRequirementInput.DashButton:
                return input.IsDashButtonPress();
            default:
                return false;
        }
    }

    /// <summary>
    /// 条件指定された種類のmotion判定関数
    /// </summary>
    /// <param name="iBPU">プレイヤー</param>
    /// <param name="requirement">モーション条件</param>
    /// <returns>指定された条件に対し、モーションが一致しているか</returns>
    private bool CheckMotionRequirement(IBattlePlayerUnit iBPU, AbilityCharaMotionRequirement requirement) {

        // A unit without a Player fails even for None, so CheckEnableEffect drops the effect in
        // that case.
        if (iBPU == null || iBPU.Player == null) {
            return false;
        }

        GimmickMotionType gimmickMotionType = iBPU.Player.StateBehaviour.ShareData.gimmickMotion;
        // While a gimmick motion other than None or Parasol is playing, any non-None motion
        // requirement fails before the animation state is read.
        if (requirement != AbilityCharaMotionRequirement.None &&
            gimmickMotionType != GimmickMotionType.None &&
            gimmickMotionType != GimmickMotionType.Parasol)
        {
            return false;
        }

        // ギミックモーションに対応
         int state = iBPU.Player.StateBehaviour.Output.animationState;
        switch (requirement) {
            case AbilityCharaMotionRequirement.None:
                return true;

            // 止まっている
            case AbilityCharaMotionRequirement.InIdle:
                // InIdle also accepts the dash animation state.
                return (state == PlayerCharaStateKey.STATE_HASH_IDLE || state == PlayerCharaStateKey.STATE_HASH_DASH);

            // ジャンプした
            case AbilityCharaMotionRequirement.InNormalJump:
                return (state == PlayerCharaStateKey.STATE_HASH_JUMP);

            // 稲妻じゃんぷ
            case AbilityCharaMotionRequirement.InHighJump:
                return (state == PlayerCharaStateKey.STATE_HASH_HIJUMP);

            // 三段ジャンプ
            case AbilityCharaMotionRequirement.InSpecialJump:
                return (state == PlayerCharaStateKey.STATE_HASH_BIGJUMP);

            case AbilityCharaMotionRequirement.InAllJump:
                return (state == PlayerCharaStateKey.STATE_HASH_JUMP ||
                state == PlayerCharaStateKey.STATE_HASH_HIJUMP ||
                state == PlayerCharaStateKey.STATE_HASH_BIGJUMP);

            // ヘッドスライディング
            case AbilityCharaMotionRequirement.InNormalSliding:
                return (state == PlayerCharaStateKey.STATE_HASH_SLIDING);

             // Parkour
            case AbilityCharaMotionRequirement.InNormalParkour:
                return (state == PlayerCharaStateKey.STATE_HASH_JUMP ||
                    state == PlayerCharaStateKey.STATE_HASH_SLIDING);

             // Parkour
            case AbilityCharaMotionRequirement.InParkour:
                return state == PlayerCharaStateKey.STATE_HASH_JUMP ||
                    state == PlayerCharaStateKey.STATE_HASH_HIJUMP ||
                    state == PlayerCharaStateKey.STATE_HASH_BIGJUMP ||
                    state == PlayerCharaStateKey.STATE_HASH_SLIDING;

            case AbilityCharaMotionRequirement.InChargingKeyPower:
                return state == PlayerCharaStateKey.STATE_HASH_KEYPOWERCHARGE;

            case AbilityCharaMotionRequirement.InNotChargingKeyPower:
                // Passes for every animation state except key power charging, including states
                // that no other case names.
                return !(state == PlayerCharaStateKey.STATE_HASH_KEYPOWERCHARGE);

            default:
                return false;
        }
    }

    /// <summary>
    /// フェイズの変更を監視します。
    /// </summary>
    /// <param name="fromP"></param>
    /// <param name="toP"></param>
    private void OnChangePhase(GameMainPhaseDefine.Phase fromP, GameMainPhaseDefine.Phase toP)
    {
        // MatchMaking counts as a controllable phase but also raises inMatchMaking, which
        // CheckEnableEffect uses to block ExtraShowTargetArrowTime and SkillGaugeChangedFixedVal
        // effects; every other phase clears both flags.
        switch (toP)
        {
            case GameMainPhaseDefine.Phase.Normal:
            case GameMainPhaseDefine.Phase.OverTime:
            case GameMainPhaseDefine.Phase.SuddenDeath:
            case GameMainPhaseDefine.Phase.MatchMaking:
                inMatchMaking = toP == GameMainPhaseDefine.Phase.MatchMaking;
                isControlableCharaPhase = true;
                break;
            default:
                inMatchMaking = false;
                isControlableCharaPhase = false;
                break;
        }
    }

    /// <summary>
    /// 無条件判定（常に真）
    /// </summary>
    /// <returns>（固定値）true</returns>
    private bool CheckEnableUnconditional(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {
        // Ignores its arguments; they exist only so the method fits the delegate signature that
        // GetJudgeFunc returns.
        return true;
    }

    /// <summary>
    /// ダッシュ判定(使うだけで発動)
    /// ※修正 ダッシュゲージ使用時間変更でバフ効果の継続判定を修正
    /// </summary>
    /// <param name="entryNumber">ダッシュしている人のエントリ番号</param>
    /// <param name="abilityDataSet">IJudgeAbilityDataSet型</param>
    /// <returns>指定量のゲージを消費したか</returns>
    private bool CheckEnableDash(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {

        IBattlePlayerUnit iBPU = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];

        // The gauge is read as an int rate; the float requirement value is truncated to int below
        // when it is stored as the amount still to consume.
        int currentGauge = gameMainDataStores.RuleJudgements.DashGauge.GaugeRate(entryNumber);

        float maxTime = abilityDataSet.GetRequirementVal();
        // Ensures that two int slots exist; new slots start at NoJudgeVal, which the first dashing
        // call detects.
        InitJudgeParamList(abilityDataSet, 2, 0);
        

        // 初回はここに入る
        if (iBPU.Dash.IsActivatingDash() == true) {

            // 初回はゲージの共有配列の初期値が代入されているため
            // 初回ゲージ量を記録する
            if (abilityDataSet.JudgeParamIntList[(int)CheckDashJudgeListIndex.beforeGauge] == NoJudgeVal) {
                // The first dashing call records the starting gauge and the amount to consume.
                // Example: a requirement of 30 and a gauge of 80 store beforeGauge 80 and remain
                // 30, and consumption on this same call is 0.
                abilityDataSet.JudgeParamIntList[(int)CheckDashJudgeListIndex.beforeGauge] = currentGauge;
                abilityDataSet.JudgeParamIntList[(int)CheckDashJudgeListIndex.remain] = (int)maxTime;
            }

            // 以降はダッシュゲージが減少量をremainに代入する。
            int consumeGauge = Mathf.Max(abilityDataSet.JudgeParamIntList[(int)CheckDashJudgeListIndex.beforeGauge]
                     - currentGauge,
                     0);
            
            // remainが0よりも大きい間はゲージ減少量を差し引く
            if (abilityDataSet.JudgeParamIntList[(int)CheckDashJudgeListIndex.remain] > 0) {
                // Continuing the example, a gauge of 70 on the next call subtracts 10, leaving
                // remain 20 and beforeGauge 70. Mathf.Max above keeps a rising gauge from adding
                // back to remain.
                abilityDataSet.JudgeParamIntList[(int)CheckDashJudgeListIndex.remain] -= consumeGauge;
                // 現在のゲージ量でゲージ量を更新する
                abilityDataSet.JudgeParamIntList[(int)CheckDashJudgeListIndex.beforeGauge] = currentGauge;
            }

            // 指定量を消費したなら
            if (abilityDataSet.JudgeParamIntList[(int)CheckDashJudgeListIndex.remain] <= 0) {
                // Once remain reaches 0 or below it is no longer updated, so every further call
                // during the same dash returns true.
                return true;
            }
        } else {
            // やめたら初期化する
            abilityDataSet.JudgeParamIntList[(int)CheckDashJudgeListIndex.beforeGauge] = NoJudgeVal;
            // Stopping the dash resets both slots, so partial consumption is not carried into the
            // next dash.
            abilityDataSet.JudgeParamIntList[(int)CheckDashJudgeListIndex.remain] = NoJudgeVal;
        }

        return false;
    }

    /// <summary>
    /// 落下中判定(y < 0の下方向移動のみ判定可能)
    /// </summary>
    /// <param name="entryNumber">発動させた自機</param>
    /// <param name="abilityDataSet">scriptable_object</param>
    /// <returns></returns>
    private bool CheckEnableFall(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {

        IBattlePlayerUnit iBPU = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];

        // A null Player gives false; otherwise downward velocity is not enough on its own while
        // isNearGround is true.
        if ((iBPU.Player != null) && (iBPU.Rigidbody.velocity.y < 0f) && (iBPU.Player.StateBehaviour.Parameter.isNearGround == false)) {
            return true;
        } else{
            return false;
        }
    }
    
    /// <summary>
    /// ダッシュゲージが指定値以上である判定
    /// </summary>
    /// <param name="entryNumber">プレイヤーエントリナンバー</param>
    /// <param name="abilityDataSet"></param>
    /// <returns></returns>
    private bool CheckEnableOverSertainValOfDashGauge(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {
        int currentDash = gameMainDataStores.RuleJudgements.DashGauge.GaugeRate(entryNumber);

        // 普通に割合を参照する。今の所 >= を条件にしている。
        float judgeVal = abilityDataSet.GetRequirementVal();

        // Inclusive comparison of the int gauge rate with the float requirement: a rate of 50
        // passes a requirement of 50.
        if (currentDash >= judgeVal) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// ダッシュゲージが指定値以下である判定
    /// </summary>
    /// <param name="entryNumber">プレイヤーエントリナンバー</param>
    /// <param name="abilityDataSet"></param>
    /// <returns></returns>
    private bool CheckEnableUnderSertainValOfDashGauge(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {
        int currentDash = gameMainDataStores.RuleJudgements.DashGauge.GaugeRate(entryNumber);

        // 普通に割合を参照する。今の所 <= を条件にしている。
        float judgeVal = abilityDataSet.GetRequirementVal();

        // Also inclusive, so a gauge exactly at the value satisfies both this check and the Over
        // check.
        if (currentDash <= judgeVal) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// ※修正：特性ポイント残量判定
    /// </summary>
    private bool CheckEnableOverSertainValOfAbilityPoint(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {

        float judgeVal = abilityDataSet.GetRequirementVal();

        // ※※※修正：チェイスバトル：特性ポイント見直し
        if (abilityDataSet.AbilityPoint >= judgeVal) {
            // Compares the ability point held by this data set itself with the requirement value,
            // inclusively.
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// 親の能力が残量L2を保持している場合
    /// </summary>
    private bool CheckEnableOverSertainValOfParentAbilityPoint(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {

        // The parent is found among the owner's abilities by matching AbilitySetPos to
        // ParentAbilitySetPos; if several share that position, FirstOrDefault takes the first
        // match.
        float judgeVal = abilityDataSet.GetRequirementVal();
        // 親の能力データ
        IAbilityDataSet parentAbilityDataSet = gameMainDataStores.AbilityDataStore.GetAbilityList(entryNumber)
                                                                 .FirstOrDefault(x => x.AbilitySetPos == abilityDataSet.ParentAbilitySetPos);

        if (parentAbilityDataSet.AbilityPoint >= judgeVal) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// キー確保数が指定数以上であるかどうかの判定
    /// なお、判定数は割合×キー最大値
    /// </summary>
    private bool CheckEnableOverSertainValOfKeyPower(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {

        // Key power is compared, inclusively, with 30 times the requirement value: a requirement
        // of 0.5 gives a threshold of 15, so 15 passes and 14 fails.
        int currentDash = gameMainDataStores.PlayerKeyPowerStore.ServerGetKeyPower(entryNumber);

        // 普通に割合を参照する。今の所 >= を条件にしている。
        float judgeVal = 30f * abilityDataSet.GetRequirementVal();

        if (currentDash >= judgeVal) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// 退場人数が指定条件を満たすかどうか
    /// </summary>
    private bool CheckEnableSoulCount(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {
        // ゲームの残り人数が引数と等しいかどうか
        int downRemain = gameMainDataStores.BattleTeamStore.DownRemain;

        float judgeVal = abilityDataSet.GetRequirementVal();

        // Exact equality between an int and a float: a requirement of 2 matches a DownRemain of 2,
        // while a non-whole requirement such as 2.5 never matches.
        if (downRemain == judgeVal) {
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// 内部用 インレンジ判定本体
    /// </summary>
    private void CheckEnableInRange(int entryNumber, IJudgeAbilityDataSet abilityDataSet, List<bool> targetList) {
        IBattlePlayerUnit myUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];

        // 確認距離
        float range = abilityDataSet.GetRequirementVal();
        // Squared distances are compared so that no square root is needed. The boundary is
        // inclusive: a range of 5 gives 25, and a unit exactly 5 away is marked.
        float powRange = range * range;

        // Only the Friend and Enemy targetPlayer values mark anyone here; for Myself or MyTeam the
        // list stays all false.
        foreach (IBattlePlayerUnit iBPU in this.BattlePlayerUnitRoot.BattlePlayerUnits) {

            // ——————————————効果対象が味方の場合——————————
            if ((abilityDataSet.Parameter.targetPlayer == AbilityEffectTargetPlayer.Friend) &&
                (iBPU.TeamMember.Role == myUnit.TeamMember.Role && iBPU.EntryNumber != entryNumber)) {
            
                if (Vector3.SqrMagnitude(iBPU.Rigidbody.position - myUnit.Rigidbody.position) <= powRange) {
                    targetList[iBPU.EntryNumber] = true;
                }
            
            // —————————————効果対象が敵の場合————————————
            } else if ((abilityDataSet.Parameter.targetPlayer == AbilityEffectTargetPlayer.Enemy) && 
                        (iBPU.TeamMember.Role != myUnit.TeamMember.Role)) {

                if (Vector3.SqrMagnitude(iBPU.Rigidbody.position - myUnit.Rigidbody.position) <= powRange) {
                    targetList[iBPU.EntryNumber] = true;
                }

            }
        }
    }

    /// <summary>
    /// 条件アイテムの所持チェック
    /// 概要：
    /// 所持アイテムと能力内のビットでアイテム種類を表す値を論理積で判定する
    /// 0000 0001 生き残れ
    /// 0000 0010 魔法使い
    /// 0000 0100 迷子
    /// 0000 1000 代役
    /// 0001 0000 スーパーダッシュ
    /// 0010 0000 アイテム吸収
    /// 0100 0000 キー破壊
    /// 1000 0000 キー生成
    /// </summary>
    private bool CheckPossessItem(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {
        int item = gameMainDataStores.ItemDataStore.GetPlayerPossessItem(entryNumber);

        // The requirement value is a bit mask rounded to int, and held item n selects bit n-1.
        // Example: item 3 tests mask 4, so a requirement of 5 passes and a requirement of 2 fails.
        // An item of 0 shifts by -1, which C# treats as 31, so the result is zero or negative and
        // the check fails.
        if ((Mathf.RoundToInt(abilityDataSet.GetRequirementVal()) & (1 << (item - 1))) >= 1) {
            // 該当してたら
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// フレンド・インレンジ判定本体
    /// </summary>
    private bool CheckEnableFriendInRange(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {
        IBattlePlayerUnit myUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];

        // 確認距離
        float range = abilityDataSet.GetRequirementVal();
        float powRange = range * range;

        // 対象が味方である場合の処理
        foreach (IBattlePlayerUnit iBPU in this.BattlePlayerUnitRoot.BattlePlayerUnits) {

            // Returns on the first same-role unit within range, excluding the owner; distances are
            // compared squared and inclusively, as in CheckEnableInRange.
            if ((iBPU.EntryNumber != myUnit.EntryNumber) && (iBPU.TeamMember.Role == myUnit.TeamMember.Role) && 
                Vector3.SqrMagnitude(iBPU.Rigidbody.position - myUnit.Rigidbody.position) <= powRange) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// エネミー・インレンジ判定本体
    /// </summary>
    private bool CheckEnableEnemyInRange(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {
        IBattlePlayerUnit myUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];

        // 確認距離
        float range = abilityDataSet.GetRequirementVal();
        float powRange = range * range;

        // 対象が敵である場合の処理
        foreach (IBattlePlayerUnit iBPU in this.BattlePlayerUnitRoot.BattlePlayerUnits) {

            // True as soon as any unit with a different role is within range.
            if ((iBPU.TeamMember.Role != myUnit.TeamMember.Role) && 
                Vector3.SqrMagnitude(iBPU.Rigidbody.position - myUnit.Rigidbody.position) <= powRange) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// エネミー・アウトレンジ判定本体
    /// </summary>
    private bool CheckEnableEnemyOutRange(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {
        IBattlePlayerUnit myUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];

        // 確認距離
        float range = abilityDataSet.GetRequirementVal();
        float powRange = range * range;

        // 敵が近くにいない場合に有効
        foreach (IBattlePlayerUnit iBPU in this.BattlePlayerUnitRoot.BattlePlayerUnits) {

            // The inverse of CheckEnableEnemyInRange: any enemy within range fails the check, and
            // with no enemies at all it passes.
            if ((iBPU.TeamMember.Role != myUnit.TeamMember.Role) && 
                Vector3.SqrMagnitude(iBPU.Rigidbody.position - myUnit.Rigidbody.position) <= powRange) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 自機潜り抜けJPSP判定関数
    /// </summary>
    /// <param name="enableJP">JP条件に入るかどうか</param>
    /// <param name="enableSP">SP条件に入るかどうか</param>
    /// <param name="entryNumber">PlayerentryNumber</param>
    private bool CheckEnableThroughJPSP(bool enableJP, bool enableSP, int entryNumber, IJudgeAbilityDataSet abilityDataSet) {

        IBattlePlayerUnit myUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];
        
        // A unit without a Player fails without touching the stored state, so progress resumes
        // where it left off once a Player exists.
        if (myUnit.Player == null) {
            return false;
        }

        // One int slot holds the whole state, and a new slot starts at NoJudgeVal.
        InitJudgeParamList(abilityDataSet, 1, 0);

        switch (abilityDataSet.JudgeParamIntList[(int)ThroughState.Wait]) {

            // 初期状態。条件受付開始できるようにする
            case NoJudgeVal:
                // The first call only moves the state to waiting and returns false, so a motion
                // already in progress is seen from the next call on.
                abilityDataSet.JudgeParamIntList[(int)ThroughState.Wait] = 0;
                break;

            // 待機。JSモーションに入ったら次へ
            case 0:
                // While waiting, entering an enabled motion advances the state to 1: jump or jump
                // attack for JP, sliding for SP.
                if (((IsJumpMotion(myUnit.Player.StateBehaviour)) && (enableJP)) ||
                    ((IsSlidingMotion(myUnit.Player.StateBehaviour)) && (enableSP))) {
                    abilityDataSet.JudgeParamIntList[(int)ThroughState.Wait] = 1;
                }
                break;

            // 潜り抜け以前。JSモーションであることが条件付け。なので、各JS条件を満たしていない場合はWaitへ
            case 1:
                // Staying in the motion while under a jump point or over a sliding point advances
                // the state to 2. Leaving both motions returns it to 0; otherwise the state holds.
                if ( ( ( IsJumpMotion( myUnit.Player.StateBehaviour ) && myUnit.Player.StateBehaviour.Parameter.isJumpPointUnder ) && enableJP ) ||
                                    ( ( IsSlidingMotion( myUnit.Player.StateBehaviour ) && myUnit.Player.StateBehaviour.Parameter.isSlidingPointUpper ) && enableSP ) ) {
                    abilityDataSet.JudgeParamIntList[(int)ThroughState.Wait] = 2;
                } else {
                    if ((!IsJumpMotion(myUnit.Player.StateBehaviour)) && (!IsSlidingMotion(myUnit.Player.StateBehaviour))) {
                        abilityDataSet.JudgeParamIntList[(int)ThroughState.Wait] = 0;
                    }
                }
                break;

            // 潜り抜け中。ポイントから抜けたら次へ
            case 2:
                // Advances once every enabled point flag has cleared; with both JP and SP enabled,
                // the unit must be neither under a jump point nor over a sliding point. The motion
                // itself is not checked in this state.
                if ((!myUnit.Player.StateBehaviour.Parameter.isJumpPointUnder) || (!enableJP)) {
                    if ((!myUnit.Player.StateBehaviour.Parameter.isSlidingPointUpper) || (!enableSP)) {
                        abilityDataSet.JudgeParamIntList[(int)ThroughState.Wait] = 3;
                    }
                }
                break;

            // 判定条件をすべて通過したものとして発動
            case 3:
                // Fires once per pass-through, then moves to 4 so that later calls during the same
                // motion return false.
                abilityDataSet.JudgeParamIntList[(int)ThroughState.Wait] = 4;
                return true;
           
            // JSモーションが終わったら待機に戻す
            case 4:
                // Returns to waiting only after every enabled motion has ended, so one long motion
                // cannot trigger twice.
                if ((!IsJumpMotion(myUnit.Player.StateBehaviour)) || (!enableJP)) {
                    if ((!IsSlidingMotion(myUnit.Player.StateBehaviour)) || (!enableSP)) {
                        abilityDataSet.JudgeParamIntList[(int)ThroughState.Wait] = 0;
                    }
                }

                break;
        }
        return false;
    }

    /// <summary>
    /// jumpモーションが完了する前であるかどうか
    /// </summary>
    private bool IsJumpMotion(StateBehaviourControllerChasePlayer state) {
        // A jump attack counts as a jump motion as well.
        return state.Output.animationState == PlayerCharaStateKey.STATE_HASH_JUMP || 
               state.Output.animationState == PlayerCharaStateKey.STATE_HASH_JUMPATTACK;
    }

    /// <summary>
    /// slidingモーションが完了する前であるかどうか
    /// </summary>
    private bool IsSlidingMotion(StateBehaviourControllerChasePlayer state) {
        return state.Output.animationState == PlayerCharaStateKey.STATE_HASH_SLIDING;
    }

    
    /// <summary>
    /// WarpPoint判定
    /// </summary>
    private bool CheckEnableWaitWarpPoint(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {
        // Hands the check to the warp point store, keyed by entry number.
        return gameMainDataStores.WarpPointMlapiStore.IsPlayerKeepOnWarpPoint(entryNumber);
    }

    /// <summary>
    /// キーマッチ、キーポイント数に応じた判定
    /// </summary>
    private bool CheckEnableByTeamScore(CheckTeamScoreType type, int entryNumber, IJudgeAbilityDataSet abilityDataSet) {

        // 自身のTeam値を取得
        IBattlePlayerUnit myUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.FirstOrDefault(x => x != null && x.EntryNumber == entryNumber);

        // Unlike the other checks, the owner is looked up by EntryNumber rather than by index, and
        // a missing unit gives false.
        if(myUnit == null) {
            return false;
        }

        // キーポイント
        int myTeamScore = gameMainDataStores.MasterKeyStore.ServerGetMasterKeyPower(myUnit.TeamMember.Team);
        int n;
        // The opponent team is chosen by enum value. TeamA maps to value 1 and any other team maps
        // to value 0. This holds only while those two values name the two teams.
        if ((myUnit.TeamMember.Team != BattleTeamDefs.EntryTeam.TeamA)) {
            n = 0;
        } else {
            n = 1;
        }
        BattleTeamDefs.EntryTeam opps = (BattleTeamDefs.EntryTeam)n;
        int oppsTeamScore = gameMainDataStores.MasterKeyStore.ServerGetMasterKeyPower(opps);
        // A positive difference means the owner's team is ahead.
        int diffScore = myTeamScore - oppsTeamScore;

        switch (type) {
            case CheckTeamScoreType.Win:
                // Strict comparison with the absolute requirement: a requirement of 2 passes at a
                // lead of 3 but not at 2, and a negative requirement behaves like its positive
                // value.
                return diffScore > Mathf.Abs(abilityDataSet.GetRequirementVal());
            case CheckTeamScoreType.Lose:
                // The mirror of Win: a requirement of 2 passes only when the team is behind by 3
                // or more.
                return diffScore < -1 * Mathf.Abs(abilityDataSet.GetRequirementVal());
            case CheckTeamScoreType.Eqaul:
                // Ignores the requirement value entirely.
                return diffScore == 0;
            default:
                return false;
        }
    }

    /// <summary>
    /// 残り時間が、条件に満たない場合true
    /// </summary>
    private bool CheckEnableRemainTime(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {
        // Strictly less: with a requirement of 60, exactly 60 left fails and 59.9 passes.
        return gameMainDataStores.BattleTimerStore.TimeLeft < abilityDataSet.GetRequirementVal(); 
    }


    /// <summary>
    /// 発動タイミングがあるときに使うもの。
    /// 条件達成フラグが立っていれば一度だけtrueを返し、フラグを戻す。
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="abilityDataSet"></param>
    /// <returns></returns>
    private bool CheckEnableCorrectRequirement(int entryNumber, IJudgeAbilityDataSet abilityDataSet) {
        // Reading the flag also clears it, so each time CorrectRequirement is set, only one
        // judgement sees true.
        if (abilityDataSet.CorrectRequirement) {
            // 一度閉じる
            abilityDataSet.CorrectRequirement = false;

            return true;
        } else {
            return false;
        }
    }
    #endregion

    private void InitJudgeParamList(IJudgeAbilityDataSet abilityDataSet, int intListCount, int floatListCount = 0)
    {
        // Only grows the lists up to the requested count, padding with NoJudgeVal; existing values
        // and longer lists are left alone, so state stored by an earlier call survives.
        if(abilityDataSet.JudgeParamIntList.Count < intListCount) {
            for(int i = abilityDataSet.JudgeParamIntList.Count;i < intListCount; i++) {
                abilityDataSet.JudgeParamIntList.Add(NoJudgeVal);
            }
        }
        if(abilityDataSet.JudgeParamFloatList.Count < floatListCount) {
            for (int i = abilityDataSet.JudgeParamFloatList.Count; i < floatListCount; i++) {
                // The int sentinel is stored as -1f in the float list.
                abilityDataSet.JudgeParamFloatList.Add(NoJudgeVal);
            }
        }
    }
}
