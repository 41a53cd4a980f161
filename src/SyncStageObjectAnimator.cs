/*
 * Plays a stage gimmick's Animators in step with the server clock. Playback starts when StartTime
 * becomes 0 or more, which depends on startTiming: at Initialize, on a full team, or through
 * snapshots. Elapsed time is pushed in through OnChangeErapseTime, and about every 3 seconds a
 * coroutine seeks each animator to elapsed minus start. On clients, state hashes forced by
 * ForceSetAnimation replace the animators' own states. Phase changes turn the sound controls found
 * on the animators' objects on or off. OnEnable must allocate animationHashes and Initialize must
 * run before Dispose or any phase events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SyncStageObjectAnimator : MonoBehaviour, ISyncStageObjectAnimator, IDisposable
{
    [SerializeField]
    private List<Animator> animators;

    private List<IControlStageObjectSound> controlStageObjectSounds;

    private IGameMainDataStores gameMainDataStores;

    /// <summary>
    /// Example: LastUpdateTime 10.0 and ErapsedTime 13.1 give 3.1, which is more than 3, so a seek
    /// runs; at 12.9 none runs.
    /// </summary>
    private const float UpdatePosIntervalTime = 3f;
    /// <summary>
    /// A negative value means not started; any value of 0 or more means the animators are playing
    /// from that server time.
    /// </summary>
    public float StartTime { get; private set; } = -1f;

    private float ErapsedTime { get; set; } = -1f;

    private float LastUpdateTime { get; set; } = -1f;

    /// <summary>
    /// GameStart starts at time 0 in Initialize, OnOpenGate waits for the master key store's
    /// full-team event, and InStageSwitch and None start nothing here. Those gimmicks can still be
    /// started by SetStartTime from snapshots.
    /// </summary>
    private enum AnimationStartTiming : int
    {
        GameStart = 0,
        OnOpenGate = 1,
        InStageSwitch = 2,
        None = -1,
    }
    [SerializeField]
    private AnimationStartTiming startTiming = AnimationStartTiming.None;

    /// <summary>稼働状態かどうか</summary>
    public bool Enable
    {
        get;
        private set;
    }

    /// <summary>
    /// ID
    /// </summary>
    public int Id
    {
        get; set;
    }

    public int AnimatorSetCount
    {
        get
        {
            if (this.animators == null)
            {
                return 0;
            }
            else
            {
                return this.animators.Count;
            }
        }
    }

    public int CurrentAnimationHash(int animatorIndex)
    {
        // Reads layer 0 only, and animatorIndex is not range-checked.
        return this.animators[animatorIndex].GetCurrentAnimatorStateInfo(layerIndex: 0).shortNameHash;
    }

    /// <summary>
    /// One slot per animator, holding the last hash forced by ForceSetAnimation; it stays null
    /// until a hash arrives and is only allocated when at least one animator exists.
    /// </summary>
    private int?[] animationHashes;

    public void OnEnable()
    {
        if (this.animators.Count > 0)
        {
            animationHashes = new int?[this.animators.Count];
        }
    }

    /// <summary>
    /// シンクロギミックの初期化
    /// </summary>
    /// <param name="iGMDS">イベントの登録に必要なゲームメインデータストア</param>
    public void Initialize(IGameMainDataStores iGMDS)
    {
        // Only animators whose own GameObject carries an IControlStageObjectSound component are
        // added to the sound list.
        controlStageObjectSounds = new List<IControlStageObjectSound>();
        foreach (var animator in animators)
        {
            var controlSound = animator.gameObject.GetComponent<IControlStageObjectSound>();
            if (controlSound != null)
            {
                controlStageObjectSounds.Add(controlSound);
            }
        }

        gameMainDataStores = iGMDS;

        // フェーズに応じたサウンドのON・OFF
        gameMainDataStores.PhaseStore.OnChange += OnChangePhase;

        switch (this.startTiming)
        {
            case AnimationStartTiming.GameStart:
                this.SetStartTime(0);
                break;
            case AnimationStartTiming.OnOpenGate:
                var masterKeyStore = gameMainDataStores.MasterKeyStore;
                masterKeyStore.OnTeamIsFull += this.OnTeamIsFullKeyPower;
                break;
            case AnimationStartTiming.InStageSwitch:

                break;
        }
    }

    /// <summary>
    /// シンクロギミックの解放
    /// </summary>
    public void Dispose()
    {
        Enable = false;

        switch (startTiming)
        {
            case AnimationStartTiming.OnOpenGate:
                var masterKeyStore = gameMainDataStores.MasterKeyStore;
                masterKeyStore.OnTeamIsFull -= this.OnTeamIsFullKeyPower;
                break;
            case AnimationStartTiming.GameStart:

                break;
            case AnimationStartTiming.InStageSwitch:

                break;
        }
        gameMainDataStores.PhaseStore.OnChange -= OnChangePhase;
        gameMainDataStores = null;
    }

    /// <summary>
    /// 現在の経過時間を変更する
    /// </summary>
    /// <param name="erapsedServerTime">経過時間</param>
    /// <param name="isServer">サーバーからの経過時間変更</param>
    public void OnChangeErapseTime(float erapsedServerTime, bool isServer)
    {
        // The time is stored even before the gimmick starts, so OnTeamIsFullKeyPower can use it as
        // the start time.
        ErapsedTime = erapsedServerTime;
        if (StartTime < 0)
        {
            return;
        }

        // 動くものは共通の処理
        // 一定間隔でアニメーションの位置補正をする
        if (ErapsedTime - LastUpdateTime > UpdatePosIntervalTime)
        {
            LastUpdateTime = ErapsedTime;
            this.seekDynamicObjectAnimation(isServer);
        }
    }

    /// <summary>
    /// 同期アニメーションの開始時間を設定
    /// </summary>
    /// <param name="start">サーバ:0 / クライアント:サーバの経過時間にオフセットをかけた時間</param>
    public void SetStartTime(float start)
    {
        // GameStart gimmicks always start at 0, whatever value is passed in.
        if (this.startTiming == AnimationStartTiming.GameStart)
        {
            StartTime = 0;
        }
        else
        {
            StartTime = start;
        }

        // The "in" trigger fires only on the change from stopped to running, so snapshots that
        // keep repeating a start time do not restart the animation.
        var next = (this.StartTime >= 0);
        if (!Enable)
        {
            if (next)
            {
                this.setInTrigger();
            }
        }
        Enable = next;
    }

    /// <summary>
    /// 同期アニメーションの開始時間を初期化
    /// </summary>
    public void ResetStartTime()
    {
        // 初期化
        StartTime = -1;
        // The "initialize" trigger is only sent when the gimmick was running. The seek that
        // follows stops any pending coroutine, and since Enable is now false it plays nothing
        // unless SetStartTime enables the gimmick again during the 0.1 second wait.
        if (Enable)
        {
            setInitTriger();
        }
        Enable = false;
        this.seekDynamicObjectAnimation(true);
    }

    /// <summary>ギミック開始処理</summary>
    private void setInTrigger()
    {
        if (this.animators == null)
        {
            return;
        }
        foreach (var animator in this.animators)
        {
            animator.SetTrigger("in");
            animator.speed = 1.0f;
        }
    }

    private void setInitTriger()
    {
        if (this.animators == null)
        {
            return;
        }
        foreach (var animator in this.animators)
        {
            animator.SetTrigger("initialize");
            animator.speed = 1.0f;
        }
    }

    /// <summary>エラー修正で位置を初期化する</summary>
    private void seekDynamicObjectAnimation(bool isServer)
    {
        // Only one seek may be pending, so a newer request cancels the older one.
        if (this.coroutine != null)
        {
            StopCoroutine(this.coroutine);
        }
        LastUpdateTime = ErapsedTime;
        this.coroutine = StartCoroutine(coPlayDynamicObjectAnimation(isServer));
    }

    private Coroutine coroutine;

    /// <summary>動的対象物のアニメーションの再生位置を修正する.</summary>
    private IEnumerator coPlayDynamicObjectAnimation(bool isServer)
    {
        // 表示位置の誤差があるためアニメーター自体は0.1秒待ってから再生する
        yield return new WaitForSeconds(0.1f);

        if (this.animators == null)
        {
            yield break;
        }

        for (var i = 0; i < this.animators.Count; i++)
        {
            var animator = this.animators[i];
            if (Enable && StartTime >= 0)
            {
                // Clients use the hash forced from the server when they have one; the server, or a
                // client without one, keeps the animator's current state. Example: StartTime 5 and
                // ErapsedTime 12 play that state at 7 seconds in.
                var animationHash = (!isServer && animationHashes[i].HasValue) ? animationHashes[i].Value : animator.GetCurrentAnimatorStateInfo(0).shortNameHash;

                // 0.1秒補正分後の時間を再生する
                animator.PlayInFixedTime(stateNameHash: animationHash, layer: 0, fixedTime: ErapsedTime - StartTime);
            }
        }
    }


    /// <summary>
    /// 位置同期フェーズ変更.
    /// </summary>
    /// <param name="current">直前のフェーズ.</param>
    /// <param name="next">現在のフェーズ.</param>
    private void OnChangePhase(GameMainPhaseDefine.Phase current, GameMainPhaseDefine.Phase next)
    {
        // Sound stays on only in these phases; every other phase mutes all collected sound
        // controls.
        bool isEnableSound
            = next == GameMainPhaseDefine.Phase.MatchMaking
            || next == GameMainPhaseDefine.Phase.EntryDemoExit
            || next == GameMainPhaseDefine.Phase.Normal
            || next == GameMainPhaseDefine.Phase.RoleChangeEnter
            || next == GameMainPhaseDefine.Phase.RoleChangeExit
            || next == GameMainPhaseDefine.Phase.OverTime
            || next == GameMainPhaseDefine.Phase.SuddenDeath;

        foreach (var sound in this.controlStageObjectSounds)
        {
            sound.SetEnableSound(isEnableSound);
        }
    }

    /// <summary>チーム成立</summary>
    private void OnTeamIsFullKeyPower(BattleTeamDefs.EntryTeam team)
    {
        // サーバ側のeragpsedTimeを正とする
        if (this.StartTime <= 0)
        {
            this.SetStartTime(this.ErapsedTime);
        }
    }

    /// <summary>
    /// サーバー上で指定されたギミックアニメーションを強制再生させる
    /// </summary>
    public void ForceSetAnimation(int index, int animationShortHash)
    {
        // Comparing an int with a null slot is always unequal, so the first forced hash for an
        // animator always plays; after that it only replays when the hash changes.
        if (0 <= index && index < this.animators.Count)
        {
            var animator = animators[index];

            if (animationShortHash != animationHashes[index])
            {
                animationHashes[index] = animationShortHash;
                animator.PlayInFixedTime(animationShortHash, layer: 0, fixedTime: ErapsedTime - StartTime);
            }
        }
    }
}
