/*
 * Brings up an I/O board over a USB serial link and then watches it for faults. Startup runs once.
 * It updates the converter-board firmware, opens the serial port and creates a node manager and
 * one board controller (aioIob2Bi2xTBS or aioIob2Bi2xUJK, chosen by tbsMode). It then polls each
 * until ready and sets the watchdog and the initial coin-blocker state. After a successful
 * Startup, repeated Update calls refresh device status and latch an ErrorCode from a stalled input
 * counter or from board error flags. That code stays until ResetError, which also resets the
 * board's counters and status and starts a one-second grace period; Dispose destroys controller,
 * manager and port in reverse order of creation.
 */
using System;
using System.Text;
using System.Threading;
using Garvetra.Aio;
using UnityEngine;

public class AioManager : IDisposable {
    private aioSciComm m_SciComm = null;
    private aioNMgrIob2 m_NodeMgr = null;
    /// <summary>
    /// Common handle for whichever variant was created; after a successful Startup it refers to the
    /// same object as exactly one of m_NodeCtlUJK or m_NodeCtlTBS, and the other stays null.
    /// </summary>
    private aioIob2Bi2xAC1 m_NodeCtl = null;
    private aioIob2Bi2xUJK m_NodeCtlUJK = null;
    private aioIob2Bi2xTBS m_NodeCtlTBS = null;

    /// <summary>
    /// Time of the last observed change of the device I/O counter; it starts at construction, so
    /// the stall check in Update measures from creation until the counter first changes.
    /// </summary>
    private DateTime m_LastUpdateTime = DateTime.Now;
    /// <summary>
    /// Start of the post-reset grace period; MinValue means no reset has happened yet, so the
    /// one-second grace never applies before the first ResetError.
    /// </summary>
    private DateTime m_ResetTime = DateTime.MinValue;

    public enum StartupStatus {
        Initial,
        Running,
        Finish,
    }
    /// <summary>
    /// Only Startup sets this, and only to Finish on success; a failed Startup leaves it at
    /// Initial, so Update stays a no-op and a later Startup call is not rejected as AlreadyRunning.
    /// </summary>
    public StartupStatus startupStatus { get; protected set; }

    public enum ErrorCode {
        None,
        SetupException,
        AlreadyRunning,
        CreateWriteFirmContext,
        WriteFirmGetState,
        OpenSciUsbCdc,
        CreateIob2,
        aioIob2Bi2xUJK_Create,
        aioIob2Bi2xTBS_Create,
        NodeMgr_GetState,
        NodeCtl_GetState,
        ExIoAErr,
        ExIoBErr,
        CoinJam,
        InputUpdate,
    }
    /// <summary>
    /// Update never clears this; only ResetError puts it back to None.
    /// </summary>
    public ErrorCode error { get; protected set; }
    public bool isError { get { return error != ErrorCode.None; } }

    public aioIob2Bi2xAC1 GetNodeCtl() {
        return m_NodeCtl;
    }

    public aioIob2Bi2xUJK GetNodeCtlUJK() {
        return m_NodeCtlUJK;
    }

    public aioIob2Bi2xTBS GetNodeCtlTBS() {
        return m_NodeCtlTBS;
    }

