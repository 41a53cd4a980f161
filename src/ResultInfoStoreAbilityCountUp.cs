/*
 * Tallies the client player's main ability use into resultInfo.MainAbilityCount during the Normal,
 * OverTime and SuddenDeath phases. The constructor hooks only the data stores' OnSetup and
 * OnDispose. OnSetup then subscribes to ability staging-effect changes, ability point changes and
 * phase changes, and OnDispose removes them and drops both references. Depending on the ability
 * ID, a use is counted on activation, on deactivation, on a point change of at least 0.1, or once
 * at battle end from the ability point rate. A group of duration abilities instead adds the drop
 * in TimeLeft between the first activation and the last deactivation to the same counter, and open
 * measurements are closed by force at role change and battle end.
 */
using ChaseGame;

/// <summary>
/// 能力を発動した回数を記録する
/// </summary>
public class ResultInfoStoreAbilityCountUp
{
    private IGameMainDataStores gameMainDataStores;
    private IResultInfo resultInfo;
    /// <summary>
    /// Sentinel held in LeftTimeStartEffect while no duration measurement is open; every check for
    /// an open measurement compares against it.
    /// </summary>
    private const int notStoredLeftTime = -1;
    /// <summary>
    /// Compared with the UK_0007 ability point rate at BattleIsOver; the rate must be strictly
    /// greater for the single count to be added.
    /// </summary>
    private const float SuccessThresholdBotanAbility = 0.33f;
    /// <summary>
    /// Starts false, so nothing is counted until onChangePhase enters a recording phase; both
    /// ability handlers return early while it is false.
    /// </summary>
    private bool isRecording;

    // 効果時間
    private int effectHeadCount; // 先頭計算用, ０より大きい＝効果中です
    private int LeftTimeStartEffect; // 効果時間スタートした時残りタイムです

    public ResultInfoStoreAbilityCountUp(IGameMainDataStores iGMDS, IResultInfo iRI)
    {
        // 参照用変数に入れる
        gameMainDataStores = iGMDS;
        resultInfo = iRI;

        // 効果時間一番先頭のデータが有効状態に追加された時
        LeftTimeStartEffect = notStoredLeftTime;
        // IGameMainDataStoresのフック対象の登録
        IGameMainDataStores iGMDS_local;
        iGMDS_local = gameMainDataStores;
        // The ability and phase events are subscribed later in onSetUpGameMainDataStore when
        // OnSetup fires, so creating this object alone counts nothing.
        iGMDS_local.OnSetup += onSetUpGameMainDataStore;
        iGMDS_local.OnDispose += onDisposeGameMainDataStore;
    }

    /// <summary>
    /// IGameMainDataStores eventの登録
    /// </summary>
    void onSetUpGameMainDataStore()
    {
        IAbilityDataStore iADS;
        iADS = gameMainDataStores.AbilityDataStore;
        // Each subscription here has a matching removal in onDisposeGameMainDataStore, which runs
        // before the references are nulled.
        iADS.OnChangeAbilityStagingEffect += OnChangeAbilityActiveState;

        iADS = gameMainDataStores.AbilityDataStore;
        iADS.OnChangeAbilityPoint += OnChangeAbilityPoint;

        IGameMainPhaseStore iGMPS = gameMainDataStores.PhaseStore;
        iGMPS.OnChange += onChangePhase;
    }


    /// <summary>
    /// IGameMainDataStores event remove
    /// </summary>
    public void onDisposeGameMainDataStore()
    {
        IAbilityDataStore iADS;
        iADS = gameMainDataStores.AbilityDataStore;
        iADS.OnChangeAbilityStagingEffect -= OnChangeAbilityActiveState;

        iADS = gameMainDataStores.AbilityDataStore;
        iADS.OnChangeAbilityPoint -= OnChangeAbilityPoint;

        IGameMainPhaseStore iGMPS = gameMainDataStores.PhaseStore;
        iGMPS.OnChange -= onChangePhase;

        IGameMainDataStores iGMDS;
        iGMDS = gameMainDataStores;
        iGMDS.OnSetup -= onSetUpGameMainDataStore;
        iGMDS.OnDispose -= onDisposeGameMainDataStore;

        // Cleared only after every unsubscribe, because each removal above reads through
        // gameMainDataStores.
        resultInfo = null;
        gameMainDataStores = null;
    }

