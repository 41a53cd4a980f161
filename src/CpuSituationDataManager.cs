/*
 * Keeps a CpuSituationDataStore in step with the live match, so that CPU code can read ready-made
 * values instead of querying the scene. Initialize sizes the store from the stage's object counts
 * and subscribes handlers to the game stores' events. OnManagerDisable removes those same
 * handlers, and it must follow Initialize because it reads the same stores. UpdateSituation is the
 * polled path: each call refreshes player-to-player distances and vectors, then one of two
 * alternating batches of player-to-object values, then renews every registered obstacle. The event
 * handlers write the rest as their events arrive: phase, key power, sight-state flags, soul count,
 * abilities, obstacles and the dash buff.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

/// <summary>
/// Player entry numbers are used directly as row indexes in the store, so each unit's EntryNumber
/// must lie in 0..BattlePlayerUnits.Length-1, the row count that Init allocates.
/// </summary>
public class CpuSituationDataManager
{
    /// <summary>ゲームメイン用データストア情報</summary>
    private IGameMainDataStores gameMainDataStores;
    /// <summary>状況データ情報</summary>
    private CpuSituationDataStore situationData;

    /// <summary>更新インデックス上限</summary>
    private const int UpdateIndexMax = 1;
    /// <summary>更新インデックス</summary>
    private int updateIndex = 0;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="iGMDS"></param>
    /// <param name="situation"></param>
    /// <param name="attackPointList"></param>
    /// <param name="waitPointList"></param>
    public void Initialize(IGameMainDataStores iGMDS, CpuSituationDataStore situation, List<Transform> attackPointList, List<Transform> waitPointList)
    {
        gameMainDataStores = iGMDS;
        this.situationData = situation;

        // フェイズ設定
        if (gameMainDataStores != null && gameMainDataStores.PhaseStore != null)
        {
            // The store starts with the phase that is current at setup, because onChangePhase only
            // fires on later transitions.
            situationData.Phase = gameMainDataStores.PhaseStore.Phase;
        }

        // A null array gives a count of 0, which makes zero-width columns, so the matching
        // per-object loops later run no iterations. The attack and wait lists are passed through
        // and become the store's AttackPoints and WaitPoints, so their order fixes the column
        // index used for each point.
        this.situationData.Init
        (
            iGMDS.BattlePlayerUnitRoot.BattlePlayerUnits.Length,
            (iGMDS.CheckPointStore.CheckPoints==null ? 0 : iGMDS.CheckPointStore.CheckPoints.Length),
            (iGMDS.ChargePointStore.ChargePoints   ==null ? 0 : iGMDS.ChargePointStore.ChargePoints.Length),
            (iGMDS.ItemDataStore.itemBoxes         ==null ? 0 : iGMDS.ItemDataStore.itemBoxes.Length),
            (iGMDS.ShutterStore.SwitchedShutters   ==null ? 0 : iGMDS.ShutterStore.SwitchedShutters.Length),
            attackPointList, waitPointList
        );

        // フェイズ変化
        gameMainDataStores.PhaseStore.OnChange += onChangePhase;
        // 鍵の力変化
        gameMainDataStores.PlayerKeyPowerStore.OnChangingKeyPower += onChangeKeyPower;
        // アイテム効果
        gameMainDataStores.ItemDataStore.OnChangeEffect += onChangeItemEffective;
        // 鍵の力ためつづけ
        gameMainDataStores.PlayerKeyPowerStore.OnChangeStateChargeKey += onChangeStateChargeKey;
        // スキル効果
        gameMainDataStores.SkillDataStore.SkillEnki.OnCursed += onCursedEnki;
        // スキル活性化
        gameMainDataStores.SkillDataStore.OnChange += onChangeSkillActivated;
        // 玉L置
        gameMainDataStores.BattleTeamStore.OnDown += onDown;

        // バフ
        gameMainDataStores.BattleBuffEffectStore.OnChangeEnableBuff += onBuff;
    }

    /// <summary>
    /// 管理クラス無効化処理
    /// </summary>
    public void OnManagerDisable()
    {
        // フェイズ変化
        gameMainDataStores.PhaseStore.OnChange -= onChangePhase;
        // 鍵の力変化
        gameMainDataStores.PlayerKeyPowerStore.OnChangingKeyPower -= onChangeKeyPower;
        // アイテム効果
        gameMainDataStores.ItemDataStore.OnChangeEffect -= onChangeItemEffective;
        // 鍵の力ためつづけ
        gameMainDataStores.PlayerKeyPowerStore.OnChangeStateChargeKey -= onChangeStateChargeKey;
        // バフ
        gameMainDataStores.BattleBuffEffectStore.OnChangeEnableBuff -= onBuff;
        // 玉L置
        gameMainDataStores.BattleTeamStore.OnDown -= onDown;

        // スキル効果
        gameMainDataStores.SkillDataStore.SkillEnki.OnCursed -= onCursedEnki;
        // スキル活性化
        gameMainDataStores.SkillDataStore.OnChange -= onChangeSkillActivated;
    }

    /// <summary>
    /// 状態の更新
    /// </summary>
    public void UpdateSituation()
    {
        // Nothing happens until Initialize has supplied stores with a player root, so a call made
        // before setup returns without effect.
        if (gameMainDataStores != null && gameMainDataStores.BattlePlayerUnitRoot != null)
        {
            updateSituation();
        }
    }

    /// <summary>
    /// 状態の更新：本体
    /// </summary>
    private void updateSituation()
    {
        // Player-to-player distances and vectors are refreshed on every call; only the object
        // batches below are split across calls.
        storeSqrDistance2Charas();
        storeCharaToCharaVectores();

        // The two batches alternate. With UpdateIndexMax = 1 the index cycles 0, 1, 0, 1, so each
        // batch runs on every second call: call 1 runs default, call 2 runs case 1, and call 3
        // runs default again. Each value written here is therefore one call old by the time its
        // batch comes round again.
        switch (updateIndex)
        {
            // default handles index 0; because of the modulo at the end of this method, only 0 and
            // 1 ever occur.
            default:
                storeSqrDistanceCharaAndCheckPoint();
                storeSqrDistanceCharaAndChargePoint();
                storeSqrDistanceCharaAndAttackPoint();
                storeSqrDistanceCharaAndWaitPoint();
                break;

            case 1:
                storeSqrDistanceCharaAndGate();
                storeSqrDistanceCharaAndItemBox();
                storeSqrDistanceCharaAndShutter();
                storeAddCharacterPower();
                storeCharacterMoveSpeed();
                break;
        }

        // Obstacles are renewed on every call. Until the EntryDemoExit transition installs them,
        // the list from Init is empty and nothing runs.
        foreach(var obs in situationData.GetObstacles())
        {
            obs.Renew();
        }

        // The index wraps modulo UpdateIndexMax + 1. Raising UpdateIndexMax needs matching case
        // labels, or else the extra indexes fall into default.
        updateIndex = (updateIndex + 1) % (UpdateIndexMax + 1);
    }

    /// <summary>
    /// キャラ同士の距離をすべて保存
    /// </summary>
    private void storeSqrDistance2Charas()
    {
        var playerUnits = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        for (int firstLoop = 0; firstLoop < playerUnits.Length; firstLoop++)
        {
            // secondLoop starts at firstLoop because the store keys each pair as unordered. Each
            // pair is written once, including a unit paired with itself (distance 0). With 3 units
            // this gives 6 writes: (0,0), (0,1), (0,2), (1,1), (1,2), (2,2).
            for (int secondLoop = firstLoop; secondLoop < playerUnits.Length; secondLoop++)
            {
                var playerFirst = playerUnits[firstLoop];
                var playerSecond = playerUnits[secondLoop];

                // The squared magnitude avoids a square root, so stored values are in squared
                // units: two units 3 apart store 9.
                var distance = (playerSecond.Rigidbody.position - playerFirst.Rigidbody.position).sqrMagnitude;
                situationData.SetSqrDistanceBw2Characters(playerFirst.EntryNumber, playerSecond.EntryNumber, distance);
            }
        }
    }

    /// <summary>
    /// キャラとチェックポイントの距離を保存
    /// </summary>
    private void storeSqrDistanceCharaAndCheckPoint()
    {
        var playerUnits = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        var checkPoints = gameMainDataStores.CheckPointStore.CheckPoints;

        for (int playerLoop = 0; playerLoop < playerUnits.Length; playerLoop++)
        {
            // A null CheckPoints array gives zero iterations, which matches the zero columns Init
            // made for it.
            for (int checkPointLoop = 0; checkPointLoop < (checkPoints == null ? 0 : checkPoints.Length); checkPointLoop++)
            {
                var playerUnit = playerUnits[playerLoop];
                var ckPoint    = checkPoints[checkPointLoop];

                var distance = (playerUnit.Rigidbody.position - ckPoint.GetTransform.position).sqrMagnitude;
                // CheckPointID is used as the column index, so the IDs must lie within 0..count-1
                // of the CheckPoints array passed to Init.
                situationData.SetSqrDistanceBw2CharaAndCheckPoint(playerUnit.EntryNumber, ckPoint.CheckPointID, distance);
            }
        }
    }

    /// <summary>
    /// キャラとチャージポイントの距離を保存
    /// </summary>
    private void storeSqrDistanceCharaAndChargePoint()
    {
        var playerUnits = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        var chargePoints = gameMainDataStores.ChargePointStore.ChargePoints;

        for (int playerLoop = 0; playerLoop < playerUnits.Length; playerLoop++)
        {
            for (int chargePointLoop = 0; chargePointLoop < (chargePoints == null ? 0 : chargePoints.Length); chargePointLoop++)
            {
                var playerUnit = playerUnits[playerLoop];
                var chargePoint = chargePoints[chargePointLoop];

                var distance = (playerUnit.Rigidbody.position - chargePoint.Transform.position).sqrMagnitude;
                // As with check points, the charge point Id is the column index and must be below
                // the charge point count.
                situationData.SetSqrDistanceBw2CharaAndChargePoint(playerUnit.EntryNumber, chargePoint.Id, distance);
            }
        }
    }

    /// <summary>
    /// キャラと待機位置座標の距離を保存
    /// </summary>
    private void storeSqrDistanceCharaAndWaitPoint()
    {
        // Returns early when no wait points are configured. With an empty list the store has zero
        // columns here, so there is nothing to write.
        if (situationData.WaitPoints == null || situationData.WaitPoints.Count() <= 0)
        {
            return;
        }

        var playerUnits = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;

        for(int playerLoop=0; playerLoop<playerUnits.Length;playerLoop++)
        {
            for (int waitPointLoop = 0; waitPointLoop < situationData.WaitPoints.Count(); waitPointLoop++)
            {
                var playerUnit = playerUnits[playerLoop];
                var waitPoint  = situationData.WaitPoints[waitPointLoop];

                var distance = (playerUnit.Rigidbody.position - waitPoint.position).sqrMagnitude;
                // Wait points have no id of their own; their position in the list is the column
                // index, so reordering WaitPoints reorders the stored columns.
                situationData.SetSqrDistanceBwPlayerAndWaitPosition(playerUnit.EntryNumber, waitPointLoop, distance);
            }
        }
    }

    /// <summary>
    /// キャラとアタックポイント座標の距離を保存
    /// </summary>
    private void storeSqrDistanceCharaAndAttackPoint()
    {   //AttackPointを使用しない場合の対策。
        // Follows the same rule as wait points: skip when none are configured, and otherwise index
        // the columns by list position.
        if (situationData.AttackPoints == null || situationData.AttackPoints.Count() <= 0)
        {
            return;
        }

        var playerUnits = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;

        for (int playerLoop = 0; playerLoop < playerUnits.Length; playerLoop++)
        {
            for (int attackPointLoop = 0; attackPointLoop < situationData.AttackPoints.Count(); attackPointLoop++)
            {
                var playerUnit  = playerUnits[playerLoop];
                var attackPoint = situationData.AttackPoints[attackPointLoop];

                var distance = (playerUnit.Rigidbody.position - attackPoint.position).sqrMagnitude;
                situationData.SetSqrDistanceBwPlayerAndAttackPosition(playerUnit.EntryNumber, attackPointLoop, distance);
            }
        }
    }

    /// <summary>
    /// キャラと宝箱間の距離を保存
    /// </summary>
    private void storeSqrDistanceCharaAndItemBox()
    {
        var playerUnits = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        var itemBoxes   = gameMainDataStores.ItemDataStore.itemBoxes;

        for (int playerLoop = 0; playerLoop < playerUnits.Length; playerLoop++)
        {
            for (int itemboxLoop = 0; itemboxLoop < (itemBoxes == null ? 0 : itemBoxes.Length); itemboxLoop++)
            {
                var playerUnit = playerUnits[playerLoop];
                var itemBox = itemBoxes[itemboxLoop];

                var distance = (playerUnit.Rigidbody.position - itemBox.Transform.position).sqrMagnitude;
                // BoxId is the column index; it must be below the itemBoxes count given to Init.
                situationData.SetSqrDistanceBwCharaAndItemBox(playerUnit.EntryNumber, itemBox.BoxId, distance);
            }
        }
    }

    /// <summary>
    /// キャラとスイッチ開閉扉の距離を保存
    /// </summary>
    private void storeSqrDistanceCharaAndShutter()
    {
        var playerUnits  = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        var switchedDoor = gameMainDataStores.ShutterStore.SwitchedShutters;

        // Unlike the other object loops, this one checks for null once, up front. With null, the
        // store keeps its zero-width shutter columns.
        if(switchedDoor == null)
        {
            return;
        }

        for (int playerLoop = 0; playerLoop < playerUnits.Length; playerLoop++)
        {
            for (int doorLoop = 0; doorLoop < switchedDoor.Length; doorLoop++)
            {
                var playerUnit = playerUnits[playerLoop];
                var door = switchedDoor[doorLoop];

                var distance = (playerUnit.Rigidbody.position - door.Transform.position).sqrMagnitude;
                // The shutter Id selects the column and must fall below the SwitchedShutters
                // length given to Init.
                situationData.SetSqrDistanceBwPlayerAndShutter(playerUnit.EntryNumber, door.Id, distance);
            }
        }
    }

    /// <summary>
    /// プレイヤーの移動速度を保存
    /// </summary>
    private void storeCharacterMoveSpeed()
    {
        var playerUnits = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;

        foreach (var playerUnit in playerUnits)
        {
            // A unit without a Rigidbody reports speed 0. Only the magnitude is stored, so the
            // direction is dropped.
            var velocity = playerUnit.Rigidbody != null ? playerUnit.Rigidbody.velocity : Vector3.zero;

            situationData.SetMoveVector(playerUnit.EntryNumber, velocity.magnitude);
        }
    }
    /// <summary>
    /// プレイヤーに加算されている力を保存
    /// </summary>
    private void storeAddCharacterPower()
    {
        var playerUnits = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;

        foreach (var playerUnit in playerUnits)
        {
            // Stores the ConstantForce component's force vector, or zero when the unit has none.
            var power = playerUnit.ConstantForce != null ? playerUnit.ConstantForce.force : Vector3.zero;

            situationData.SetAddPower(playerUnit.EntryNumber, power);
        }
    }

    /// <summary>
    /// キャラとゲートの距離を保存
    /// </summary>
    private void storeSqrDistanceCharaAndGate()
    {
        var playerUnits = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        // The single escape button stands for the gate, so each player gets one value.
        var gate = gameMainDataStores.SyncStageObjects.EscapeButton;

        for (int playerLoop = 0; playerLoop < playerUnits.Length; playerLoop++)
        {   
            var playerUnit = playerUnits[playerLoop];

            var distance = (playerUnit.Rigidbody.position - gate.Transform.position).sqrMagnitude;
            situationData.SetSqrDistanceBw2CharaAndGate(playerUnit.EntryNumber, distance);
        }
    }
    /// <summary>
    /// キャラとキャラの間のベクトルを保存
    /// </summary>
    private void storeCharaToCharaVectores()
    {
        var playerUnits = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        
        for (int firstLoop = 0; firstLoop < playerUnits.Length; firstLoop++)
        {
            // Both loops run over the full range because direction matters: [i,j] holds j's
            // position minus i's, [j,i] is its negation, and the diagonal is zero. With 2 units at
            // (0,0,0) and (3,0,4), this stores (3,0,4) at [0,1] and (-3,0,-4) at [1,0].
            for (int secondLoop = 0; secondLoop < playerUnits.Length; secondLoop++)
            {
                var playerFirst = playerUnits[firstLoop];
                var playerSecond = playerUnits[secondLoop];

                var vector = playerSecond.Rigidbody.position - playerFirst.Rigidbody.position;
                situationData.SetCharaToCharaVectores(playerFirst.EntryNumber, playerSecond.EntryNumber, vector);
            }
        }
    }

    /// <summary>
    /// キャラが影響うけるエリアと接触したときのハンドラー
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="effectType"></param>
    /// <param name="isEnable"></param>
    public void onAgentTouchEffectArea(int entryNumber, ICpuSituationData.PlayerSightState effectType, bool isEnable)
    {
        // Not subscribed in Initialize; callers invoke it directly. It sets or clears one sight
        // flag for the given player.
        situationData.SetPlayerSightState(entryNumber, effectType, isEnable);
    }

    /// <summary>
    /// 鍵の力が変化した時のハンドラー
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="oldPower"></param>
    /// <param name="newPower"></param>
    private void onChangeKeyPower(int entryNumber, int oldPower, int newPower)
    {
        // Only the new value is kept. The store scales it by 1/10, so 35 becomes 3.5.
        situationData.SetKeyPower(entryNumber, newPower);
    }

    /// <summary>
    /// フェイズが変化した時のハンドラー
    /// </summary>
    /// <param name="currentPhase"></param>
    /// <param name="nextPhase"></param>
    private void onChangePhase(GameMainPhaseDefine.Phase currentPhase, GameMainPhaseDefine.Phase nextPhase)
    {
        // Phase is set to nextPhase before the checks below, which test the phase being left
        // (currentPhase).
        situationData.Phase = nextPhase;

        // 演出フェイズ終了時点で基礎データの全更新を行っておきたいタイミング用
        if (currentPhase == GameMainPhaseDefine.Phase.EntryDemoExit)
        {
            //CPU用アビリティ取得情報の設定
            var players = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
            var abilityDataStore = gameMainDataStores.AbilityDataStore;

            foreach (var player in players)
            {
                // Each player's ability list replaces the empty list the store created in Init;
                // the store keeps the returned list object as it is.
                var abilities = abilityDataStore.GetAbilityList(player.EntryNumber);
                situationData.ReplaceAbilityDataSets(player.EntryNumber, abilities);
            }

            // Obstacle系のインスタンスを取得し、各クラスのIDに紐づけて、個々クラスのListへ変更があったための処理
            var id = 0;
            // IDs run continuously across both obstacle kinds, boxes first and then spheres. With
            // 2 boxes and 3 spheres, the boxes get 0 and 1 and the spheres get 2, 3 and 4.
            List<ICpuObstacle> tempBasicObstacles = new List<ICpuObstacle>();

            // The scene is searched only at this transition, so obstacles that appear later are
            // not registered.
            var boxObstacles = GameObject.FindObjectsOfType<CpuBoxObstacle>();
            if (boxObstacles != null && boxObstacles.Length != 0)
            {
                for (int iObstacle = 0; iObstacle < boxObstacles.Length; iObstacle++)
                {
                    var boxObs = boxObstacles[iObstacle];
                    boxObs.Id = id;
                    tempBasicObstacles.Add(boxObs);

                    id++;
                }
            }

            var sphereObstacles = GameObject.FindObjectsOfType<CpuSphereObstacle>();
            if (sphereObstacles != null && sphereObstacles.Length != 0)
            {
                for (int iObstacle = 0; iObstacle < sphereObstacles.Length; iObstacle++)
                {
                    var sphereObs = sphereObstacles[iObstacle];
                    sphereObs.Id = id;
                    tempBasicObstacles.Add(sphereObs);

                    id++;
                }
            }

            // Replaces the whole obstacle list that updateSituation renews on each call.
            situationData.SetObstacles(tempBasicObstacles);
        }

        // 演出フェイズ終了時、あるいは、役割解除フェイズ終了時に魂の数を確定（次の演出フェイズで変動するので）
        if (currentPhase == GameMainPhaseDefine.Phase.EntryDemoExit
            || currentPhase == GameMainPhaseDefine.Phase.RoleChangeExit)
        {
            // Between these two transitions, onDown keeps the count current from each down event.
            situationData.SetSoulCount(gameMainDataStores.BattleTeamStore.DownRemain);
        }
    }

    /// <summary>
    /// 撃墜されたときのハンドラー
    /// </summary>
    /// <param name="killer"></param>
    /// <param name="target"></param>
    /// <param name="remain"></param>
    private void onDown(int killer, int target, int remain)
    {   
        // Overwrites the count with the remain value sent by the event; killer and target are not
        // stored.
        situationData.SetSoulCount(remain);
    }

    /// <summary>
    /// アイテム使用で効果が変わった時のハンドラー
    /// </summary>
    /// <param name="actEntryNumber"></param>
    /// <param name="itemId"></param>
    /// <param name="isActive"></param>
    private void onChangeItemEffective(int actEntryNumber, int itemId, bool isActive)
    {
        // Only these two items change sight states; any other item ID is ignored. SmokeGenerator hides the
        // name plate, and StealthPoncho hides both the name plate and the map marker.
        switch (itemId)
        {
            case (int)ChaseGame.GameConstants.ItemType.SmokeGenerator:
                situationData.SetPlayerSightState(actEntryNumber, ICpuSituationData.PlayerSightState.HideNamePlateEffect, isActive);
                break;

            case (int)ChaseGame.GameConstants.ItemType.StealthPoncho:
                situationData.SetPlayerSightState(actEntryNumber, ICpuSituationData.PlayerSightState.HideNamePlateEffect, isActive);
                situationData.SetPlayerSightState(actEntryNumber, ICpuSituationData.PlayerSightState.HideMapEffect, isActive);
                break;
        }
    }

    /// <summary>
    /// 炎鬼に褪せられた時のハンドラー
    /// </summary>
    /// <param name="actorEntryNumber"></param>
    /// <param name="effectPlayer"></param>
    /// <param name="isActive"></param>
    private void onCursedEnki(int actorEntryNumber, int effectPlayer, bool isActive)
    {
        // The flag is set on the affected player (effectPlayer), not on the actor.
        situationData.SetPlayerSightState(effectPlayer, ICpuSituationData.PlayerSightState.CloseSight, isActive);
    }

    /// <summary>
    /// スキルの計算式を使用した時のハンドラー
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="skillParam"></param>
    /// <param name="enabled"></param>
    private void onChangeSkillActivated(int aID, int entryNumber, ChaseGame.SkillDataParam skillParam, int skillLevel, bool enabled)
    {
        // Only OniSearch and Camouflage are tracked. Camouflage reuses the same name-plate flag as
        // the items, so whichever event fires last sets that single bit.
        switch (skillParam.skillID)
        {
            case (int)ChaseGame.GameConstants.SkillType.OniSearch:
                situationData.SetPlayerSightState(entryNumber, ICpuSituationData.PlayerSightState.UseSearching, enabled);
                break;

            case (int)ChaseGame.GameConstants.SkillType.Camouflage:
                situationData.SetPlayerSightState(entryNumber, ICpuSituationData.PlayerSightState.HideNamePlateEffect, enabled);
                break;
        }
    }

    /// <summary>
    /// 鍵貯めつづけ状態が変わった時のハンドラー
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="isActive"></param>
    private void onChangeStateChargeKey(int entryNumber, bool isActive)
    {
        // Sets or clears the ChargingKey flag as the charge state switches.
        situationData.SetPlayerSightState(entryNumber, ICpuSituationData.PlayerSightState.ChargingKey, isActive);
    }

    /// <summary>
    /// Only the DASHABLE_IN_ACTION control buff is tracked. Its state is stored for the
    /// target player.
    /// </summary>
    private void onBuff(int targetEntryNumber, IBattleBuffInfo info, bool enable)
    {
        // Both Target and BuffType must match; an event with enable false clears the stored flag.
        if (info.Target == ChaseGame.BattleBuffConstants.BuffTarget.CHARACTER_CONTROL)
        {
            if(info.BuffType == (int)ChaseGame.BattleBuffConstants.EffectCharacterControlType.DASHABLE_IN_ACTION)
            {
                situationData.SetDashableInAction(targetEntryNumber, enable);
            }
        }
    }

}
