/*
 * Keeps the battle's remaining time as float seconds. On the server, OnServerFixedUpdate counts
 * down during the Normal, OverTime and SuddenDeath phases and raises OnServerChangeTimeLeft each
 * time the whole-second value changes. ServerCollectWorldSnapshot sends the time in hundredths;
 * ClientApply decodes it on clients and raises OnClientChangeTimeLeft. The overtime, sudden death
 * and Sakasama setters also raise the server event at once.
 */
using System;
using UnityEngine;

/// <summary>
/// 対戦のタイマー
/// </summary>
public class BattleTimerStore : IBattleTimerStore
{
    // phaseを見る
    private IGameMainPhaseStore phaseStore;

    // 残り時間（秒）
    public int TimeLeft
    {
        get
        {
            // Rounds up, so 4.2 seconds left reads as 5, and 0 is reached only when the float
            // itself hits 0.
            return (int)Mathf.Ceil(this.timeLeft);
        }
    }

    private float timeLeft = 5 * 60f;

    private bool debugInfinit;

    /// <summary>
    /// 初期化
    /// </summary>
    public BattleTimerStore(IGameMainPhaseStore gmps)
    {
        this.phaseStore = gmps;
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// 対戦が始まったとき（ゲーム開始時）に呼び出されます
    /// </summary>
    public void BattleStart()
    {
        this.timeLeft = 5f * 60f; // 対戦開始時は5分です

        if (OBLAZAAgingPlayManager.EnableAging &&
            OBLAZAAgingPlayManager.isShortMode)
        {
            // 300 seconds become 100.
            this.timeLeft = this.timeLeft / 3f; // 短縮モード時は1/3です
        }
    }

    public void SetOverTimeTimer()
    {
        this.timeLeft = 20f;
        if (this.OnServerChangeTimeLeft != null)
        {
            this.OnServerChangeTimeLeft(this.TimeLeft);
        }
    }

    public void SetSuddenDeathTimer()
    {
        timeLeft = 30f;

        if (OnServerChangeTimeLeft != null)
        {
            OnServerChangeTimeLeft(TimeLeft);
        }
    }

    public void SetSakasamaTimer(int time)
    {
        timeLeft = time;

        if (OnServerChangeTimeLeft != null)
        {
            OnServerChangeTimeLeft(TimeLeft);
        }
    }

    public void OnServerFixedUpdate()
    {
        if (this.phaseStore.Phase == GameMainPhaseDefine.Phase.Normal ||
            this.phaseStore.Phase == GameMainPhaseDefine.Phase.OverTime ||
            this.phaseStore.Phase == GameMainPhaseDefine.Phase.SuddenDeath)
        {
            // The whole-second value is taken before and after the step, so the event fires once
            // per second crossed and not on every tick: 5.01 falling to 4.99 turns 6 into 5.
            int tl = this.TimeLeft;
            if (!this.debugInfinit)
            {
                this.timeLeft -= Time.fixedDeltaTime;
            }
            // Clamped so the timer stops at zero and the snapshot never carries a negative value.
            if (0f > this.timeLeft)
            {
                this.timeLeft = 0f;
            }
            int tl2 = this.TimeLeft;
            if (tl2 != tl)
            {
                if (this.OnServerChangeTimeLeft != null)
                {
                    this.OnServerChangeTimeLeft(tl2);
                }
            }
        }
    }

    public int ServerCollectWorldSnapshot()
    {
        // Encoded in hundredths and truncated: 12.345 seconds becomes 1234.
        return (int)(this.timeLeft * 100f);
    }

    public void ClientApply(int tl)
    {
        // Snapshots are applied only outside the Normal and OverTime phases; in those two phases
        // the value is left as it is.
        if (this.phaseStore.Phase != GameMainPhaseDefine.Phase.Normal &&
            this.phaseStore.Phase != GameMainPhaseDefine.Phase.OverTime)
        {
            float setTimeLeft = tl * 1f / 100f;
            // Exact float comparison, so the client event fires only when the decoded value
            // differs from the current one.
            if (this.timeLeft != setTimeLeft)
            {
                this.timeLeft = setTimeLeft;

                if (this.OnClientChangeTimeLeft != null)
                {
                    this.OnClientChangeTimeLeft(this.TimeLeft);
                }
            }
        }
    }

    #region implements IBattleTimerStoreが実装しなければならないもの

    /// <summary>
    /// 残り時間に変更があった時（サーバーで呼ばれます）
    /// </summary>
    public Action<int> OnServerChangeTimeLeft
    {
        get;
        set;
    }

    /// <summary>
    /// 残り時間に変更があった時（クライアントで呼ばれます）
    /// </summary>
    public Action<int> OnClientChangeTimeLeft
    {
        get;
        set;
    }

    #endregion

    /// <summary>
    /// （デバッグ）無限モードにします
    /// </summary>
    /// <param name="enabled">true=無限モードにします</param>
    public void ServerDebugInfinit(bool enabled)
    {
        // While enabled, the countdown step is skipped, but the zero clamp and the change check
        // still run.
        this.debugInfinit = enabled;
    }

    /// <summary>
    /// （デバッグ）残り時間を任意の時間に設定します（単位は秒）
    /// </summary>
    /// <param name="tl">任意の残り時間（単位は秒）</param>
    public void ServerDebugSetTimeLeft(int tl)
    {
        // Sets the time without raising OnServerChangeTimeLeft; a later tick reports it only when
        // that tick changes the rounded value.
        this.timeLeft = tl;
    }
}