    private void OnChangeAbilityActiveState(int actEntryNum, int effectEntryNum, IAbilityDataSet ability, bool isActive)
    {
        //バトル能力を変更したクライアントでのみ変更する
        if (gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber != actEntryNum || !isRecording)
        {
            return;
        }

        // IDs not listed fall through the switch and add nothing.
        switch (ability.ID)
        {
            case AbilityDefine.UK_0001:
            case AbilityDefine.UK_0003:
            case AbilityDefine.UK_0004:
            case AbilityDefine.UK_0006:
            case AbilityDefine.UK_0009:
                // 有効になった時にカウントアップ処理する
                if (isActive)
                {
                    // These IDs count one use per activation notification; the matching
                    // deactivation is ignored.
                    resultInfo.MainAbilityCount = resultInfo.MainAbilityCount + 1;
                    UnityEngine.Debug.Log(string.Format("{0} chara abilityId : {1} count : {2}", GetType(), ability.ID, resultInfo.MainAbilityCount));
                }
                break;
            // UK_0002 is the reverse case: only the deactivation notification adds one.
            case AbilityDefine.UK_0002:
                // 無効になった時にカウントアップ処理する
                if (!isActive)
                {
                    resultInfo.MainAbilityCount = resultInfo.MainAbilityCount + 1;
                    UnityEngine.Debug.Log(string.Format("{0} chara abilityId : {1} count : {2}", GetType(), ability.ID, resultInfo.MainAbilityCount));
                }
                break;
            case AbilityDefine.UK_0005:
            case AbilityDefine.UK_0008:
            case AbilityDefine.UK_0010:
            case AbilityDefine.UK_0012:
            case AbilityDefine.UK_0013:
                // 効果時間を計測する
                CountUpEffectiveTime(actEntryNum, effectEntryNum, isActive);
                UnityEngine.Debug.Log(string.Format("{0} chara abilityId : {1} count : {2}", GetType(), ability.ID, resultInfo.MainAbilityCount));
                break;
        }
    }

    private void OnChangeAbilityPoint(int actEntryNum, IAbilityDataSet ability)
    {
        //バトル能力を変更したクライアントでのみ変更する
        if (gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber != actEntryNum || !isRecording)
        {
            return;
        }

        // Only UK_0011 is counted from point changes, and each notification with AbilityPoint of
        // 0.1 or more adds one, so a point that stays at or above the threshold across several
        // notifications is counted each time.
        if (ability.ID == AbilityDefine.UK_0011)
        {
            if (0.1f <= ability.AbilityPoint)
            {
                // 0.1f以上のポイントがあれば発動したものと判定してカウントアップする
                resultInfo.MainAbilityCount = resultInfo.MainAbilityCount + 1;
                UnityEngine.Debug.Log(string.Format("{0} chara abilityId : {1} abilityPoint : {2} count : {3}", GetType(), ability.ID, ability.AbilityPoint, resultInfo.MainAbilityCount));
            }
        }
    }

    private void OnDash()
    {
    }

    /// <summary>
    /// Opens a measurement when the overlap count first becomes positive and closes it when the
    /// count falls back to zero. Example: activation at TimeLeft 120 stores 120 (count 1), a second
    /// activation at 110 keeps 120 (count 2), a deactivation at 100 leaves count 1, and the last
    /// one at 90 closes with 120 - 90 = 30 added.
    /// </summary>
    private void CountUpEffectiveTime(int actEntryNum, int effectEntryNum, bool isActive)
    {
        // 先頭有効カウント
        effectHeadCount = effectHeadCount + (isActive ? 1 : -1);
        // 無効になって先頭が０以下
        if (effectHeadCount <= 0)
        {
            // 残りをカウントリセットして効果時間として計算する
            if (LeftTimeStartEffect != notStoredLeftTime)
            {
                // Closes the open measurement at the current TimeLeft and resets the overlap
                // count.
                CountUpEffectiveTime();
            }
            else
            {
                // A deactivation with nothing open, such as one arriving after a forced close or
                // for an activation that came before recording began, is clamped here so the next
                // activation starts again from 1.
                effectHeadCount = 0;
            }
        }
        else // ０より大きい
        {
            // 計測していなくて始めを判定
            if (LeftTimeStartEffect == notStoredLeftTime)
            {
                // Only the first activation of an overlap records the start; later ones leave it
                // alone so the measured span covers the whole overlap.
                LeftTimeStartEffect = gameMainDataStores.BattleTimerStore.TimeLeft;
            }
        }
    }

