/*
 * Keeps each player's abilities for up to six entry numbers, runs their effects on the server and
 * replays them on clients. On the server, OnServerFixedUpdate asks the ability judgement which
 * players each ability reaches, charges costs, applies effects to the targets' player stores and
 * ORs the results into staging flags. ServerCollectWorldSnapshot copies those flags and the
 * unique-ability gauge rates out, then resets them. On a client, ClientApplyWorldSnapShot applies
 * the received flags and gauges. Both sides then compare the staging flags with the last announced
 * copy and raise events only on change, which drive the ability presentation on each player. Event
 * wiring is held back until the shared stores raise OnSetup.
 */
using System;
using System.Collections.Generic;
using ChaseGame;
using System.Linq;
using UnityEngine;

/// <summary>
/// アビリティに関する固有のデータ
/// </summary>
public class AbilityDataStore :
    IAbilityDataStore, IDisposable
{
    /// <summary>
    /// Source of the team, judgement, skill, dash gauge and player-unit stores used throughout; its
    /// OnSetup event triggers the rest of the event wiring.
    /// </summary>
    private IGameMainDataStores gameMainDataStores;
    /// <summary>
    /// One store per team member, sized from BattleTeamStore.Members; many methods index it
    /// directly by entry number, so an entry number doubles as an array position.
    /// </summary>
    private AbilityDataPlayerStore[] abilityDataPlayerStores;
    /// <summary>
    /// Scratch list of six per-player target flags, refilled by the ability judgement on each
    /// applyAbilityEffect call, so it only ever holds the result for the ability being processed.
    /// </summary>
    private List<bool> targetPlayerList;
    // 演出用のライフサイクル管理
    private Dictionary<(int, int), bool[]> beforeStagingEffectDic;      // 有効効果
    /// <summary>
    /// Keyed by (entry number, set position 0–2), each bool[6] says for each target player whether
    /// the ability took effect since the last reset; the before dictionary holds what
    /// renewStagingEffect last announced.
    /// </summary>
    private Dictionary<(int, int), bool[]> abilityStagingEffectDic;      // 有効効果
    /// <summary>
    /// Per player, eight flags, one for each relative ability of the unique ability at its position
    /// in RelativeAbilities; they are accumulated and reset like the staging flags.
    /// </summary>
    private Dictionary<int, bool[]> beforeUniqueAbilityContainabilityEffectDic; // ユニーク効果が所持するアビリティの有効化
    private Dictionary<int, bool[]> uniqueAbilityContainabilityEffectDic; // ユニーク効果が所持するアビリティの有効化
    /// <summary>
    /// Raised with (owner entry, target entry, data set, on) when a staging flag differs from the
    /// last announced value; during setup it is wired to OnActiveStagingEffect.
    /// </summary>
    public Action<int, int, IAbilityDataSet, bool> OnChangeAbilityStagingEffect { get; set; }
    /// <summary>
    /// Raised with the client player's character ID and unique gauge rate on every
    /// renewStagingEffect pass where that player's unique ability uses point cost, not only when
    /// the rate changes.
    /// </summary>
    public Action<int, float> OnChangeClientPlayerAbilityGauge { get; set; }
    /// <summary>
    /// Raised with (owner, target, data set, on) whenever a per-target effect flag flips: on the
    /// server through setAbilityEffectives, and on clients from snapshots.
    /// </summary>
    public Action<int, int, IAbilityDataSet, bool> OnChangeEnableAbility { get; set; }
    public Action<int, IAbilityDataSet> OnChangeAbilityPoint { get; set; }
    /// <summary>
    /// ユニークアビリティのリキャスト的なゲージ
    /// </summary>
    public float GetUniqueAbilityAPRate(int entryNumber)
    {
        // Either branch yields 1, so the gauge is clamped to the range 0–1. The lookup still needs
        // entryNumber to be within 0–5, the only keys the constructor creates.
        var abilityPointAllociateUp = this.abilityStagingEffectDic[(entryNumber, 0)][entryNumber] ? 1 : 1.0f;   // アビリティウルティネットの影響はない

        // A player without a unique ability reports an empty gauge of 0; otherwise a rate of 1.3
        // returns 1 and a rate of -0.2 returns 0.
        if (this.abilityDataPlayerStores[entryNumber].UniqueAbility != null)
        {
            return Mathf.Clamp(abilityDataPlayerStores[entryNumber].UniqueAbility.AbilityPointRate, 0f, abilityPointAllociateUp);
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// ユニークアビリティのIDの取得
    /// </summary>
    public int GetUniqueAbilityId(int entryNumber)
    {
        var ua = this.abilityDataPlayerStores[entryNumber].UniqueAbility;

        // Returns -1 when the player has no unique ability.
        if (ua != null)
        {
            return ua.ID;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// 現在のアビリティレベルを取得する
    /// </summary>
    public int GetAbilityLevel(int entryNumber, GameConstants.AbilitySetPosition setPos)
    {
        AbilityDataSet dataSet = null;
        // Relative, or any other position, falls to default and reports level 0, the same as an
        // empty slot.
        switch (setPos)
        {
            case GameConstants.AbilitySetPosition.Unique:     // ユニークアビリティ
                dataSet = this.abilityDataPlayerStores[entryNumber].UniqueAbility;
                break;
            case GameConstants.AbilitySetPosition.Common1:    // コモンアビリティ
                dataSet = this.abilityDataPlayerStores[entryNumber].CommonAbility1;
                break;
            case GameConstants.AbilitySetPosition.Common2:    // コモンアビリティ
                dataSet = this.abilityDataPlayerStores[entryNumber].CommonAbility2;
                break;
            default:
                return 0;
        }

        if (dataSet == null)
        {
            return 0;
        }
        else
        {
            return dataSet.Level;
        }
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public AbilityDataStore(IGameMainDataStores iGMDS)
    {
        gameMainDataStores = iGMDS;

        // One player store per team member; the staging dictionaries below are sized for six
        // players whatever this count is.
        var memberNum = gameMainDataStores.BattleTeamStore.Members.Length;

        this.abilityDataPlayerStores = new AbilityDataPlayerStore[memberNum];

        for (int i = 0; i < this.abilityDataPlayerStores.Length; i++)
        {
            this.abilityDataPlayerStores[i] = new AbilityDataPlayerStore(iGMDS);
        }

        // Pre-filled with six false entries because applyAbilityEffect writes it by index
        // (targetPlayerList[i]) and never adds to it.
        targetPlayerList = new List<bool>( 6 );
        for (int i = 0; i < 6; i++ )
        {
            targetPlayerList.Add(false);
        }

        // Every (player 0–5, set position 0–2) key exists from the start, so later indexer lookups
        // find a bool[6] holding one flag per target player.
        beforeStagingEffectDic = new Dictionary<(int, int), bool[]>();
        abilityStagingEffectDic = new Dictionary<(int, int), bool[]>();
        for (int playerIdx = 0; playerIdx < 6; playerIdx++)
        {
            for (int abiSetIdx = 0; abiSetIdx < 3; abiSetIdx++)
            {
                this.beforeStagingEffectDic.Add((playerIdx, abiSetIdx), new bool[6]);
                this.abilityStagingEffectDic.Add((playerIdx, abiSetIdx), new bool[6]);
            }
        }

        // Eight slots per player cap how many relative abilities of a unique ability are tracked;
        // the loops that use them stop at 8.
        beforeUniqueAbilityContainabilityEffectDic = new Dictionary<int, bool[]>();
        uniqueAbilityContainabilityEffectDic = new Dictionary<int, bool[]>();
        for (int playerIdx = 0; playerIdx < 6; playerIdx++)
        {
            this.beforeUniqueAbilityContainabilityEffectDic.Add(playerIdx, new bool[8]);
            this.uniqueAbilityContainabilityEffectDic.Add(playerIdx, new bool[8]);
        }

        // イベント登録
        this.gameMainDataStores.OnSetup += this.OnSetUpGameMainDataStore;
    }

    /// <summary>
    /// One-shot handler that runs once the shared stores are set up. It subscribes to skill
    /// changes, staging changes and the client-to-server switch, removes itself from OnSetup so it
    /// cannot run twice, and registers the matching cleanup on OnDispose.
    /// </summary>
    private void OnSetUpGameMainDataStore()
    {
        gameMainDataStores.SkillDataStore.OnChange += OnChangeSkillState;
        this.OnChangeAbilityStagingEffect += this.OnActiveStagingEffect;

        // クライアント判定からサーバー判定へ変更時
        gameMainDataStores.RuleJudgements.ChangedToServer += OnChangedClientToServer;

        gameMainDataStores.OnSetup -= OnSetUpGameMainDataStore;

        gameMainDataStores.OnDispose += OnDisposeGameMainDataStore;
    }

    /// <summary>
    /// Undoes each subscription made in OnSetUpGameMainDataStore, including its own OnDispose
    /// entry.
    /// </summary>
    private void OnDisposeGameMainDataStore()
    {
        gameMainDataStores.RuleJudgements.ChangedToServer -= OnChangedClientToServer;

        gameMainDataStores.SkillDataStore.OnChange -= OnChangeSkillState;
        this.OnChangeAbilityStagingEffect -= this.OnActiveStagingEffect;
        this.gameMainDataStores.OnDispose -= this.OnDisposeGameMainDataStore;
    }

    /// <summary>
    /// イベント解除
    /// </summary>
    public void Dispose()
    {
        // Unhooks each player store's requirement events and then drops both staging dictionaries,
        // so snapshots and staging updates must not run after Dispose.
        foreach (var abiDataStore in abilityDataPlayerStores)
        {
            abiDataStore.UnregisterEventAbilityRequiremet();
        }

        this.abilityStagingEffectDic.Clear();
        this.beforeStagingEffectDic.Clear();
        this.abilityStagingEffectDic = null;
        this.beforeStagingEffectDic = null;
    }

    /// <summary>
    /// Rebinds each data set's requirement check to the judgement that RuleJudgements now holds, so
    /// that checks after the switch use the server-side judgement. Stores whose list is still null
    /// are skipped.
    /// </summary>
    private void OnChangedClientToServer()
    {
        // サーバー判定に切り替える時の対応

        IAbilityJudgement abiJ = gameMainDataStores.RuleJudgements.AbilityJudgement;
        foreach (var abiDataStore in this.abilityDataPlayerStores)
        {
            if (abiDataStore.AbilityDataSetList != null)
            {
                foreach (var data in abiDataStore.AbilityDataSetList)
                {
                    data.SetCheckCollectRequirementFunc(abiJ, data.Parameter.requirement);
                }
            }
        }
    }


    /// <summary>
    /// Server side. Writes the current staging flags into effectTargetDic, only for keys it already
    /// holds and up to the shorter array, puts the unique gauge rates into apList and the unique
    /// relative-ability flags into the jagged array. It then clears the accumulated flags, so the
    /// next snapshot reports only what fired after this one.
    /// </summary>
    public void ServerCollectWorldSnapshot(Dictionary<(int, int), bool[]> effectTargetDic, float[] apList, bool[][] UniqueAbilityContainAbilityEffect)
    {
        // 有効化状態を送る
        for (int entryNum = 0; entryNum < 6; entryNum++)
        {
            for (int abiSetIdx = 0; abiSetIdx < 3; abiSetIdx++)
            {
                var EntryAbilitySetPairKey = (entryNum, abiSetIdx);
                if (effectTargetDic.ContainsKey(EntryAbilitySetPairKey) && abilityStagingEffectDic.ContainsKey(EntryAbilitySetPairKey))
                {
                    bool[] targetList = effectTargetDic[EntryAbilitySetPairKey];
                    bool[] statingList = abilityStagingEffectDic[EntryAbilitySetPairKey];

                    for (int abiStageIdx = 0; abiStageIdx < statingList.Length && abiStageIdx < targetList.Length; abiStageIdx++)
                    {
                        targetList[abiStageIdx] = statingList[abiStageIdx];
                    }
                }
            }
        }

        for (int i = 0; i < this.abilityDataPlayerStores.Length && i < apList.Length; i++)
        {
            apList[i] = this.GetUniqueAbilityAPRate(i);
        }

        for (int playerIdx = 0; playerIdx < 6; playerIdx++)
        {
            // A destination row must exist for each of players 0–5 and be no longer than the eight
            // stored flags, because its length sets how many flags are copied.
            Array.Copy(this.uniqueAbilityContainabilityEffectDic[playerIdx], UniqueAbilityContainAbilityEffect[playerIdx], UniqueAbilityContainAbilityEffect[playerIdx].Length);
        }

        // 演出用の有効化状態管理辞書をリセット
        this.resetStagingEffectives();
    }


    /// <summary>
    /// Client-side counterpart of ServerCollectWorldSnapshot. It applies the received effects to
    /// the player stores, overwrites the local flags and fires OnChangeEnableAbility on each flip,
    /// and restores ability points from the gauge rates. Last, it runs renewStagingEffect to raise
    /// the presentation events.
    /// </summary>
    public void ClientApplyWorldSnapShot(Dictionary<(int, int), bool[]> effectTargetDic, float[] apList, bool[][] UniqueAbilityContainAbilityEffect)
    {
        for (int entryNum = 0; entryNum < 6; entryNum++)
        {
            for (int abiSetIdx = 0; abiSetIdx < 3; abiSetIdx++)
            {
                var EntryAbilitySetPairKey = (entryNum, abiSetIdx);
                if (effectTargetDic.ContainsKey(EntryAbilitySetPairKey) && abilityStagingEffectDic.ContainsKey(EntryAbilitySetPairKey))
                {
                    bool[] targetList = effectTargetDic[EntryAbilitySetPairKey];
                    bool[] statingList = abilityStagingEffectDic[EntryAbilitySetPairKey];

                    for (int abiStageIdx = 0; abiStageIdx < statingList.Length && abiStageIdx < targetList.Length; abiStageIdx++)
                    {
                        // アビリティデータを取り出す
                        var abiDataStore = this.abilityDataPlayerStores[EntryAbilitySetPairKey.Item1];
                        // The owner is the key's entry number, and the set position is the key's
                        // second item (0–2).
                        var abilityDataSet = abiDataStore.GetAbilityDataSet(EntryAbilitySetPairKey.Item2);

                        // 有効だったら、アビリティ効果適応(この時点で有効化されていない場合は、スキップ)
                        if (targetList[abiStageIdx] && abilityDataSet != null)
                        {
                            // The inner index is the target player, so the effect goes onto the
                            // target's store; it is applied again on every snapshot while the flag
                            // stays on.
                            abilityDataPlayerStores[abiStageIdx].applyAbilityEffect(abilityDataSet.Parameter.targetParam, abilityDataSet);
                        }

                        // 有効化状態が反転していた場合、アクティブエフェクトの表示
                        if (statingList[abiStageIdx] != targetList[abiStageIdx])
                        {
                            // The local flag takes the received value before renewStagingEffect
                            // compares it with the before dictionary.
                            statingList[abiStageIdx] = targetList[abiStageIdx];
                            if (abilityDataSet != null)
                            {
                                OnChangeEnableAbility?.Invoke(entryNum, abiStageIdx, abilityDataSet, targetList[abiStageIdx]);
                            }
                        }
                    }
                }
            }
        }


        for (int playerIdx = 0; playerIdx < 6; playerIdx++)
        {
            var receivedContainEffect = UniqueAbilityContainAbilityEffect[playerIdx];
            var uniqueAbilityContainAbilityEffect = this.uniqueAbilityContainabilityEffectDic[playerIdx];       // 効果適応判定用
            var uniqueAbility = abilityDataPlayerStores[playerIdx]?.GetAbilityDataSet(GameConstants.AbilitySetPosition.Unique);
            if (uniqueAbility != null)
            {
                // At most eight relative abilities are handled, matching the per-player flag
                // arrays.
                for (int abilityIdx = 0; abilityIdx < uniqueAbility.RelativeAbilities.Count && abilityIdx < 8; abilityIdx++)
                {
                    var relativeAbility = uniqueAbility?.RelativeAbilities[abilityIdx];
                    if (relativeAbility != null)
                    {
                        // effect判定
                        if (receivedContainEffect[abilityIdx])
                        {
                            // The effect is applied to the owning player's own store.
                            abilityDataPlayerStores[playerIdx].applyAbilityEffect(relativeAbility.Parameter.targetParam, relativeAbility);
                        }

                        // エフェクト表示判定
                        if (uniqueAbilityContainAbilityEffect[abilityIdx] != receivedContainEffect[abilityIdx])
                        {
                            uniqueAbilityContainAbilityEffect[abilityIdx] = receivedContainEffect[abilityIdx];

                            // Only self-targeting relative abilities announce a change, with the
                            // owner as both actor and target.
                            if (relativeAbility.Parameter.targetPlayer == GameConstants.AbilityEffectTargetPlayer.Myself)
                            {
                                OnChangeEnableAbility?.Invoke(playerIdx, playerIdx, relativeAbility, receivedContainEffect[abilityIdx]);
                            }
                        }
                    }
                }
            }
        }


        for (int i = 0; i < this.abilityDataPlayerStores.Length && i < apList.Length; i++)
        {
            var abiDataStore = this.abilityDataPlayerStores[i];
            if (abiDataStore.UniqueAbility != null)
            {
                // The received value is a 0–1 rate. For example, 0.25 with abilityPointMax 200
                // gives 50 points, and OnChangeAbilityPoint fires only if that differs from the
                // current value.
                var stockAP = apList[i] * abiDataStore.UniqueAbility.Parameter.abilityPointMax;
                if (abiDataStore.UniqueAbility.AbilityPoint != stockAP)
                {
                    abiDataStore.UniqueAbility.AbilityPoint = stockAP;
                    this.OnChangeAbilityPoint?.Invoke(i, abiDataStore.UniqueAbility);
                }
                abiDataStore.UniqueAbility.AbilityPoint = stockAP;
            }
        }

        // 演出用の有効化状態の更新
        renewStagingEffect();
    }

    /// <summary>
    /// FixedUpdate時の動作
    /// </summary>
    public void OnServerFixedUpdate()
    {
        // 効果適応
        for (int i = 0; i < this.abilityDataPlayerStores.Length; i++)
        {
            var storeData = this.abilityDataPlayerStores[i];
            // EntryNumber -1 marks a store with no assigned player, which is skipped.
            if (storeData != null && storeData.EntryNumber != -1)
            {
                // Every data set of the store is judged and applied here, before any store ticks.
                foreach (var abiDataSet in storeData.AbilityDataSetList)
                {
                    applyAbilityEffect(storeData.EntryNumber, abiDataSet);
                }
            }
        }

        // アビリティ処理のTick更新
        foreach (var abiDataStore in this.abilityDataPlayerStores)
        {
            if (abiDataStore != null)
            {
                // Ticks run after the effects are applied; renewStagingEffect then announces the
                // flag changes from this step.
                abiDataStore.OnSeverUpdate();
            }
        }

        // 演出用の有効化状態の反映
        renewStagingEffect();
    }

    /// <summary>
    /// アビリティ情報をセットする
    /// </summary>
    /// <param name="entryNumber">対象プレイヤーのエントリー番号</param>
    /// <param name="uAId">ユニークアビリティのID</param>
    /// <param name="cA1Id">コモンアビリティ（１つ目)のID</param>
    /// <param name="cA2Id">コモンアビリティ（２つ目)のID</param>
    /// <param name="uALv">ユニークアビリティのレベル</param>
    /// <param name="cA1Lv">コモンアビリティ（１つ目)のレベル</param>
    /// <param name="cA2Lv">コモンアビリティ（２つ目)のレベル</param>
    public void SetAbility(int entryNumber, int uAId, int cA1Id, int cA2Id, int uALv, int cA1Lv, int cA2Lv)
    {
        var abiDataPlayerStore = this.abilityDataPlayerStores[entryNumber];

        // Pushing an all-false target list through setAbilityEffectives fires
        // OnChangeEnableAbility(false) for each target the old abilities still flag. Their
        // presentation is therefore switched off before the data is replaced.
        if (abiDataPlayerStore.AbilityDataSetList != null && abiDataPlayerStore.AbilityDataSetList.Count > 0 )
        {
            var effectiveTargets = Enumerable.Repeat(false, 6).ToList();

            foreach (var dataSet in abiDataPlayerStore.AbilityDataSetList)
            {
                // データを切り替える前に保持
                setAbilityEffectives(entryNumber, dataSet, effectiveTargets);
            }
        }

        Debug.Log(string.Format("{0} uA:{1}/{2} cA1:{3}/{4} cA2:{5}/{6}", GetType(), uAId, uALv, cA1Id, cA1Lv, cA2Id, cA2Lv));

        // IDs are looked up in the master ability table; an ID with no entry yields a null
        // parameter, which is passed on to the player store unchanged.
        var allAbilityDataList =  MasterDataManager.GetInstance().AbilityData.param;

        var uAParam  = allAbilityDataList.FirstOrDefault( x => x.abilityID == uAId );
        var cA1Param = allAbilityDataList.FirstOrDefault( x => x.abilityID == cA1Id );
        var cA2Param = allAbilityDataList.FirstOrDefault( x => x.abilityID == cA2Id );

        abiDataPlayerStore.SetAbility(entryNumber, uAId, cA1Id, cA2Id, uALv, cA1Lv, cA2Lv, uAParam, cA1Param, cA2Param);
    }

    /// <summary>
    /// アビリティの一覧をアビリティの番号で取得する
    /// </summary>
    public List<IAbilityDataSet> GetAbilityList(int entryNumber)
    {
        // Needs SetAbility to have filled the list first. ConvertAll builds a new list, so adding
        // to or removing from the result does not change the store.
        return abilityDataPlayerStores[entryNumber].AbilityDataSetList.ConvertAll<IAbilityDataSet>((instance) => instance);
    }

    /// <summary>
    /// 各アビリティのスキルポイント消費判定
    /// </summary>
    public bool ConsumeCost(int entryNum, GameConstants.AbilityCostType costType, GameConstants.AbilityCostTiming timing)
    {
        var abiDataPlayerStore = this.abilityDataPlayerStores[entryNum];
        bool result = true;
        float totalConsumeDashGauge = 0.0f;

        // Only sets whose costTiming equals timing are charged. AbilityPoint costs come from the
        // set's own pool and ParentsAbilityPoint costs from its parent slot's pool. Any other type
        // is summed only when it equals costType.
        foreach (var abiDataSet in abiDataPlayerStore.AbilityDataSetList)
        {
            if (abiDataSet.Parameter.costTiming == timing)
            {
                if (abiDataSet.Parameter.costType == GameConstants.AbilityCostType.AbilityPoint)
                {
                    // result keeps the outcome of the last point charge in list order, and stays
                    // true when no set charges points.
                    result = abiDataPlayerStore.ConsumeCostAbilityPoint(abiDataSet);
                }
                else if (abiDataSet.Parameter.costType == GameConstants.AbilityCostType.ParentsAbilityPoint)
                {
                    // The second argument is true when the set has no effective time left
                    // (GetEffectiveTime ≤ 0).
                    result = abiDataPlayerStore.GetAbilityDataSet(abiDataSet.ParentAbilitySetPos).ConsumeCostAbilityPoint(abiDataSet.Parameter.cost, abiDataSet.GetEffectiveTime() <= 0.0f);
                }
                else if (abiDataSet.Parameter.costType == costType)
                {
                    totalConsumeDashGauge += abiDataSet.Parameter.cost;
                }
            }
        }

        // ダッシュの場合、ゲージの減算命令
        if (costType == GameConstants.AbilityCostType.DashGauge)
        {
            // The summed dash cost is sent once, even when it is zero; for example, two sets
            // costing 10 and 15 send 25.
            this.gameMainDataStores.RuleJudgements.DashGauge.ServerConsumeDashGauge(entryNum, totalConsumeDashGauge);
        }

        return result;
    }

    /// <summary>
    /// 単体コストを指定して消費する
    /// </summary>
    public bool TryConsumeAbilityCost(int entryNumber, AbilityDataSet dataSet)
    {
        var result = true;
        var abiDataPlayerStore = this.abilityDataPlayerStores[entryNumber];
        var abilityParam = dataSet.Parameter;

        // Only costs timed SameAbilityRequirement are charged here. Other timings, and cost types
        // other than the two point pools, count as paid.
        if (dataSet.Parameter.costTiming != GameConstants.AbilityCostTiming.SameAbilityRequirement)
        {
            return true;
        }

        if (abilityParam.costType == GameConstants.AbilityCostType.AbilityPoint)
        {
            result = abiDataPlayerStore.ConsumeCostAbilityPoint(dataSet);
        }
        else if(abilityParam.costType == GameConstants.AbilityCostType.ParentsAbilityPoint)
        {
            result = abiDataPlayerStore.GetAbilityDataSet(dataSet.ParentAbilitySetPos).ConsumeCostAbilityPoint(abilityParam.cost, dataSet.GetEffectiveTime() <= 0.0f);
        }

        return result;
    }

    /// <summary>
    /// ゲーム開始時、検査対象になるまえにアビリティを無効化するためのダミーデータのセット
    /// </summary>
    public void NotAllowed(int entryNumber, bool canUse)
    {
        // Loads ID 0 into all three slots at level 1; through SetAbility, this first turns off
        // every effect the previous abilities had flagged.
        this.SetAbility(entryNumber, 0, 0, 0, 1, 1, 1);

        // SetAbilityの中で、AbiliityEffectivesの値にともなってイベントが飛ぶ
    }

    /// <summary>
    /// アビリティのデータセットごとにアビリティエフェクトをセットする
    /// </summary>
    private void applyAbilityEffect(int entryNumber, AbilityDataSet abilityDataSet)
    {
        if (abilityDataSet == null || !abilityDataSet.Enable)
        {// 無効なアビリティだったら処理しない
            return;
        }

        var abilityParam = abilityDataSet.Parameter;

        // エフェクトを検出する(ターゲットが戦闘不能のものは外部で絞る必要あり)
        gameMainDataStores.RuleJudgements.AbilityJudgement.CheckEnableEffect(entryNumber, abilityDataSet, targetPlayerList);

        // ターゲットの誰か一人にでも効果を発揮させた場合
        if (targetPlayerList.FirstOrDefault(x => x) && !TryConsumeAbilityCost(entryNumber, abilityDataSet))
        {
            // コストを消費できなかった場合はここのエフェクトを発行しない
            var abiDataStore = this.abilityDataPlayerStores[entryNumber];
            // Reached only when some target was flagged and payment failed; FirstOrDefault(x => x)
            // returns false for an all-false list. AP changes are then locked with 3f, and each
            // battle unit's flag is cleared before the lasting-effect check.
            abiDataStore.LockFluctuateAbilityPoint(3f);

            foreach (var battlePlayerUnit in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits)
            {
                targetPlayerList[battlePlayerUnit.EntryNumber] = false;
            }
        }

        // 持続しているアビリティがあるかどうか
        gameMainDataStores.RuleJudgements.AbilityJudgement.CheckExistLastingEffect(entryNumber, abilityDataSet, targetPlayerList);

        // エフェクトの適応を行う
        for (int i = 0; i < abilityDataPlayerStores.Count(); i ++)
        {
            if (targetPlayerList[i])
            {
                // The flag is replaced by the store's own result, so a target that does not take
                // the effect is recorded as unaffected in the effectives and staging updates
                // below.
                targetPlayerList[i] = abilityDataPlayerStores[i].applyAbilityEffect(abilityParam.targetParam, abilityDataSet);

                // アビリティポイントを書き換えた場合、イベント発行
                if(targetPlayerList[i])
                {
                    // Point-changing effects announce the affected player's data set at the
                    // ability's parent slot position.
                    if ( abilityParam.targetParam == GameConstants.AbilityEffectTargetParam.AbilityPointAdditive
                      || abilityParam.targetParam == GameConstants.AbilityEffectTargetParam.AbilityPointAdditivePerSecond
                      || abilityParam.targetParam == GameConstants.AbilityEffectTargetParam.AbilityPointMultiple )
                    {
                        var baseAbilitySet = this.abilityDataPlayerStores[i].GetAbilityDataSet(abilityDataSet.ParentAbilitySetPos);

                        if (baseAbilitySet != null)
                        {
                            this.OnChangeAbilityPoint?.Invoke(i, baseAbilitySet);
                        }
                    }
                    else if (abilityParam.targetParam == GameConstants.AbilityEffectTargetParam.ChangeAbilityPointByRelativeAbilities)
                    {
                        // ユニークアビリティのAP増加効果の適応有無をクライアントに周知する
                        this.OnChangeAbilityPoint?.Invoke(i, abilityDataSet);
                    }
                }
            }
        }

        // 効果を発揮させているかどうかのデータセットを更新する
        setAbilityEffectives(entryNumber, abilityDataSet, targetPlayerList);

        // 有効状態をステージングエフェクトに反映する
        setAbilityStagingEffectives(entryNumber, abilityDataSet, targetPlayerList);
    }

    /// <summary>
    /// 効果を発揮させているかどうかを更新し、変化があればイベントを発行する
    /// </summary>
    private void setAbilityEffectives(int entryNum, AbilityDataSet ability, List<bool> targetList)
    {
        // Compares over the shorter length and fires once per changed index. For example,
        // EffectTarget [T,F] and targets [F,T] fire (entry,0,false) and then (entry,1,true).
        for (int i = 0; i < targetList.Count() && i < ability.EffectTarget.Length; i++)
        {
            if ( targetList[i] != ability.EffectTarget[i] )
            {
                ability.EffectTarget[i] = targetList[i];

                this.OnChangeEnableAbility?.Invoke(entryNum, i, ability, targetList[i] );
            }
        }
    }

    /// <summary>
    /// 全てのプレイヤーのアビリティ有効状況を更新する
    /// </summary>
    private void renewStagingEffect()
    {
        // Nothing is announced until battle player units exist.
        if( gameMainDataStores.BattlePlayerUnitRoot == null )
        {
            return;
        }

        for (var entryNum = 0; entryNum < 6; entryNum++)
        {
            // The store is found by EntryNumber, not by array position; entry numbers without a
            // store are skipped.
            var abiDataStore = this.abilityDataPlayerStores.FirstOrDefault((x) => x.EntryNumber == entryNum);

            if (abiDataStore != null)
            {
                for (var abiPosIdx = 0; abiPosIdx < 3; abiPosIdx++)
                {
                    var abilityDataSet = abiDataStore.GetAbilityDataSet(abiPosIdx);

                    if (abilityDataSet != null)
                    {
                        var abiStageKey = (entryNum, abiPosIdx);

                        if (abilityStagingEffectDic.ContainsKey(abiStageKey) && beforeStagingEffectDic.ContainsKey(abiStageKey))
                        {
                            for (var index = 0; index < abilityStagingEffectDic[abiStageKey].Length; index++)
                            {
                                var staging = abilityStagingEffectDic[abiStageKey][index];

                                // Only differences from the last announced value fire. The value
                                // is then recorded, so each change fires once.
                                if (staging != beforeStagingEffectDic[abiStageKey][index])
                                {
                                    this.OnChangeAbilityStagingEffect?.Invoke(entryNum, index, abilityDataSet, staging);
                                    beforeStagingEffectDic[abiStageKey][index] = staging;
                                }
                            }

                            // クライアントプレイヤーのユニークアビリティのゲージ変更イベントの発行
                            // ユニークアビリティをサーバー値で適応するべく、クライアントとサーバーの両面で処理する
                            if (abilityDataSet.AbilitySetPos == GameConstants.AbilitySetPosition.Unique
                                && gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber == entryNum
                                && abiDataStore.UniqueAbility.Parameter.costType == GameConstants.AbilityCostType.AbilityPoint)
                            {
                                // Fires on every pass for the client player's point-cost unique
                                // ability, and is keyed by character ID, not entry number.
                                this.OnChangeClientPlayerAbilityGauge?.Invoke(
                                    gameMainDataStores.BattlePlayerUnitRoot.ClientBattlePlayerUnit().CharaId,
                                    this.GetUniqueAbilityAPRate(entryNum));
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Folds one ability's target flags into the presentation flags with OR, so a flag stays on
    /// until resetStagingEffectives even after the effect stops. Relative abilities marked
    /// isTreatAsParentEffect count as their parent slot. Unique through Common2 use the slot's key,
    /// whose int value must match the 0–2 keys. Self-targeting relatives of the unique ability set
    /// the containment flag at their index in RelativeAbilities.
    /// </summary>
    private void setAbilityStagingEffectives(int entryNum, AbilityDataSet abilityDataSet, List<bool> targetList)
    {
        var abilitySetPos = abilityDataSet.AbilitySetPos;

        // 関連アビリティで親のエフェクトと扱われるもの
        if (abilitySetPos == GameConstants.AbilitySetPosition.Relative && abilityDataSet.Parameter.isTreatAsParentEffect)
        {
            abilitySetPos = abilityDataSet.ParentAbilitySetPos;
        }

        if (GameConstants.AbilitySetPosition.Unique <= abilitySetPos && abilitySetPos <= GameConstants.AbilitySetPosition.Common2)
        {
            var abiPosition = (entryNum, (int)abilitySetPos);

            for (var i = 0; i < targetList.Count; i++)
            {
                // Stops at the six targets each flag array holds.
                if (i >= abilityStagingEffectDic[abiPosition].Length)
                {
                    return;
                }

                // 一度でも対象になった場合はONにしてOKにする
                if (targetList[i])
                {
                    abilityStagingEffectDic[abiPosition][i] |= targetList[i];
                }
            }
        }
        else if (abilityDataSet.ParentAbilitySetPos == GameConstants.AbilitySetPosition.Unique
            && abilityDataSet.Parameter.targetPlayer == GameConstants.AbilityEffectTargetPlayer.Myself)
        {
            // ユーザーのユニークアビリティの効果を持つアビリティ
            var abiDataPlayerStore = this.abilityDataPlayerStores.FirstOrDefault((x) => x.EntryNumber == entryNum);
            if (abiDataPlayerStore == null)
            {
                return;
            }

            var uniqueAbility = abiDataPlayerStore.GetAbilityDataSet(GameConstants.AbilitySetPosition.Unique);
            if (uniqueAbility == null)
            {
                return;
            }

            for (var i = 0; i < uniqueAbility.RelativeAbilities.Count && i < this.uniqueAbilityContainabilityEffectDic[entryNum].Length; i++)
            {
                if ( uniqueAbility.RelativeAbilities[i].ID == abilityDataSet.ID )
                {
                    // Reads EffectTarget, which applyAbilityEffect has just updated through
                    // setAbilityEffectives, so this call must come after that one.
                    bool isEffect = abilityDataSet.EffectTarget.Count(x => x) > 0;  // 効果が発揮されているかのフラグ

                    this.uniqueAbilityContainabilityEffectDic[entryNum][i] |= isEffect;
                }
            }
        }
    }

    /// <summary>
    /// アビリティエフェクトの有効化情報をリセットする
    /// </summary>
    private void resetStagingEffectives()
    {
        // The before dictionaries are left as they are, so the next renewStagingEffect reports
        // only the flags that differ once they have been accumulated again.
        for (var entryNum = 0; entryNum < 6; entryNum++)
        {
            for (var abiSetIdx = 0; abiSetIdx < 3; abiSetIdx++)
            {
                (int, int) tuple = (entryNum, abiSetIdx);
                for (var i = 0; i < abilityStagingEffectDic[tuple].Length; i++)
                {
                    abilityStagingEffectDic[tuple][i] = false;
                }
            }
        }

        // The keys are 0–5, so the count also serves as the key range.
        for (int i = 0; i < uniqueAbilityContainabilityEffectDic.Count; i++)
        {
            for (int j = 0; j < uniqueAbilityContainabilityEffectDic[i].Length; j++)
            {
                uniqueAbilityContainabilityEffectDic[i][j] = false;
            }
        }
    }

    /// <summary>
    /// Shows or hides the ability presentation on the target player's character, and does nothing
    /// when that unit or its player object is absent.
    /// </summary>
    private void OnActiveStagingEffect(int actEntryNumber, int targetEntryNumber, IAbilityDataSet abilityDataSet, bool effective)
    {
        var battlePlayerUnit = this.gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnit(targetEntryNumber);
        if (battlePlayerUnit == null || battlePlayerUnit.Player == null)
        {
            return;
        }

        // 演出の変更
        battlePlayerUnit.Player.ActivateAbility(effective, abilityDataSet);
    }

    /// <summary>
    /// スキル発動エフェクトの実施に合わせて、アビリティAPを増減させたい場合の処理
    /// </summary>
    private void OnChangeSkillState(int aID, int entryNumber, SkillDataParam param, int skillLevel, bool enable)
    {
        // Ignores entry numbers outside the store array.
        if (entryNumber < 0 || this.abilityDataPlayerStores.Length <= entryNumber)
        {
            return;
        }

        // 対象のスキルがチアモスキル【天翼】の場合
        if (param.SkillType == GameConstants.SkillType.ChiamoHeavenWings)
        {
            // Only enabling the skill sets the unique ability's points, through
            // SetAbilityPoint(1.0f); disabling leaves them as they are. The player must have a
            // unique ability.
            if (enable)
            {
                this.abilityDataPlayerStores[entryNumber].UniqueAbility.SetAbilityPoint(1.0f);
            }
        }
    }
}
