/*
 * Controls game mode. On Start it survives scene loads, subscribes to mode changes, remembers the
 * current mode, reports GameIn and clears EnableEnterTestMode. It then loads the game through the
 * overridable StartScene. Every frame until it hands off, a pending AcError sends it to error
 * mode, and TEST enters Test mode only while other code has set EnableEnterTestMode. When the mode
 * changes away from the remembered one, it unsubscribes and destroys itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// ゲームモード
/// </summary>
public class AcFrameGame : MonoBehaviour
{
    private AcIO m_IO;

    bool m_MonitorEnd = false;

    private AcSceneMode m_Mode;

    public static bool EnableEnterTestMode;

    void Start()
    {
        DontDestroyOnLoad(gameObject);

        AcFrameRoot.modeChanged += this.ModeChageEvent;
        m_Mode = AcFrameRoot.sceneMode;

        m_IO = AcIO.GetIO();

        AcPosev.Report(AcPosevType.GameIn);

        // Test mode entry starts disabled for each game start and must be turned on elsewhere.
        EnableEnterTestMode = false;

        this.StartScene();
    }

    protected virtual void StartScene()
    {
        SceneLoader.LoadSceneAsync("UJKGameRoot", LoadSceneMode.Single);
    }

    void Update()
    {
        if (m_MonitorEnd)
        {
            return;
        }

        // エラー処理
        if (AcError.HaveError())
        {
            // エラーモードに遷移する
            AcFrameRoot.ChangeErrorMode();

            // Stops Update from requesting another transition on the following frames.
            m_MonitorEnd = true;
            return;
        }

        if ((m_IO.GetDigital(AcIOKey.TEST).isTrigger) && (EnableEnterTestMode))
        {
            AcFrameRoot.ChangeMode(AcSceneMode.Test);
            m_MonitorEnd = true;
        }
    }

    private void ModeChageEvent(AcSceneMode prev, AcSceneMode now)
    {
        if (m_Mode != now)
        {
            AcFrameRoot.modeChanged -= ModeChageEvent;
            Destroy(this.gameObject);
        }
    }

    public void SetError(AcErrorCode errorCode)
    {
        // The first pending error wins. If one is already set, this call is ignored.
        AcError.Set(AcErrorProgramCode.ApplicationClient, errorCode);
    }

    public void SetError(int code, int subCode)
    {
        this.SetError(new AcErrorCode(code, subCode));
    }
}