    /// <summary>
    /// Adds LeftTimeStartEffect - TimeLeft to the counter when a measurement is open, then marks
    /// none open; effectHeadCount is reset even when nothing was open, so the phase handler may
    /// call this whether or not a measurement exists.
    /// </summary>
    private void CountUpEffectiveTime()
    {
        if (LeftTimeStartEffect != notStoredLeftTime)
        {
            // TimeLeft は減り続けるので開始時との差を効果時間として加算する
            resultInfo.MainAbilityCount = resultInfo.MainAbilityCount + LeftTimeStartEffect - gameMainDataStores.BattleTimerStore.TimeLeft;
            LeftTimeStartEffect = notStoredLeftTime;
        }
        effectHeadCount = 0;
    }

    /// <summary>
    /// フェイズが変更された際の処理
    /// </summary>
    /// <param name="currnetPhase">変更前の状態</param>
    /// <param name="nextPhase">変更後の状態</param>
    private void onChangePhase(GameMainPhaseDefine.Phase currnetPhase, GameMainPhaseDefine.Phase nextPhase)
    {
        // RoleChangeEnter and BattleIsOver fall to the default branch, so recording is already off
        // when the forced closes below run.
        switch (nextPhase)
        {
            case GameMainPhaseDefine.Phase.Normal:
            case GameMainPhaseDefine.Phase.OverTime:
            case GameMainPhaseDefine.Phase.SuddenDeath:
                // 記録期間です
                isRecording = true;
                break;
            default:
                // 期間外です
                isRecording = false;
                break;
        }

        // 役割交代に入ったとき
        if (nextPhase == GameMainPhaseDefine.Phase.RoleChangeEnter)
        {
            IBattlePlayerUnit battlePlayerUnit = gameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit();
            if (battlePlayerUnit != null)
            {
                switch (battlePlayerUnit.PlayerAbility.UniqueAbilityID)
                {
                    // At role change only UK_0012 and UK_0005 have their open measurement closed;
                    // UK_0008, UK_0010 and UK_0013 keep measuring until battle end.
                    case AbilityDefine.UK_0012:
                    case AbilityDefine.UK_0005:
                        // 計測の終わりを強制終了させる
                        CountUpEffectiveTime();
                        break;
                }
                // 能力で発動した回数
                UnityEngine.Debug.Log(string.Format("{0} chara abilityId : {1} count : {2}", GetType(), battlePlayerUnit.PlayerAbility.UniqueAbilityID, resultInfo.MainAbilityCount));
            }
        }
        //バトル終了フェイズに移行したとき（終了時）
        else if (nextPhase == GameMainPhaseDefine.Phase.BattleIsOver)
        {
            IBattlePlayerUnit battlePlayerUnit = gameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit();
            if (battlePlayerUnit != null)
            {
                switch (battlePlayerUnit.PlayerAbility.UniqueAbilityID)
                {
                    // At battle end the open measurement of every duration ID is closed using the
                    // final TimeLeft.
                    case AbilityDefine.UK_0013:
                    case AbilityDefine.UK_0005:
                    case AbilityDefine.UK_0008:
                    case AbilityDefine.UK_0010:
                    case AbilityDefine.UK_0012:
                        // 計測の終わりを強制終了させる
                        CountUpEffectiveTime();
                        break;
                    // UK_0007 is judged once here from the player's rate instead of from events,
                    // so it adds at most one per battle end.
                    case AbilityDefine.UK_0007:
                        // 能力ポイントの割合が閾値を超えていれば成功になる
                        if (gameMainDataStores.AbilityDataStore.GetUniqueAbilityAPRate(battlePlayerUnit.EntryNumber) > SuccessThresholdBotanAbility)
                        {
                            resultInfo.MainAbilityCount = resultInfo.MainAbilityCount + 1;
                        }
                        break;
                }
                // 能力で発動した回数
                UnityEngine.Debug.Log(string.Format("{0} chara abilityId : {1} count : {2}", GetType(), battlePlayerUnit.PlayerAbility.UniqueAbilityID, resultInfo.MainAbilityCount));
            }
        }
    }
}
