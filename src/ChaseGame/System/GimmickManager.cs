/*
 * Lazily created singleton in its own "GimmickLayer" scene. It drives a gimmick through relative
 * UJKIO.MoveGimmick calls and coordinates LED animations with it. Start loads
 * GimmickControlDataTable, waits for LedAnimationManager, then runs CoMain, which polls the
 * pattern queued by PlayGimmick. For each pattern it moves to the row's position, shakes if the
 * row asks for it, and plays the matching LED animation either at the start or at the end. Because
 * moves are relative, m_currentPos tracks the position in software.
 */
using System;
using System.Collections;
using ChaseGame.System;
using CYNEBEX;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ChaseGame.System
{
public class GimmickManager : MonoBehaviour
{
    private GimmickPattern m_currentGimmick;
    private GimmickPattern m_nextGimmick;

    private const int PosMin = 0; 
    /// <summary>
    /// Half of PosMax (370) decides which way a shake starts.
    /// </summary>
    private const int PosMax = 740;
       
    private const int SpeedMin = 0;
    private const int SpeedMax = 1200;              // 最大速度

    static GimmickManager m_instance;
    static Scene m_LayerScene;
    public static GimmickManager Instance
    {
        get
        {
            if (m_instance == null)
            {
                Create();
            }
            return m_instance;
        }
    }

    public bool IsLoadCompleted { get; set; }

    /// <summary>
    /// Called only from Instance, which checks for an existing instance first. Unloading this scene
    /// destroys the manager.
    /// </summary>
    static void Create()
    {
        m_LayerScene = SceneManager.CreateScene("GimmickLayer");

        var go = new GameObject("GimmickManager");

        SceneManager.MoveGameObjectToScene(go, m_LayerScene);
        m_instance = go.AddComponent<GimmickManager>();
    }

    public static IEnumerator DestroyAsync()
    {
        if (m_instance)
        {
            m_instance = null;
            yield  return SceneLoader.UnloadSceneAsync(m_LayerScene);

        }
    }

    public bool IsGimmickMoveFinish
    {
        get { return m_isFinish; }
    }

    public bool IsLooLedAnimation
    {
        get { return m_ledmanager != null ? m_ledmanager.IsLoopAnimation : false; }
    }

    public bool IsFinishLedAnimation
    {
        get { return m_ledmanager != null ? m_ledmanager.IsFinishAnimation : false; }
    }

    Action m_callbackGimmickMoveFinish = default;  // ギミック移動終了時に通知する delegate

    /// <summary>
    /// Moves are relative, so every step is computed from this value. It must be updated after each
    /// absolute move.
    /// </summary>
    short m_currentPos = default;
    GimmickControlDataModel m_dataTable = default;
    bool m_processing = default;
    Coroutine m_coroutine = default;
    LedAnimationManager m_ledmanager = default;
    private ContentsAssetLoadOperator<GimmickControlDataModel> m_operator;
    bool m_isFinish = default;


    private IEnumerator Start()
    {
        m_currentPos = 0;

        m_operator = ContentsAssetLoader.LoadMasterData<GimmickControlDataModel>("GimmickControlDataTable");
        yield return m_operator;
        IsLoadCompleted = true;

        m_processing = true;
        m_currentGimmick = GimmickPattern.Non;
        m_nextGimmick = GimmickPattern.Non;

        m_ledmanager = LedAnimationManager.Instance;
        yield return new WaitUntil(() =>
        {
            return m_ledmanager.IsLoadCompleted;
        });
        m_dataTable = m_operator.resource;
        m_coroutine = StartCoroutine(CoMain());
        yield break;
    }
    private void OnDestroy()
    {
        // 解放
        if (m_operator != null)
        {
            m_operator.Release();
            m_operator = null;
        }
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    /// <summary>
    /// Only queues the pattern. A later call before CoMain picks it up replaces both the pattern
    /// and the callback. The callback fires only after a move to a new position, not when the
    /// gimmick is already there.
    /// </summary>
    public void PlayGimmick(GimmickPattern gimmickPattern, Action callback = null)
    {
        m_nextGimmick = gimmickPattern;
        m_callbackGimmickMoveFinish = callback;
    }

    /// <summary>
    /// Clears m_processing before stopping the coroutine, so StartGimmickControl can start CoMain
    /// again afterwards.
    /// </summary>
    public void StopGimmickControl()
    {
        m_processing = false;
        if (m_coroutine != null)
        {
            StopCoroutine(m_coroutine);
        }
        ResetGimmick();
    }

    /// <summary>
    /// Example: at position 500 it moves by -500 at SpeedMax. m_isFinish stays false until
    /// CoWaitReset sees the hardware go idle.
    /// </summary>
    public void ResetGimmick()
    {
        short shakeSize = (short)(PosMin-m_currentPos);
        UJKIO.MoveGimmick(SpeedMax, shakeSize);
        m_currentPos = PosMin;

        m_currentGimmick = GimmickPattern.Non;
        m_nextGimmick = GimmickPattern.Non;
        m_isFinish = false;
        StartCoroutine(CoWaitReset());
    }

    IEnumerator CoWaitReset()
    {
        LedAnimationManager.Instance.TerminateLEDAnimation();
        yield return LedAnimationManager.Instance.StopLedAnimation();

        yield return new WaitWhile(() => UJKIO.IsGimmickBusy());

        m_isFinish = true;
    }

    /// <summary>
    /// The m_processing check keeps a second CoMain from running alongside the first.
    /// </summary>
    public void StartGimmickControl()
    {
        if (!m_processing)
        {
            m_currentGimmick = GimmickPattern.Non;
            m_nextGimmick = GimmickPattern.Non;

            m_processing = true;
            m_coroutine = StartCoroutine(CoMain());
        }
    }

    IEnumerator CoMain()
    {
        while (m_processing)
        {
            if (m_nextGimmick != GimmickPattern.Non)
            {
                m_currentGimmick = m_nextGimmick;
                m_nextGimmick = GimmickPattern.Non;
                m_isFinish = false;
                // The enum name is matched against m_pattern in the data table and is also used as
                // the LED animation name.
                yield return CoPlayGimmick(m_currentGimmick.ToString());
            }
            yield return null;
        }
    }

    IEnumerator CoPlayGimmick(string gimmickPattern)
    {
        // Find returns null for a pattern with no row, so every pattern that is played needs a row
        // in the table.
        GimmickControlDataParam gimmick = m_dataTable.param.Find(x => x.m_pattern == gimmickPattern);
        uint cntMove = 0;
        uint cntShake = 0;

        // 説明
        // ギミックとLEDを同時に再生する場合
        // 　保存パラメータ:m_playLedSameTime = true;
        // ギミック終了時にLEDパターンを再生する場合
        // 　保存パラメータ:m_playLedSameTime = false;

        if (gimmick.m_playLedSameTime)
        {
            m_ledmanager.PlayLedAnimation(gimmickPattern.ToString(), gimmick.m_forcePlayLed);
        }

        // Example: from 0 to a row position of 740, the step is +740.
        if (m_currentPos != gimmick.m_position)
        {
            // 位置まで移動
            short stepSize = (short)(gimmick.m_position - m_currentPos);
            UJKIO.MoveGimmick(gimmick.m_speed, stepSize);
            yield return new WaitWhile(() => UJKIO.IsGimmickBusy());
            CallbackUtil.InvokeSafety(m_callbackGimmickMoveFinish);
            m_currentPos = gimmick.m_position;
            cntMove++;
        }

        // A shake repeat of -1 shakes until another pattern is queued. The queue is checked only
        // between full shakes.
        if (gimmick.m_shakeRepeat == -1 && gimmick.m_shakeWidth > 0)
        {
            // ゆれ幅が０より大きい無限ループ
            while (m_nextGimmick == GimmickPattern.Non)
            {
                yield return CoGimmickRepeat(gimmick.m_speed, gimmick.m_shakeWidth);
                cntShake++;
            }
        }
        else if (gimmick.m_shakeRepeat >= 1 && gimmick.m_shakeWidth > 0)
        {
            // ゆれ幅が０より大きい指定数ループ
            for (int i = 0; i < gimmick.m_shakeRepeat; i++)
            {
                yield return CoGimmickRepeat(gimmick.m_speed, gimmick.m_shakeWidth);
                cntShake++;
                if (m_nextGimmick != GimmickPattern.Non)
                {
                    break;
                }
            }
        }


        // Set before an end-of-move LED animation starts, so IsGimmickMoveFinish reflects the
        // movement only.
        m_isFinish = true;


        if (!gimmick.m_playLedSameTime)
        {
            m_ledmanager.PlayLedAnimation(gimmickPattern.ToString(), gimmick.m_forcePlayLed);
        }

    }

    /// <summary>
    /// 指定した幅でギミック移動
    /// </summary>
    IEnumerator CoGimmickRepeat(short speed, short shakeWidth)
    {
        // The shake starts toward the middle and returns, so the net movement is zero and
        // m_currentPos stays valid. For example, at 100 with width 50 the gimmick goes to 150 and
        // back to 100; at 600 it goes to 550 and back.
        if (m_currentPos <= (PosMax / 2))
        {
            UJKIO.MoveGimmick(speed, shakeWidth);
            yield return new WaitWhile(() => UJKIO.IsGimmickBusy());
            UJKIO.MoveGimmick(speed, (short)(-shakeWidth));
            yield return new WaitWhile(() => UJKIO.IsGimmickBusy());
        }
        else
        {
            UJKIO.MoveGimmick(speed, (short)(-shakeWidth));
            yield return new WaitWhile(() => UJKIO.IsGimmickBusy());
            UJKIO.MoveGimmick(speed, shakeWidth);
            yield return new WaitWhile(() => UJKIO.IsGimmickBusy());
        }
    }
}
}