    /// <summary>
    /// 初期化を行います。
    /// </summary>
    public (ErrorCode, Exception) Startup(bool enableWatchDog, bool tbsMode) {
        // Each step must succeed before the next, and the first failure is stored in error and
        // returned with a null exception. An exception anywhere returns SetupException together
        // with the exception but does not store it in error.
        try {

            if (startupStatus != StartupStatus.Initial) {
                return (ErrorCode.AlreadyRunning, null);
            }

            // 変換基板ファームの更新を行います.ここで同時に新規プロトコル版に切り替えます.
            ErrorCode ret = UpdateFirmware();
            if (ret != ErrorCode.None) {
                error = ret;
                return (error, null);
            }

            // SIOポートを取得します.
            m_SciComm = aioIob2Bi2x.OpenSciUsbCdc(0);
            if (m_SciComm == null) {
                error = ErrorCode.OpenSciUsbCdc;
                return (error, null);
            }

            // IOB使用開始宣言をしています.
            m_NodeMgr = aioNMgrIob2.Create(m_SciComm, aioNMgrIob.MODEFLAG.NONE);
            if (m_NodeMgr == null) {
                error = ErrorCode.CreateIob2;
                return (error, null);
            }

            // IOBを操作できるaioNCtlIobインスタンスを取得
            if (tbsMode) {
                // The concrete reference serves the variant-specific calls below, while the shared
                // base reference is what the readiness wait and Update use.
                m_NodeCtlTBS = aioIob2Bi2xTBS.Create(m_NodeMgr, 1);
                m_NodeCtl = m_NodeCtlTBS;
                if (m_NodeCtl == null) {
                    error = ErrorCode.aioIob2Bi2xTBS_Create;
                    return (error, null);
                }
            }
            else {
                m_NodeCtlUJK = aioIob2Bi2xUJK.Create(m_NodeMgr, 1);
                m_NodeCtl = m_NodeCtlUJK;
                if (m_NodeCtl == null) {
                    error = ErrorCode.aioIob2Bi2xUJK_Create;
                    return (error, null);
                }
            }

            // ノードの接続開始
            // ノードが認識できなくても1秒毎に通信試行は行われるらしいので、この処理が戻って来る前にGetState()が動かせるらしい.
            m_NodeMgr.BeginManage();

            // ノードマネージャが接続完了するのを待つ.
            error = WaitForNodeMngReady(m_NodeMgr);
            if (error != ErrorCode.None) {
                return (error, null);
            }

            // Polled only after the manager reports ready; both waits block this thread in 20 ms
            // steps.
            error = WaitForNodeCtlReady(m_NodeCtl);
            if (error != ErrorCode.None) {
                return (error, null);
            }

            // Fills m_NodeCtl.m_NodeInfo, from which the next line takes the first four PCode
            // entries, each narrowed to a byte.
            m_NodeCtl.GetNodeInfo();

            byte[] code = new byte[] { (byte)m_NodeCtl.m_NodeInfo.FirmInfo.PCode[0], (byte)m_NodeCtl.m_NodeInfo.FirmInfo.PCode[1], (byte)m_NodeCtl.m_NodeInfo.FirmInfo.PCode[2], (byte)m_NodeCtl.m_NodeInfo.FirmInfo.PCode[3] };
            ASCIIEncoding enc = new ASCIIEncoding();
            enc.GetString(code);

            // ウォッチドッグを有効にします。
            m_NodeCtl.SetWatchDogTimer((byte)(enableWatchDog ? 0xFF : 0x00));

            // コインblock 初期値 false
            if (m_NodeCtlUJK != null) {
                // Exactly one variant is non-null here, so the else branch can use m_NodeCtlTBS
                // directly; both variants start with the slot A coin blocker set to false, and
                // only the TBS board also has its IR LED switched on.
                m_NodeCtlUJK.ControlCoinBlocker(aioIob2Bi2xUJK.SLOT.A, false);
            }
            else {
                m_NodeCtlTBS.ControlCoinBlocker(aioIob2Bi2xTBS.SLOT.A, false);
                m_NodeCtlTBS.SetIrLed(true);
            }

            startupStatus = StartupStatus.Finish;
        }
        catch (Exception ex) {
            return (ErrorCode.SetupException, ex);
        }

        // On success error is None here, because WaitForNodeCtlReady wrote it last.
        return (error, null);
    }

    /// <summary>
    /// Samples DevIoCounter before refreshing so it can tell whether the board reported new input
    /// since the previous call; the two branches differ only in the stall limit.
    /// </summary>
    public void Update() {
        if (startupStatus != StartupStatus.Finish) {
            return;
        }

        var oldDevIoCounter = m_NodeCtl.m_DevStatus.Input.DevIoCounter;

        // 適当に頻度を抑えて入力データを取得してください。
        aioNodeCtl.UpdateDevicesStatus();

        m_NodeCtl.GetDeviceStatus();

        if (m_NodeCtlUJK != null) {
            var input = m_NodeCtlUJK.m_DevStatus.Input;
            var now = DateTime.Now;

            // Any change of the counter, not just an increase, counts as fresh input and restarts
            // the stall timer.
            if (input.DevIoCounter != oldDevIoCounter) {
                m_LastUpdateTime = now;
            }
            input.DevIoCounter = oldDevIoCounter;

            // リセットから少しの間はエラーにしない
            if ((now - m_ResetTime).TotalMilliseconds > 1000) {

                // 更新が停止したことを検出できれば良いので、大きめの時間指定にしています.
                if ((now - m_LastUpdateTime).TotalMilliseconds > 1500) {
                    error = ErrorCode.InputUpdate;
                }
                // Each matching check overwrites error, so when several hold, the later one wins:
                // coin jam over ExIoB over ExIoA over a stalled counter. Example: after a reset at
                // t=0, a flag seen at 0.8 s is ignored and one seen at 1.2 s is latched.
                if (input.bExIoAErr != 0) {
                    error = ErrorCode.ExIoAErr;
                }
                if (input.bExIoBErr != 0) {
                    error = ErrorCode.ExIoBErr;
                }
                if (input.bCoinJam != 0) {
                    error = ErrorCode.CoinJam;
                    return;
                }
            }
        }
        else {
            // Mirrors the UJK branch with a ten times longer stall limit, 15000 ms instead of 1500
            // ms.
            var input = m_NodeCtlTBS.m_DevStatus.Input;
            var now = DateTime.Now;

            if (input.DevIoCounter != oldDevIoCounter) {
                m_LastUpdateTime = now;
            }
            input.DevIoCounter = oldDevIoCounter;

            // リセットから少しの間はエラーにしない
            if ((now - m_ResetTime).TotalMilliseconds > 1000) {

                // 更新が停止したことを検出できれば良いので、大きめの時間指定にしています.
                if ((now - m_LastUpdateTime).TotalMilliseconds > 15000) {
                    error = ErrorCode.InputUpdate;
                }
                if (input.bExIoAErr != 0) {
                    error = ErrorCode.ExIoAErr;
                }
                if (input.bExIoBErr != 0) {
                    error = ErrorCode.ExIoBErr;
                }
                if (input.bCoinJam != 0) {
                    error = ErrorCode.CoinJam;
                }
            }
        }
    }

