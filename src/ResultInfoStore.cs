/*
 * Owns the match's result info and counts log values for the local player by listening to phase,
 * matching, checkpoint, chat and skill events from the shared data stores. The server finalises
 * when the battle-over-ready event fires, either directly or through an OnPreFixResultInfo handler
 * that must then call FixResult. Each server fixed update clears the per-frame hit dedupe and
 * forwards result changes. The client finalises when ClientApply receives the first fixed
 * snapshot. Both paths run the final log pass before OnFixResultInfo, and Dispose unhooks every
 * handler the constructor added.
 */
using ChaseGame;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>リザルト情報を集計・保持するストア</summary>
public class ResultInfoStore : IResultInfoStore, IDisposable
{
    /// <summary>Store access</summary>
    private IGameMainDataStores gameMainDataStores;

    /// <summary>リザルト情報</summary>
    private IResultInfo resultInfo;

    /// <summary>ネットワークデータアクセス</summary>
    private IDataAccessNetworkingModules netDataAccess;

    /// <summary>アビリティ発動カウント</summary>
    private ResultInfoStoreAbilityCountUp abilityCountUp;

    /// <summary>スキルヒットカウント</summary>
    private ResultInfoStoreSkillHitCountUp skillCountUp;

    /// <summary>スキルIDごとのメインスキル判定キャッシュ</summary>
    private Dictionary<int, bool> locaPlayLogSkillDict = new Dictionary<int, bool>();

    /// <summary>現在フレームでカウント済みのスキルヒット</summary>
    private List<(int, int)> isCountUpInCurrentFrame;

    /// <summary>コンストラクタ</summary>
    public ResultInfoStore(IGameMainDataStores iGMDS)
    {
        this.isCountUpInCurrentFrame = new List<(int, int)>();

        // 各種イベント登録
        this.gameMainDataStores = iGMDS;
        this.gameMainDataStores.PhaseStore.OnReadyBattleIsOver += this.onReadyBattleIsOver;
        this.gameMainDataStores.MatchingStore.OnMatchMakeFix += this.onMatchMakeFix;
        this.gameMainDataStores.CheckPointStore.OnChangeCheckPointCount += this.onChangeCheckPointCount;
        this.gameMainDataStores.ChatStore.OnBattleChat += this.onBattleChat;
        this.gameMainDataStores.SkillDataStore.OnPlaySkill += this.onPlaySkill;

        // ネットワークデータアクセス取得
        this.netDataAccess = UnityEngine.Object.FindObjectOfType<NetworkingModulesDataAccess>();

        // リザルト情報生成
        this.resultInfo = new ResultInfoMLAPI();

        // アビリティ発動カウント
        this.abilityCountUp = new ResultInfoStoreAbilityCountUp(iGMDS, this.resultInfo);

        // スキルヒットカウント
        this.skillCountUp = new ResultInfoStoreSkillHitCountUp(iGMDS, this.resultInfo);
    }

    /// <summary>破棄</summary>
    public void Dispose()
    {
        this.gameMainDataStores.PhaseStore.OnReadyBattleIsOver -= this.onReadyBattleIsOver;
        this.gameMainDataStores.MatchingStore.OnMatchMakeFix -= this.onMatchMakeFix;
        this.gameMainDataStores.CheckPointStore.OnChangeCheckPointCount -= this.onChangeCheckPointCount;
        this.gameMainDataStores.ChatStore.OnBattleChat -= this.onBattleChat;
        this.gameMainDataStores.SkillDataStore.OnPlaySkill -= this.onPlaySkill;
        // After this every field is null, so any further call on the store throws.
        this.abilityCountUp = null;
        this.skillCountUp = null;
        this.gameMainDataStores = null;
        this.resultInfo = null;
        this.netDataAccess = null;
    }

    /// <summary>役割変更回数</summary>
    public int RoleChangeCount { get; set; }

    /// <summary>同期用にリザルト情報を収集する</summary>
    public void ServerCollectWorldSnapshot(ResultNetInfo netInfo)
    {
        this.resultInfo.ServerCollect(netInfo);
    }

