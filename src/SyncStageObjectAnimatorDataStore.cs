/*
 * Owns every synced stage gimmick and drives them from one server clock. The server adds the fixed
 * step each tick and pushes the time to every gimmick through OnChangeErapsedTime. Each snapshot
 * carries one animator's switch index, animator index, start time and state hash, with a cursor
 * cycling across all animators over successive snapshots. Clients apply that one entry, add 0.05
 * seconds to the received time and push it to every gimmick. Entering BattleIsOver resets every
 * gimmick and stops all further syncing.
 */
using System;
using UnityEngine;

public class SyncStageObjectAnimatorDataStore : ISyncStageObjectAnimationDataStore, IDisposable
{
    private IGameMainDataStores gameMainDataStores;

    /// <summary>ギミック</summary>
    public ISyncStageObjectAnimator[] syncSwitches;

    /// <summary>サーバの経過時間（フレーム毎に加算していく）</summary>
    private float serverErapsedSeconds;

    /// <summary>
    /// The round-robin cursor over (gimmick, animator) pairs, kept across snapshot calls.
    /// </summary>
    private int targetSwitchIndex;
    private int targetAnimatorIndex;

    /// <summary>
    /// Set to false at BattleIsOver; after that, snapshots send zeros and client snapshots are
    /// ignored.
    /// </summary>
    private bool isEnable;

    /// <summary>
    /// Each gimmick's OnChangeErapseTime is attached in the constructor. The bool is true for
    /// server ticks and false for client snapshot updates.
    /// </summary>
    public Action<float, bool> OnChangeErapsedTime { get; set; }

    public SyncStageObjectAnimatorDataStore(ISyncStageObjectAnimator[] ss, IGameMainDataStores iGMDS)
    {
        this.syncSwitches = ss;
        this.gameMainDataStores = iGMDS;

        // The constructor also calls Initialize on each gimmick, so gimmicks must not be
        // initialized elsewhere before being passed in.
        this.gameMainDataStores.PhaseStore.OnChange += OnChangePhase;
        this.isEnable = true;

        if (syncSwitches != null && syncSwitches.Length > 0)
        {
            foreach (var syncSt in this.syncSwitches)
            {
                syncSt.Initialize(gameMainDataStores);
                this.OnChangeErapsedTime += syncSt.OnChangeErapseTime;
            }
        }
    }

    /// <summary>
    /// ステージギミックデータストアのリソース解放
    /// </summary>
    public void Dispose()
    {
        if(syncSwitches != null)
        {
            foreach(var syncSt in this.syncSwitches)
            {
                syncSt.Dispose();
            }
        }

        gameMainDataStores.PhaseStore.OnChange -= OnChangePhase;
        gameMainDataStores = null;
        this.OnChangeErapsedTime = null;
    }

    /// <summary>
    /// ネットワークに乗せる世界情報の収支
    /// </summary>
    /// <param name="switchIndex">ギミックの番号データ</param>
    /// <param name="animatorIndex">ギミックが持つアニメーターの番号データ</param>
    /// <param name="targetStartTime">開始時間データ</param>
    /// <param name="erapsedTime">経過時間データ</param>
    public void ServerCollectWorldSnapShot(out byte switchIndex, out byte animatorIndex, out float targetStartTime, out float erapsedTime, out int animationHash)
    {
        //ギミックが用意されていない場合
        if (this.isEnable == false || this.syncSwitches == null || this.syncSwitches.Length <= 0 || this.syncSwitches[this.targetSwitchIndex].AnimatorSetCount <= 0)
        {
            erapsedTime = 0f;
            targetStartTime = 0f;
            switchIndex = 0;
            animatorIndex = 0;
            animationHash = 0;
            return;
        }

        // The cursor advances before reading. Example with gimmicks of 2 and 3 animators: (0,1)
        // becomes (1,0), and (1,2) wraps to (0,0). Indexes above 255 would not survive the byte
        // casts.
        this.targetAnimatorIndex++;
        //指定したギミックのサイクル数を越えている場合
        if (this.targetAnimatorIndex >= this.syncSwitches[this.targetSwitchIndex].AnimatorSetCount)
        {
            this.targetAnimatorIndex = 0;
            this.targetSwitchIndex++;
            if(this.targetSwitchIndex >= this.syncSwitches.Length)
            {
                this.targetSwitchIndex = 0;
            }
        }
        switchIndex = (byte)this.targetSwitchIndex;
        animatorIndex = (byte)this.targetAnimatorIndex;
        erapsedTime = this.serverErapsedSeconds;
        var targetSwitch = this.syncSwitches[switchIndex];
        targetStartTime = targetSwitch.StartTime;

        // The state hash is read from the same animator whose indexes are sent, so the client can
        // force it through ForceSetAnimation.
        animationHash = targetSwitch.CurrentAnimationHash(this.targetAnimatorIndex);
    }

    /// <summary>
    /// ネットワークから来た世界情報をクライアント側に反映する
    /// </summary>
    /// <param name="switchIndex">ギミックの番号データ</param>
    /// <param name="animatorIndex">ギミックが持つアニメーターの番号データ</param>
    /// <param name="targetStartTime">開始時間データ</param>
    /// <param name="erapsedTime">経過時間データ</param>
    public void ClientApplyWorldSnapShot(byte switchIndex, byte animatorIndex, float targetStartTime, float erapsedTime, int animationHash)
    {
        //ギミックが使えない状態の場合は処理を中断する
        if (this.isEnable == false)
        {
            return;
        }
        // The client runs 0.05 seconds ahead of the received server time.
        this.serverErapsedSeconds = erapsedTime + 0.05f;

        if (this.syncSwitches != null)
        {
            for (int i = 0; i < this.syncSwitches.Length; i++)
            {
                //指定した番号のギミックに開始フラグと記録した角度を設定
                if (i == switchIndex)
                {
                    var targetSwitch = this.syncSwitches[i];
                    // A negative start time means the server gimmick is not running, so the client
                    // one is reset rather than started.
                    if (targetStartTime >= 0)
                    {
                        targetSwitch.SetStartTime(targetStartTime);
                        targetSwitch.ForceSetAnimation(animatorIndex, animationHash);
                    }
                    else
                    {
                        syncSwitches[i].ResetStartTime();
                    }
                }
            }
        }

        // ギミック達を時間再生させる
        this.OnChangeErapsedTime?.Invoke(this.serverErapsedSeconds, false);
    }

    /// <summary>
    /// Serverof FixedUpdateメソッド
    /// </summary>
    public void OnServerFixedUpdate()
    {
        // Server time is the sum of fixed steps since construction, not a wall clock.
        this.serverErapsedSeconds += Time.fixedDeltaTime;

        // ギミック達を時間再生させる
        this.OnChangeErapsedTime?.Invoke(this.serverErapsedSeconds, true);
    }


    /// <summary>
    /// 位置同期フェーズ変更処理
    /// </summary>
    /// <param name="fromP"></param>
    /// <param name="toP"></param>
    public void OnChangePhase(GameMainPhaseDefine.Phase fromP, GameMainPhaseDefine.Phase toP)
    {
        // Every gimmick is reset before syncing is disabled, so animators go back to their initial
        // trigger at the end of the battle.
        if (toP == GameMainPhaseDefine.Phase.BattleIsOver)
        {
            if (this.syncSwitches != null)
            {
                for (int i = 0; i < this.syncSwitches.Length; i++)
                {
                    syncSwitches[i].ResetStartTime();
                }
            }

            this.isEnable = false;
        }
    }
}
