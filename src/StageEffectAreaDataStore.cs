/*
 * Tracks which players stand in stage gimmick areas and skill effect areas, and turns the areas'
 * trigger enter and exit callbacks into start and end events. On the server, stage area triggers
 * fill an [area, player] flag grid and a per-player current area id. ServerCollectWorldSnapshot
 * copies that id out, and ClientApplyWorldSnapShot rebuilds the same enter and exit events from it
 * on clients. Skill area triggers keep a per-player list of active areas instead. The store
 * subscribes ActiveEffect and DeactiveEffect to its own stage events, so every stage start or end
 * reaches the player unit, and leaving the playing phases clears every player's effects.
 */
using static ChaseGame.GameConstants;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StageEffectAreaDataStore : IStageEffectAreaDataStore, IDisposable
{
    /// <summary>
    /// Marks "in no area" in currentAreaId and in snapshots, so a stage area whose Id is 255 could
    /// not be told apart from no area.
    /// </summary>
    private const byte NoLocationId = byte.MaxValue;

    /// <summary>ゲームメインデータストア</summary>
    private IGameMainDataStores gameMainDataStores;

    /// <summary>プレイヤーがスキルエリア上にいる場合のスキルエリアのリスト（プレイヤー:0～対応するスキルエリア）</summary>
    private Dictionary<int, List<ISkillEffectArea>> activeSkillAreaEffect;

    // <summary>プレイヤーがギミックの上にいるかどうかの配列［ギミック, プレイヤー］</summary>
    private bool[,] stageObjectAreaEffect;

    // <summary>イベントの発行を許可するかのフラグ</summary>
    private bool isEnableFireEvent;

    /// <summary>プレイヤーが現在いるエリアのIDリスト（プレイヤーエントリナンバー:0～対応するエリアID）</summary>
    private byte[] currentAreaId;

    /// <summary>ゲーム中のプレイヤー状態の配列</summary>
    private PlayerState[] playerStates;

    /// <summary>ステージ上のエリア</summary>
    private IStageEffectArea[] stageObjectAreas;

    /// <summary>
    /// Raised through InvokeStageAreaEvent with the entry number and the area, and only when that
    /// player's PlayerState does not mark stage effects as invalid.
    /// </summary>
    public System.Action<int, IStageEffectArea> OnStartStageAreaEffect { get; set; }

    public System.Action<int, IStageEffectArea> OnEndStageAreaEffect { get; set; }

    /// <summary>
    /// Skill area events skip the invalid-state check that stage area events go through.
    /// </summary>
    public System.Action<int, ISkillEffectArea> OnStartSkillAreaEffect { get; set; }

    public System.Action<int, ISkillEffectArea> OnEndSkillAreaEffect { get; set; }

    /// <summary>
    /// 初期化子
    /// </summary>
    /// <param name="areas"></param>
    /// <param name="iGMDS"></param>
    public StageEffectAreaDataStore(IStageEffectArea[] areas, IGameMainDataStores iGMDS)
    {
        // Entry numbers used as keys and indexes below run from 0 to the member count minus 1,
        // because every per-player structure is sized from BattleTeamStore.Members.Length.
        gameMainDataStores = iGMDS;

        stageObjectAreas = areas;

        // Each entry number gets an empty list up front, so TryGetValue only fails for entry
        // numbers outside the member range.
        activeSkillAreaEffect = new Dictionary<int, List<ISkillEffectArea>>();
        // 上記の初期化
        for (int i = 0; i < iGMDS.BattleTeamStore.Members.Length; i++)
        {
            activeSkillAreaEffect.Add(i, new List<ISkillEffectArea>());
        }
        // ギミック初期化
        if (areas != null && areas.Length > 0)
        {
            // Rows are stage area ids and columns are entry numbers; when there are no areas the
            // grid stays null, and ClearEffect and the snapshot methods check for that null.
            stageObjectAreaEffect = new bool[areas.Length, iGMDS.BattleTeamStore.Members.Length];
            for (int i = 0; i < stageObjectAreaEffect.GetLength(0); i++)
            {
                for (int j = 0; j < stageObjectAreaEffect.GetLength(1); j++)
                {
                    stageObjectAreaEffect[i, j] = false;
                }
            }
        }
        // 前フレームのプレイヤー場所保存用配列
        this.currentAreaId = new byte[iGMDS.BattleTeamStore.Members.Length];

        // Every player starts outside all areas, so the first snapshot reports 255 for each entry.
        for (int i = 0; i < this.currentAreaId.Length; i++)
        {
            this.currentAreaId[i] = NoLocationId;
        }

        // プレイヤー状態用情報初期化
        playerStates = new PlayerState[iGMDS.BattleTeamStore.Members.Length];
        for (int i = 0; i < playerStates.Length; i++)
        {
            // PlayerState i carries entry number i, so the FirstOrDefault lookups by EntryNumber
            // find the state at the same index.
            playerStates[i] = new PlayerState(i);
        }

        // 場所走査イベントの登録
        if (areas != null && areas.Length > 0)
        {
            // Stage trigger handlers are only attached when areas exist, which is why
            // IsExistAnyEffectLocation and the stage list helpers can use the grid without a null
            // check.
            RegisterAllStageObjectAreaEvent(areas);
        }

        // スキル範囲走査の登録
        RegisterAllSkillAreaEvent();

        // イベント登録
        gameMainDataStores.PhaseStore.OnChange += OnChangePhase;
        // isEnableFireEvent starts false, so no trigger events fire until OnChangePhase first
        // reaches a playing phase.
        this.OnStartStageAreaEffect += ActiveEffect;
        this.OnEndStageAreaEffect += DeactiveEffect;
    }

    /// <summary>
    /// プレイヤー状態リソースの解放
    /// </summary>
    public void Dispose()
    {
        OnStartStageAreaEffect = null;
        OnEndStageAreaEffect = null;
        OnStartSkillAreaEffect = null;
        OnEndSkillAreaEffect = null;
        this.activeSkillAreaEffect?.Clear();
        this.activeSkillAreaEffect = null;
        stageObjectAreaEffect = null;
        // Dispose needs gameMainDataStores to be non-null, and it sets that field to null, so a
        // second call throws NullReferenceException here.
        gameMainDataStores.PhaseStore.OnChange -= OnChangePhase;
        this.OnStartStageAreaEffect -= ActiveEffect;
        this.OnEndStageAreaEffect -= DeactiveEffect;
        this.gameMainDataStores = null;
    }

    /// <summary>
    /// Serverの更新メソッド
    /// </summary>
    public void FixedUpdateOnServer()
    {
        // Only forwards the server tick to each stage area and does no tracking of its own.
        if (stageObjectAreas == null || stageObjectAreas.Length == 0)
        {
            return;
        }

        // 状態のアップデート
        foreach (var state in stageObjectAreas)
        {
            state.FixedUpdateOnServer();
        }
    }

    /// <summary>
    /// ワールド状態をスナップに乗せる.
    /// </summary>
    public void ServerCollectWorldSnapshot(byte[] enteredArea)
    {
        // enteredArea must hold at least one byte per member; when no stage areas exist the array
        // is left untouched.
        if (this.stageObjectAreaEffect == null || stageObjectAreaEffect.Length <= 0)
        {
            return;
        }

        for (int i = 0; i < this.currentAreaId.Length; i++)
        {
            enteredArea[i] = this.currentAreaId[i];
        }
    }

    /// <summary>
    /// 受け取ったワールド状態を再構築.
    /// </summary>
    public void ClientApplyWorldSnapShot(byte[] enteredArea)
    {
        if (this.stageObjectAreas == null || this.stageObjectAreas.Length <= 0)
        {
            return;
        }

        // Stops at the shorter of the two arrays, so a short snapshot only updates the leading
        // entry numbers.
        for (int entryNumber = 0; entryNumber < this.currentAreaId.Length && entryNumber < enteredArea.Length; ++entryNumber)
        {
            int previewAreaId = this.currentAreaId[entryNumber];
            int nextAreaId = enteredArea[entryNumber];

            // Example: entry 1 goes from 255 to 2. No area normally has Id 255, so previewArea is
            // null and only area 2's flag and start event are applied. If the next snapshot says
            // 255, area 2's flag is cleared and its end event fires.
            if(previewAreaId != nextAreaId)
            {
                IStageEffectArea previewArea = this.stageObjectAreas.FirstOrDefault(x => x.Id == previewAreaId);
                IStageEffectArea nextArea = this.stageObjectAreas.FirstOrDefault(x => x.Id == nextAreaId);

                if (previewArea != null)
                {
                    RemoveAreaEffectFromList(entryNumber, previewArea);
                    InvokeStageAreaEvent(false, entryNumber, previewArea);
                }

                if (nextArea != null)
                {
                    AddAreaEffectToList(entryNumber, nextArea);
                    InvokeStageAreaEvent(true, entryNumber, nextArea);
                }
                // Stored even when neither id matches an area, so the same value in the next
                // snapshot raises no duplicate events.
                this.currentAreaId[entryNumber] = (byte)nextAreaId;
            }
        }
    }

    /// <summary>
    /// 指定エントリーナンバーのエフェクトエリアを無効にするか
    /// </summary>
    /// <param name="entryNumber">エントリーナンバー</param>
    /// <param name="enable">true : 無効にする</param>
    public void SetInvalidStageAreaEffectState(int entryNumber, bool enable)
    {
        // An entry number with no PlayerState is ignored entirely.
        PlayerState playerState = playerStates?.FirstOrDefault(x => x.EntryNumber == entryNumber);
        if (playerState != null)
        {
            // ClearEffect must run while IsInvalidStageEffectArea is still false, because
            // InvokeStageAreaEvent suppresses events for invalid players. Setting the flag first
            // would leave area effects applied with no end event.
            if (enable)
            {
                ClearEffect(entryNumber);
            }

            playerState.IsInvalidStageEffectArea = enable;
        }
    }

    /// <summary>
    /// リセット処理　プレイヤーに付与している効果を消す
    /// </summary>
    /// <param name="killer">倒したプレイヤーのナンバー</param>
    /// <param name="target">倒されたプレイヤーのナンバー</param>
    /// <param name="remain">倒されたプレイヤーの残機数</param>
    public void ResetEffect(int killer, int target, int remain)
    {
        // Only the defeated player's area and skill effects are ended; killer and remain do not
        // change the result.
        this.ClearEffect(target);
    }

    /// <summary>
    /// スキル効果範囲の効果を無効化
    /// </summary>
    /// <param name="beforePhase">変更前のフェーズ</param>
    /// <param name="nextPhase">変更後のフェーズ</param>
    private void OnChangePhase(GameMainPhaseDefine.Phase beforePhase, GameMainPhaseDefine.Phase nextPhase)
    {
        // In these phases triggers may raise events. Any other phase stops new events and then
        // ends every active effect.
        switch (nextPhase)
        {
            case GameMainPhaseDefine.Phase.MatchMaking:
            case GameMainPhaseDefine.Phase.Normal:
            case GameMainPhaseDefine.Phase.OverTime:
            case GameMainPhaseDefine.Phase.SuddenDeath:
                this.isEnableFireEvent = true;
                break;
            default:
                this.isEnableFireEvent = false;
                // Runs after isEnableFireEvent is set to false; ClearEffect does not check that
                // flag, so end events still fire.
                ClearEffect();
                break;
        }
    }

    /// <summary>
    /// ステージエリアエフェクトのクリア（マッチメイキング、通常時以外）
    /// </summary>
    private void ClearEffect()
    {
        // Clears every entry number up to the member count; ClearEffect(int) indexes the stage
        // grid by entry number.
        for (int i = 0; i < this.currentAreaId.Length; ++i)
        {
            ClearEffect(i);
        }
    }

    /// <summary>
    /// 指定エントリーナンバーのステージエリアエフェクトのクリア（マッチメイキング、通常時以外）
    /// </summary>
    /// <param name="entryNumber"></param>
    private void ClearEffect(int entryNumber)
    {
        List<ISkillEffectArea> areaList;
        // End events for skill areas fire before the list is emptied, so subscribers still see
        // each area.
        if (this.activeSkillAreaEffect.TryGetValue(entryNumber, out areaList))
        {
            foreach (var area in areaList)
            {
                InvokeSkillAreaEvent(false, entryNumber, area);
            }
            areaList.Clear();            
        }

        if (this.stageObjectAreaEffect != null)
        {
            for (int i = 0; i < this.stageObjectAreaEffect.GetLength(0); i++)
            {
                // Row i is treated both as stageObjectAreas[i] here and as area.Id in
                // AddAreaEffectToList, so each area's Id must equal its index in the array.
                if (this.stageObjectAreaEffect[i, entryNumber])
                {
                    IStageEffectArea area = this.stageObjectAreas[i];
                    InvokeStageAreaEvent(false, entryNumber, area);
                    this.stageObjectAreaEffect[i, entryNumber] = false;
                }
            }
        }
    }

    /// <summary>
    /// 場所走査イベントの登録メソッド
    /// </summary>
    /// <param name="areas"></param>
    private void RegisterAllStageObjectAreaEvent(IStageEffectArea[] areas)
    {
        if (areas == null || areas.Length <= 0)
        {
            return;
        }

        foreach (var area in areas)
        {
            // On the server, a player who enters while standing raises the start event, sets the
            // grid flag and becomes the snapshot value. Downed players and non-playing phases are
            // ignored.
            area.OnTriggerEnterPlayer += ((eff, col) =>
            {
                IBattlePlayerUnit unit = this.FindBattlePlayerUnit(col);
                // Clients never act on stage triggers directly; they get stage area changes only
                // through ClientApplyWorldSnapShot.
                if (this.gameMainDataStores.IsServer && this.isEnableFireEvent && unit != null)
                {
                    if (!unit.TeamMember.IsDown)
                    {
                        this.InvokeStageAreaEvent(true, unit.EntryNumber, eff);
                        this.AddAreaEffectToList(unit.EntryNumber, eff);
                        // Area ids must fit in a byte, because this cast keeps only the low 8
                        // bits.
                        this.currentAreaId[unit.EntryNumber] = (byte)eff.Id;
                    }
                }
            });
            area.OnTriggerExitPlayer += ((eff, col) =>
            {
                IBattlePlayerUnit unit = this.FindBattlePlayerUnit(col);
                if (gameMainDataStores.IsServer && this.isEnableFireEvent && unit != null)
                {
                    if (!unit.TeamMember.IsDown)
                    {
                        this.InvokeStageAreaEvent(false, unit.EntryNumber, eff);
                        this.RemoveAreaEffectFromList(unit.EntryNumber, eff);

                        // currentAreaId keeps the last entered area until the player stands in no
                        // flagged area; only then does it go back to 255.
                        if(!this.IsExistAnyEffectLocation(unit.EntryNumber))
                        {
                            this.currentAreaId[unit.EntryNumber] = NoLocationId;
                        }
                    }
                }
            });
        }
    }

    /// <summary>
    /// スキル範囲走査のイベント登録メソッド
    /// </summary>
    private void RegisterAllSkillAreaEvent()
    {
        // Gathers the skill effect areas of every skill data store shown here and attaches the
        // same enter and exit handling to each.
        ISyncStageObjects syncStageObjects = gameMainDataStores.SyncStageObjects;

        this.RegisterSkillAreaEvent(syncStageObjects.AilesMauditasDataStore.SkillEffectAreas);
        this.RegisterSkillAreaEvent(syncStageObjects.KagikoAoEDataStore.SkillEffectAreas);
        this.RegisterSkillAreaEvent(syncStageObjects.TsubakiInvideDataStore.SkillEffectAreas);
        this.RegisterSkillAreaEvent(syncStageObjects.JoukaSlashDataStore.SkillEffectAreas);
        this.RegisterSkillAreaEvent(syncStageObjects.MirokuThunderboltDataStore.SkillAtttackEffectAreas);
        this.RegisterSkillAreaEvent(syncStageObjects.MirokuThunderboltDataStore.SkillSpeedChangeAreaEffectAreas);
        this.RegisterSkillAreaEvent(syncStageObjects.ThrowSakuraMochiDataStore.SkillEffectAreas);
        this.RegisterSkillAreaEvent(syncStageObjects.WaterMelonLandMineDataStore.SkillEffectAreas);
    }

    /// <summary>
    /// スキルエリア走査イベント登録メソッド
    /// </summary>
    /// <param name="areas"></param>
    private void RegisterSkillAreaEvent(ISkillEffectArea[] areas)
    {
        // areas must not be null, because foreach over a null array throws.
        foreach (var area in areas)
        {
            area.OnTriggerEnterPlayer += ((eff, col) =>
            {
                IBattlePlayerUnit unit = this.FindBattlePlayerUnit(col);
                // Unlike stage areas, skill area triggers have no IsServer check and fire on any
                // peer.
                if (this.isEnableFireEvent && unit != null && !unit.TeamMember.IsDown)
                {
                    this.InvokeSkillAreaEvent(true, unit.EntryNumber, eff);
                    this.AddAreaEffectToList(unit.EntryNumber, eff);
                }
            });
            area.OnTriggerExitPlayer += ((eff, col) =>
            {
                IBattlePlayerUnit unit = this.FindBattlePlayerUnit(col);
                List<ISkillEffectArea> areaList;
                if(unit != null && this.activeSkillAreaEffect.TryGetValue(unit.EntryNumber, out areaList))
                {
                    // An exit only raises an end event for an area that is in the player's list.
                    // Entering while downed or outside play adds nothing, so the matching exit
                    // stays silent.
                    ISkillEffectArea activeArea = areaList.FirstOrDefault(x => x == eff);
                    if(this.isEnableFireEvent && !unit.TeamMember.IsDown && activeArea != null)
                    {
                        this.InvokeSkillAreaEvent(false, unit.EntryNumber, eff);
                        this.RemoveAreaEffectFromList(unit.EntryNumber, eff);
                    }
                }
            });
        }
    }

    /// <summary>
    /// プレイヤーがスキル範囲上にいるリストに追加する
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="area"></param>
    private void AddAreaEffectToList(int entryNumber, ISkillEffectArea area)
    {
        List<ISkillEffectArea> activeAreaList;
        if(this.activeSkillAreaEffect.TryGetValue(entryNumber, out activeAreaList))
        {
            // Repeated enter triggers for the same area keep a single list entry, so one exit
            // removes it.
            if (!activeAreaList.Contains(area))
            {
                activeAreaList.Add(area);
            }
        }
    }

    /// <summary>
    /// プレイヤーがスキル範囲にいるリストから除外する
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="area"></param>
    private void RemoveAreaEffectFromList(int entryNumber, ISkillEffectArea area)
    {
        List<ISkillEffectArea> activeAreaList;
        if (this.activeSkillAreaEffect.TryGetValue(entryNumber, out activeAreaList) && activeAreaList.Contains(area))
        {
            activeAreaList.Remove(area);
        }
    }

    private void AddAreaEffectToList(int entryNumber, IStageEffectArea area)
    {
        // Uses area.Id as the row index, so an Id outside 0 to areas.Length minus 1 throws
        // IndexOutOfRangeException.
        this.stageObjectAreaEffect[area.Id, entryNumber] = true;
    }

    private void RemoveAreaEffectFromList(int entryNumber, IStageEffectArea area)
    {
        this.stageObjectAreaEffect[area.Id, entryNumber] = false;
    }

    private bool IsExistAnyEffectLocation(int entryNumber)
    {
        // Scans the whole grid but only returns true for a flagged cell in the entryNumber column.
        // For example, a player standing in areas 0 and 3 who leaves area 3 still has row 0 set,
        // so the result is true.
        for (int areaId = 0; areaId < this.stageObjectAreaEffect.GetLength(0); ++areaId)
        {
            for(int entry = 0; entry < this.stageObjectAreaEffect.GetLength(1); ++entry)
            {
                if(this.stageObjectAreaEffect[areaId, entry] && entry == entryNumber)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// プレイヤーユニットに指定エリアのエフェクトを付与する.
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="area"></param>
    private void ActiveEffect(int entryNumber, IStageEffectArea area)
    {
        // Out-of-range entry numbers or a missing unit root end the call without any effect.
        if 
        (
            gameMainDataStores == null
            || gameMainDataStores.BattlePlayerUnitRoot == null
            || entryNumber < 0
            || gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.Length <= entryNumber
        )
        {
            return;
        }
        IBattlePlayerUnit playerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];
        if (playerUnit != null && playerUnit.Player != null)
        {
            if (area != null)
            {
                // 演出再生権限がある場合のみでの演出再生
                if (area.IsPlayStagingEffect)
                {
                    playerUnit.Player.ActivateAreaEffect(area.EffectType);
                }

                ChasePlayer player = playerUnit.Player;
                // 反転スライディングを諦める
                if (area.GimmickMotionType == GimmickMotionType.Cannon && !IsIgnoreGimmickMotion(player))
                {
                    // For cannon areas the player first gets a normal sliding request, and the
                    // next block also stores Cannon as the gimmick motion. Both steps are skipped
                    // while the player has the skill that IsIgnoreGimmickMotion checks.
                    player.RequestNormalSliding();
                }

                // ギミックモーション状態変更([プレイヤー毎])
                if (area.GimmickMotionType != GimmickMotionType.None && !IsIgnoreGimmickMotion(player))
                {
                    // Any area with a motion type other than None overwrites the player's shared
                    // gimmick motion, so the last area entered wins.
                    playerUnit.Player.StateBehaviour.ShareData.gimmickMotion = area.GimmickMotionType;
                }
            }
        }
    }

    /// <summary>
    /// プレイヤーユニットから指定エリアのエフェクトを削除する.
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="area"></param>
    private void DeactiveEffect(int entryNumber, IStageEffectArea area)
    {
        if
        (
            gameMainDataStores == null
            || gameMainDataStores.BattlePlayerUnitRoot == null
            || entryNumber < 0
            || gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits.Length <= entryNumber
        )
        {
            return;
        }
        IBattlePlayerUnit playerUnit = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits[entryNumber];
        if (playerUnit != null && playerUnit.Player != null)
        {
            if (area != null)
            {
	            // 演出再生権限がある場合のみでの演出再生
	            if (area.IsPlayStagingEffect)
	            {
	                playerUnit.Player.DeactivateAreaEffect(area.EffectType);
	            }

                // ギミックモーション状態変更([プレイヤー毎])
                if (area.GimmickMotionType != GimmickMotionType.None)
                {
                    // Leaving any area that has a motion type resets the motion to None, with no
                    // skill check and no regard for other areas the player still stands in.
                    playerUnit.Player.StateBehaviour.ShareData.gimmickMotion = GimmickMotionType.None;
                }
            }
        }
    }

    /// <summary>
    /// 指定のコライダーとプレイヤー情報が一致するユニット情報ものを取得する
    /// </summary>
    /// <param name="col"></param>
    /// <returns></returns>
    private IBattlePlayerUnit FindBattlePlayerUnit(Collider col)
    {
        IBattlePlayerUnit[] units = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;
        if (units == null)
        {
            return null;
        }
        // A player is matched by reference equality between its current collider and the trigger
        // collider; null units are skipped.
        IBattlePlayerUnit u = units.FirstOrDefault(x => x != null ? x.CurrentCollider == col : false);
        if (u == null)
        {
            return null;
        }
        return u;
    }

    /// <summary>
    /// スキル範囲エフェクト通知イベント発行メソッド
    /// </summary>
    /// <param name="isEnter"></param>
    /// <param name="targetEntryNumber"></param>
    /// <param name="area"></param>
    private void InvokeSkillAreaEvent(bool isEnter, int targetEntryNumber, ISkillEffectArea area)
    {
        if (isEnter)
        {
            this.OnStartSkillAreaEffect?.Invoke(targetEntryNumber, area);
        }
        else
        {
            this.OnEndSkillAreaEffect?.Invoke(targetEntryNumber, area);
        }
    }

    /// <summary>
    /// 場所走査エフェクト通知イベント発行メソッド
    /// </summary>
    /// <param name="isEnter"></param>
    /// <param name="targetEntryNumber"></param>
    /// <param name="area"></param>
    private void InvokeStageAreaEvent(bool isEnter, int targetEntryNumber, IStageEffectArea area)
    {
        if (playerStates == null)
        {
            return;
        }
        // No matching PlayerState gives null, and null counts the same as invalid, so no event is
        // raised.
        bool? isInvalid = playerStates.FirstOrDefault(x => x.EntryNumber == targetEntryNumber)?.IsInvalidStageEffectArea;
        if (!isInvalid.HasValue || isInvalid.Value)
        {
            return;
        }
        if (isEnter)
        {
            this.OnStartStageAreaEffect?.Invoke(targetEntryNumber, area);
        }
        else
        {
            this.OnEndStageAreaEffect?.Invoke(targetEntryNumber, area);
        }
    }

    /// <summary>
    /// プレイヤーのギミックモーションを無視する状態か.
    /// </summary>
    /// <param name="player">判定対象プレイヤー.</param>
    private bool IsIgnoreGimmickMotion(ChasePlayer player)
    {
        // True while the player holds the ChinonAilesMaudites skill; the cannon sliding request
        // and the motion change are skipped in that case.
        return player.StateBehaviour.ShareData.ExistsSkill(SkillType.ChinonAilesMaudites);
    }

    // 内部処理用のプレイヤー状態クラス
    private class PlayerState
    {
        /// <summary>エントリーナンバー</summary>
        public int EntryNumber
        {
            get;
            private set;
        }

        /// <summary>ギミック範囲状態の情報を無効にするか</summary>
        public bool IsInvalidStageEffectArea
        {
            get;
            set;
        }

        /// <summary>
        /// Stage effects start valid, so area events fire until SetInvalidStageAreaEffectState
        /// turns them off.
        /// </summary>
        public PlayerState(int entryNumber)
        {
            this.EntryNumber = entryNumber;
            this.IsInvalidStageEffectArea = false;
        }

    }
}