    /// <summary>送られてきたリザルト情報を適用する</summary>
    public void ClientApply(ResultNetInfo netInfo)
    {
        // Order matters in the fixed callback. ClientFix fills local values, then the log pass
        // overwrites time, dash and timestamp, and only then are subscribers told, so they see
        // complete data.
        this.resultInfo.ClientApply(this.gameMainDataStores, netInfo, () =>
        {
            Debug.Log($"{this.GetType()} ClientApply Fixed");
            this.resultInfo.ClientFix(this.gameMainDataStores, this.netDataAccess.ChangeSingleTimestamp);

            // 最終ログ送信内容追加
            this.locaPlayLogDataFix();

            // 確定通知
            this.OnFixResultInfo?.Invoke(this.resultInfo);
        }, () =>
        {
            this.OnUpdateResultInfo?.Invoke(this.resultInfo);
        });
    }

    /// <summary>（Server ONLY）バトル終了準備完了通知</summary>
    private void onReadyBattleIsOver()
    {
        Debug.Log($"{this.GetType()} serve make ResultInfo");
        // When a pre-fix handler is set, nothing is finalised here. That handler has to call
        // FixResult, otherwise OnFixResultInfo never fires on the server.
        if (this.OnPreFixResultInfo == null)
        {
            this.FixResult();
        }
        else
        {
            this.OnPreFixResultInfo.Invoke();
        }
    }

    /// <summary>最終リザルト情報生成</summary>
    public void FixResult()
    {
        this.resultInfo.ServerFix(this.gameMainDataStores);

        // 最終ログ送信内容追加
        this.locaPlayLogDataFix();

        // 確定通知
        this.OnFixResultInfo?.Invoke(this.resultInfo);
    }

    /// <summary>マッチング確定通知</summary>
    private void onMatchMakeFix(int matchId, string stageId, int humanCount, GameConstants.Role aRole, GameConstants.Role bRole)
    {
        // リザルト情報設定
        this.resultInfo.MatchingId = matchId;
        this.resultInfo.StageId = stageId;
        this.resultInfo.HumCount = humanCount;
        this.resultInfo.aFirstRole = aRole;
        this.resultInfo.bFirstRole = bRole;
        Debug.Log($"{this.GetType()} MatchMakeFixed {this.resultInfo.MatchingId} {this.resultInfo.StageId} {this.resultInfo.HumCount} {aRole} {bRole}");
    }

    /// <summary>チェックポイント数変更通知</summary>
    private void onChangeCheckPointCount(int entryNumber, int count, bool isUp)
    {
        // Counted only for the local player, and only in phases at or after BattleIsOver in enum
        // order.
        if (this.gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber == entryNumber &&
            this.gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.BattleIsOver)
        {
            this.resultInfo.KeyPowertGetCount++;
        }
    }

    /// <summary>バトル中チャット通知</summary>
    private void onBattleChat(int entryNumber, int chatId)
    {
        // Same local-player and phase rule as checkpoint counting, one increment per chat.
        if (this.gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber == entryNumber &&
            this.gameMainDataStores.PhaseStore.Phase >= GameMainPhaseDefine.Phase.BattleIsOver)
        {
            this.resultInfo.ChatCount++;
        }
    }

    /// <summary>スキル発動通知</summary>
    private void onPlaySkill(int entryNumber, int skillId)
    {
        // Unlike chat and checkpoint counts, skill uses are counted in every phase.
        if (this.gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber == entryNumber)
        {
            bool result_isMain = false;
            // Only the first use of a skill ID reaches master data. That ID must exist there: if
            // it does not, Find yields null and reading exclusive throws.
            if (!this.locaPlayLogSkillDict.TryGetValue(skillId, out result_isMain))
            {
                // マスターデータからメインスキルか判定
                result_isMain = MasterDataManager.LoadMasterData().SkillData.param
                    .Find(_item => _item.skillID == skillId)
                    .exclusive != 0;

                // ローカルキャッシュ・Dictionary加算
                this.locaPlayLogSkillDict.Add(skillId, result_isMain);
            }

            // ログ送信内容カウントアップ
            if (result_isMain)
            {
                this.resultInfo.MainSkillCount++;
            }
            else
            {
                this.resultInfo.SubSkillCount++;
            }
        }
    }