    /// <summary>
    /// IOBのコインジャムとエラーを解除します。
    /// </summary>
    public void ResetError() {
        // コインジャムとエラー解除 + 全出力OFFです
        if (m_NodeCtl != null) {
            // The reset time set next opens the one-second window in which Update skips its error
            // checks; error is cleared even when no controller exists.
            m_NodeCtl.IoReset(aioIob2Bi2xAC1.IORESET.CNT | aioIob2Bi2xAC1.IORESET.STS);
            m_ResetTime = DateTime.Now;
        }
        error = ErrorCode.None;
    }

    // 変換基板ファームの更新を行います.ここで同時に新規プロトコル版に切り替えます.
    private static unsafe ErrorCode UpdateFirmware() {

        // Creates a native firmware-write context and polls it every 20 ms until it reports
        // completion or an error; the context is destroyed on both outcomes, and a null context
        // returns before any polling.
        aioIob2Bi2x.WF_IOB wfiob = aioIob2Bi2x.WF_IOB.X2;

        AIO_IOB2_BI2X_WRFIRM* fw = aioIob2Bi2x.CreateWriteFirmContext(0, wfiob);
        if (fw == null) {
            return ErrorCode.CreateWriteFirmContext;
        }

        ErrorCode err = ErrorCode.None;
        int state;
        do {
            Thread.Sleep(20);   // Note: ポーリングする頻度は任意です

            state = aioIob2Bi2x.WriteFirmGetState(fw);
            // The error test runs before the completion test, so a state that is both reports
            // WriteFirmGetState.
            if (aioIob2Bi2x.WriteFirmIsError(state)) {
                err = ErrorCode.WriteFirmGetState;
                break;
            }
        } while (!aioIob2Bi2x.WriteFirmIsCompleted(state));

        aioIob2Bi2x.DestroyWriteFirmContext(fw);
        return err;
    }

    // ノードマネージャが接続完了するのを待つ.
    private static ErrorCode WaitForNodeMngReady(aioNMgrIob2 nodeMgr) {
        // There is no timeout: the loop returns only once the manager reports ready or error.
        int state;
        do {
            Thread.Sleep(20);   // Note: ポーリングする頻度は任意です

            state = nodeMgr.GetState();
            if (nodeMgr.IsError(state)) {
                return ErrorCode.NodeMgr_GetState;
            }
        } while (!nodeMgr.IsReady(state));

        return ErrorCode.None;
    }

    // IOBを操作できるaioNCtlIobインスタンスが動作可能になるまで待つ.
    private static ErrorCode WaitForNodeCtlReady(aioIob2Bi2xAC1 nodeCtl) {
        // Same polling pattern as WaitForNodeMngReady, applied to the board controller.
        int state;
        do {
            Thread.Sleep(20);   // Note: ポーリングする頻度は任意です

            state = nodeCtl.GetState();
            if (nodeCtl.IsError(state)) {
                return ErrorCode.NodeCtl_GetState;
            }
        } while (!nodeCtl.IsReady(state));

        return ErrorCode.None;
    }

    /// <summary>
    /// Each handle is nulled after Destroy, so a second Dispose does nothing.
    /// </summary>
    public void Dispose() {
        if (m_NodeCtl != null) {
            m_NodeCtl.Destroy();
            m_NodeCtl = null;
        }
        if (m_NodeMgr != null) {
            m_NodeMgr.Destroy();
            m_NodeMgr = null;
        }
        if (m_SciComm != null) {
            m_SciComm.Destroy();
            m_SciComm = null;
        }
    }
}