    /// <summary>ゲームログ送信分データ最終上書き</summary>
    private void locaPlayLogDataFix()
    {
        // ローカル状態情報解決
        int tgtIdx = this.gameMainDataStores.BattleTeamStore.ClientPlayerEntryNumber;
        if (tgtIdx < 0)
        {
            // 負数はデバッグ試合
            tgtIdx = 0;
        }

        // リザルト情報設定
        this.resultInfo.TimeRemain = this.gameMainDataStores.BattleTimerStore.TimeLeft;
        this.resultInfo.DashCount = this.gameMainDataStores.RuleJudgements.DashGauge.DashCount(tgtIdx);

        // リザルト受付終了最終処理タイムスタンプ
        this.resultInfo.ChangeSingleTimestamp = this.netDataAccess.ChangeSingleTimestamp;

        // ログ出力
        Debug.Log($"{base.GetType()} loca data fix " +
            $"TimeRemain:{this.resultInfo.TimeRemain}\n" +
            $"MainSkill:{this.resultInfo.MainSkillCount}\n" +
            $"SubSkill:{this.resultInfo.SubSkillCount}\n" +
            $"KeyPowGet:{this.resultInfo.KeyPowertGetCount}\n" +
            $"ChatCount:{this.resultInfo.ChatCount}\n" +
            $"DashCount:{this.resultInfo.DashCount}\n");
    }

    /// <summary>最終化前通知（設定時はFixResultを呼び出し側で行う）</summary>
    public Action OnPreFixResultInfo { get; set; }

    /// <summary>リザルト情報確定通知</summary>
    public Action<IResultInfo> OnFixResultInfo { get; set; }

    /// <summary>リザルト情報更新通知</summary>
    public Action<IResultInfo> OnUpdateResultInfo { get; set; }

    /// <summary>（Server ONLY）スキルヒットをカウントする</summary>
    public void CountHitSkill(int entryNumber, GameConstants.SkillType type, int targetEntryNumber = -1)
    {
        // 予約済みチェック
        var key = (entryNumber, targetEntryNumber);
        // The key ignores the skill type, so two different skills from one entry hitting the same
        // target in one frame count once. Untargeted hits share target -1, so each entry's
        // untargeted hits also count once per frame.
        if (this.isCountUpInCurrentFrame.Exists(x => x.Item1 == key.Item1 && x.Item2 == key.Item2))
        {
            // 同一フレームでカウント済みなら打ち切る
            return;
        }

        // スキルヒットカウント処理
        this.skillCountUp.OnHitSkill(entryNumber, type);

        // カウント済みとして記録
        this.isCountUpInCurrentFrame.Add(key);
    }

    /// <summary>スキルヒットカウント取得</summary>
    public int GetHitSkillCount(int entryNumber)
    {
        return this.skillCountUp.GetHitSkillCount(entryNumber);
    }

    /// <summary>クライアント側でスキルヒットカウントを設定する</summary>
    public void ClientSetHitSkillCount(int entryNumber, int count)
    {
        this.skillCountUp.ClientSetHitSkillCount(entryNumber, count);
    }

    /// <summary>（Server専用）固定フレーム更新</summary>
    public void OnServerFixedUpdate()
    {
        // 各種情報更新管理
        this.isCountUpInCurrentFrame.Clear();
        this.resultInfo.ServerFixUpdate(this.gameMainDataStores, () =>
        {
            this.OnUpdateResultInfo?.Invoke(this.resultInfo);
        });
    }

    /// <summary>リザルト情報取得。</summary>
    public List<IResultPlayerInfo> GetPlayerResultList()
    {
        // Returns the result info's own list, so any change made by the caller shows up in later
        // results.
        return this.resultInfo.ResultPlayerInfoList;
    }
}
