/*
 * Adapts the cabinet hardware to the IOBehaviour interface. CoStartup runs all device setup on a
 * worker thread while the coroutine waits. After that the game calls Update each frame, reads
 * inputs through GetBoolean, GetInt and GetVector2 and drives outputs through the Set methods.
 * Setup brings up the I/O board through AioManager, then optionally a serial manager with a card
 * reader and Ujkm device, then the trackball. It stops at the first failure, recording an
 * AcErrorCode whose message code names the failing stage. Until setup creates the matching
 * objects, most reads fall back to false or 0 and writes do nothing, and device errors are latched
 * by SetError and cleared together by ResetError.
 */
using System;
using System.Collections;
using System.Text;
using System.Threading;
using CYNEBEX.IO.SERIAL;
using CYNEBEX.IO.SERIAL.DEVICE;
using Garvetra.Aio;
using TestModeSkeleton;
using UnityEngine;

public class UJKHardwareIO : IOBehaviour, IDisposable {

    /// <summary>
    /// Message codes for AcErrorCode, one per device; the detail value is that device's own error
    /// type or the AioManager or Trackball error enum cast to int.
    /// </summary>
    private const int MESSAGE_CODE_AIO      = 1520;
    private const int MESSAGE_CODE_SIO      = 1521;
    private const int MESSAGE_CODE_ICCC     = 1522;
    private const int MESSAGE_CODE_UJKM     = 1523;
    private const int MESSAGE_CODE_TRACKBALL= 1524;

    private string m_SerialPortName;
    private bool m_EnableWatchDog;
    private bool m_TbsMode;
    private bool m_EnableSioman;
    private bool m_EnableUjkm;
    private bool m_TrackballRotate;

    private SerialManager m_SioMan = null;
    private Iccc          m_Iccc   = null;
    private Ujkm          m_Ujkm   = null;

    private Exception     setupException = null;

    private AioManager    m_AioMan       = null;
    private Trackball     m_Trackball    = null;
    private CardUid       m_CardUid      = null;
    /// <summary>
    /// Last raw coin counter read from the board; it starts at 0, so the first Update adds whatever
    /// count the board already holds.
    /// </summary>
    private byte          m_DeviceCointCountPrev = 0;
    /// <summary>
    /// Accumulated coin total reported as IntInputType.Coin; Update only adds non-negative
    /// differences to it.
    /// </summary>
    private int           m_CoinCount    = 0;
    private TrackballMod  m_TrackballMod = null;
    private StickMod      m_StickMod     = null;

    private IUJKHardwareIOGetValue m_GetValue = null;

    private AcErrorCode   m_Error = AcErrorCode.none;

    private DateTime      m_AioUpdateTime = DateTime.Now;

    /// <summary>
    /// Reported by IsGimmickBusy; MoveGimmick sets it, and Update clears it only when the status
    /// count changes while the device is not busy and no move request is pending.
    /// </summary>
    private bool          m_IsUjkmBusy = false;
    private byte          m_UjkmStatusCount = 0;
    /// <summary>
    /// True from MoveGimmick until the Move callback runs.
    /// </summary>
    private bool          m_UjkmRequest = false;
    private byte          m_UjkReqestStCount = 0;

    public UJKHardwareIO(string serialPortName, bool enableSioman, bool enableWatchDog, bool tbsMode, bool enableUjkm, bool trackballRotate) {
        m_SerialPortName = serialPortName;
        m_EnableSioman = enableSioman;
        m_EnableWatchDog = enableWatchDog;
        m_TbsMode = tbsMode;
        m_EnableUjkm = enableUjkm;
        m_TrackballRotate = trackballRotate;
    }

    /// <summary>
    /// Application.productName is read here, on the coroutine's thread, and passed to the worker;
    /// the coroutine resumes only after the worker thread has exited, then logs any exception setup
    /// recorded.
    /// </summary>
    public IEnumerator CoStartup() {
        productName = UnityEngine.Application.productName;
        var t = new System.Threading.Thread(StartupThread);
        t.Start();
        yield return new WaitWhile(() => t.IsAlive);

        if (setupException != null) {
            Debug.LogException(setupException);
        }
    }

    /// <summary>
    /// Exceptions escaping setup are stored rather than thrown, so the worker thread always ends
    /// and the coroutine can finish.
    /// </summary>
    private void StartupThread() {
        try {
            StartupThreadMain(productName);
        }
        catch(System.Exception ex) {
            setupException = ex;
        }
    }

    string productName = "";

    private void StartupThreadMain(string productName) {
        // An early return leaves the later devices and m_GetValue unset; setupException is
        // assigned only by the AIO, serial manager and trackball stages and can be null even when
        // m_Error is set.
        m_AioMan = new AioManager();

        var (result, exception) = m_AioMan.Startup(m_EnableWatchDog, m_TbsMode);
        if (result != AioManager.ErrorCode.None) {
            setupException = exception;
            m_Error = new AcErrorCode(MESSAGE_CODE_AIO, (int)result);
            return;
        }

        // With the serial manager disabled, the card reader and Ujkm are skipped too, since both
        // are built on m_SioMan.
        if (m_EnableSioman) {
            m_SioMan = new SerialManager();
            var err = m_SioMan.Startup(m_SerialPortName, 115200);
            if (err.isError) {
                setupException = err.exception;
                m_Error = new AcErrorCode(MESSAGE_CODE_SIO, err.etype);
                return;
            }
        }
        else {
            m_SioMan = null;
        }

        if (m_SioMan != null) {
            m_Iccc = new Iccc(m_SioMan, 0x01);
            var err = m_Iccc.Setup(Iccc.InitMode.ButtonAndLed);
            if (err.isError) {
                m_Error = new AcErrorCode(MESSAGE_CODE_ICCC, err.etype);
                return;
            }
        }

        // Ujkm is set up only when it and the serial manager are both enabled.
        if (m_EnableUjkm && m_SioMan != null) {
            m_Ujkm = new Ujkm(m_SioMan, 0x02);
            var err = m_Ujkm.Setup();
            if (err.isError) {
                m_Error = new AcErrorCode(MESSAGE_CODE_UJKM, err.etype);
                return;
            }
        }

        m_Trackball = new Trackball();
        // Tries the first USB identifier and falls back to the second only when the first is not
        // found; any other error, or a failure of the fallback, stops setup.
        var (trackballError,exceptionTrackball) = m_Trackball.Setup(@"VID_1241&PID_1111", m_TrackballRotate, productName);       
        if (trackballError == Trackball.Error.TargetNotFound) {
            (trackballError, exceptionTrackball) = m_Trackball.Setup(@"VID_231F&PID_000F", m_TrackballRotate, productName);
        }
        if (trackballError != Trackball.Error.None) {
            setupException = exceptionTrackball;
            m_Error = new AcErrorCode(MESSAGE_CODE_TRACKBALL, (int)trackballError);
            return;
        }

        m_TrackballMod = new TrackballMod();
        m_StickMod = new StickMod();

        // The adapter must match the tbsMode given to AioManager, since only that variant's getter
        // returns a non-null controller.
        if (m_TbsMode) {
            m_GetValue = new GetValueTBS(m_AioMan.GetNodeCtlTBS());
        }
        else {
            m_GetValue = new GetValueUJK(m_AioMan.GetNodeCtlUJK());
        }
    }

    /// <summary>
    /// Each case returns false while its source object is not yet created, so callers see all-false
    /// inputs until setup completes; unknown types log a warning and return false.
    /// </summary>
    public bool GetBoolean(BooleanInputType type) {
        switch (type) {
            case BooleanInputType.Test:
                if (m_GetValue != null) {
                    return m_GetValue.GetTest();
                }
                break;

            case BooleanInputType.Service:
                if (m_GetValue != null) {
                    return m_GetValue.GetService();
                }
                break;

            case BooleanInputType.Coin:
                if (m_GetValue != null) {
                    return m_GetValue.GetCoin();
                }
                break;

            case BooleanInputType.Dash:
                if (m_GetValue != null) {
                    return m_GetValue.GetDash();
                }
                break;

            case BooleanInputType.Skill:
                if (m_GetValue != null) {
                    return m_GetValue.GetSkill();
                }
                break;

            case BooleanInputType.Attack:
                if (m_GetValue != null) {
                    return m_GetValue.GetAttack();
                }
                break;

            case BooleanInputType.Jump:
                if (m_GetValue != null) {
                    return m_GetValue.GetJump();
                }
                break;

            case BooleanInputType.Sliding:
                if (m_GetValue != null) {
                    return m_GetValue.GetSliding();
                }
                break;

            case BooleanInputType.Headphone:
                if (m_GetValue != null) {
                    return m_GetValue.GetHeadphone();
                }
                break;

            // Stick clicks come from StickMod, which Update feeds with the processed stick vector
            // each frame.
            case BooleanInputType.StickClickPX:
                if (m_StickMod != null) {
                    return m_StickMod.pressPX;
                }
                break;

            case BooleanInputType.StickClickMX:
                if (m_StickMod != null) {
                    return m_StickMod.pressMX;
                }
                break;

            case BooleanInputType.StickClickPY:
                if (m_StickMod != null) {
                    return m_StickMod.pressPY;
                }
                break;

            case BooleanInputType.StickClickMY:
                if (m_StickMod != null) {
                    return m_StickMod.pressMY;
                }
                break;

            default:
                Debug.LogWarning(string.Format("not support type : {0}", type));
                break;
        }

        return false;
    }

    public CardUid GetCardUid() {
        return m_CardUid;
    }

    public string GetDeviceInfo(DeviceType type) {
        // Returns firmware-version JSON for the serial device at 0x01 only for
        // DeviceType.Trackball when a serial manager exists; every other case returns an empty
        // JSON object.
        if (type == DeviceType.Trackball && m_SioMan != null) {
            return m_SioMan.GetDeviceInfo(0x01).firmVersion.ToJson();
        }

        return "{}";
    }

    /// <summary>
    /// Marks the gimmick busy immediately. The completion callback clears the pending request and
    /// stores the Ujkm status count, after which Update can clear busy on a later count change.
    /// Does nothing when Ujkm was not set up.
    /// </summary>
    public void MoveGimmick(short speed, short length)  {
        if (m_Ujkm != null) {
            m_UjkmRequest = true;
            m_IsUjkmBusy = true;
            m_Ujkm.Move(speed, length, () => {
                m_UjkmRequest = false;
                m_UjkReqestStCount = m_Ujkm.GetStatus().getCount;
            });
        }
    }

    public bool IsGimmickBusy() {
        return m_IsUjkmBusy;
    }

    public AcErrorCode GetErrorCode() {
        return m_Error;
    }

    public int GetInt(IntInputType type) {
        switch (type) {
            // Coin needs no m_GetValue and returns the accumulated total, which is 0 before setup.
            case IntInputType.Coin:
                return m_CoinCount;

            case IntInputType.StickX:
                if (m_GetValue != null) {
                    return m_GetValue.GetStickX();
                }
                break;

            case IntInputType.StickY:
                if (m_GetValue != null) {
                    return m_GetValue.GetStickY();
                }
                break;

            case IntInputType.TrackBallX:
                if (m_Trackball != null) {
                    return m_Trackball.Get().x;
                }
                break;

            case IntInputType.TrackBallY:
                if (m_Trackball != null) {
                    return m_Trackball.Get().y;
                }
                break;

            case IntInputType.TrackBallClickX:
                if (m_TrackballMod != null) {
                    return m_TrackballMod.trackClick.x;
                }
                break;

            case IntInputType.TrackBallClickY:
                if (m_TrackballMod != null) {
                    return m_TrackballMod.trackClick.y;
                }
                break;

            default:
                Debug.LogWarning(string.Format("not support type : {0}", type));
                break;
        }

        return 0;
    }

    public Vector2 GetVector2(Vector2InputType type) {
        switch (type) {
            case Vector2InputType.Stick: {
                // Raw stick integers go through CabinetManager.AStick before forming the vector;
                // StickMod consumes this result in Update.
                var ax = CabinetManager.AStick.GetX(GetInt(IntInputType.StickX));
                var ay = CabinetManager.AStick.GetY(GetInt(IntInputType.StickY));
                return new Vector2(ax, ay);
            }
            case Vector2InputType.TrackBallAccel: {
                if (m_TrackballMod == null) {
                    return Vector2.zero;
                }
                // Raw trackball deltas scaled by TrackballMod.Accel; for example, deltas (3, -2)
                // with Accel 2 give (6, -4).
                return new Vector2(GetInt(IntInputType.TrackBallX), GetInt(IntInputType.TrackBallY)) * m_TrackballMod.Accel;
            }
            default:
                Debug.LogWarning(string.Format("not support type : {0}", type));
                return Vector2.zero;
        }
    }

    public bool IsError() {
        return m_Error.isValid;
    }

    public void SetBoolean(BooleanOutputType type, bool val) {
        switch (type) {
            case BooleanOutputType.CardReader:
                if (m_Iccc != null) {
                    m_Iccc.ReadEnable = val;
                }
                break;

            case BooleanOutputType.SpecialButtonLamp:
                if (m_GetValue != null) {
                    m_GetValue.SetSkillLamp(val);
                }
                break;

            case BooleanOutputType.CoinBlocker:
                if (m_GetValue != null) {
                    m_GetValue.SetCoinBlocker(val);
                }
                break;

            default:
                Debug.LogWarning(string.Format("not support type : {0}", type));
                break;
        }

    }

    public void SetInt(IntOutputType type, int val) {
        switch (type) {
            case IntOutputType.CoinCounter:
                if (m_GetValue != null) {
                    m_GetValue.SetCoinCoounter(val);
                }
                break;

            case IntOutputType.AmpVolume:
                if (m_GetValue != null) {
                    m_GetValue.SetAmpVolume(val);
                }
                break;

            default:
                Debug.LogWarning(string.Format("not support type : {0}", type));
                break;
        }
    }

    public void SetByteArray(ByteArrayOutputType type, byte[] val) {
        // The TBS controller is null in UJK mode, so these outputs are no-ops there, but the
        // length checks still run first and throw ArgumentException for short arrays in either
        // mode.
        var aioNodeCtl = GetAioNodeCtlTBS();

        switch (type) {
            case ByteArrayOutputType.TapeLED_TitlePanel:
                // Minimum lengths are 144 bytes for the title panel, 147 for the side panel and 3
                // for the card reader LED; tape LED arrays are passed whole, while the card reader
                // LED uses only the first three bytes.
                if (val.Length < 144) {
                    throw new ArgumentException();
                }
                if (aioNodeCtl != null) {
                    aioNodeCtl.SetTapeLedData(aioIob2Bi2xTBS.TAPELED.tapeTopPanel, val);
                }
                break;

            case ByteArrayOutputType.TapeLED_SidePanel:
                if (val.Length < 147) {
                    throw new ArgumentException();
                }
                if (aioNodeCtl != null) {
                    aioNodeCtl.SetTapeLedData(aioIob2Bi2xTBS.TAPELED.tapeSidePanel, val);
                }
                break;

            case ByteArrayOutputType.CardReaderLED:
                if (val.Length < 3) {
                    throw new ArgumentException();
                }
                if (aioNodeCtl != null) {
                    // Packs the first three bytes big-endian into one value, so {0x12, 0x34, 0x56}
                    // gives 0x123456. + binds tighter than |, but val[2] only fills the low byte
                    // that the shift leaves zero, so the result matches a plain OR.
                    uint c = ((uint)val[0]<<16) | ((uint)val[1]<<8) + val[2];
                    aioNodeCtl.SetIccrLed(c);
                }
                break;

            default:
                Debug.LogWarning(string.Format("not support type : {0}", type));
                break;
        }
    }

    private Garvetra.Aio.aioIob2Bi2xUJK GetAioNodeCtlUJK() {
        if (m_AioMan != null) {
            return m_AioMan.GetNodeCtlUJK();
        }
        return null;
    }

    private Garvetra.Aio.aioIob2Bi2xTBS GetAioNodeCtlTBS() {
        if (m_AioMan != null) {
            return m_AioMan.GetNodeCtlTBS();
        }
        return null;
    }

    /// <summary>
    /// AioManager.Update runs first, ahead of the coin and stick reads that go through the same
    /// board controller via m_GetValue.
    /// </summary>
    public void Update() {
        if (m_AioMan != null) {
            m_AioMan.Update();
            // Reported again each frame until ResetError clears AioManager's error; SetError keeps
            // whichever error arrived first.
            if (m_AioMan != null && m_AioMan.isError) {
                SetError(new AcErrorCode(MESSAGE_CODE_AIO, (int)(m_AioMan.error)));
            }

            if (m_GetValue != null) {
                var devCoinCount = m_GetValue.GetCoinCount();
                // Byte subtraction is taken modulo 256, so a wrap from 255 to 2 gives 3.
                var coinDiff = (devCoinCount - m_DeviceCointCountPrev) & 0xFF;
                // Storing the raw value every frame means each coin is counted once.
                m_DeviceCointCountPrev = devCoinCount;
                m_CoinCount += coinDiff;
            }
        }

        if (m_Iccc != null) {
            var err = m_Iccc.GetError();
            if (err.isError) {
                SetError(new AcErrorCode(MESSAGE_CODE_ICCC, err.etype));
            }

            // カードUIDを更新します.
            m_Iccc.SwapBuffer();
            CardStatusBuffer buf = m_Iccc.GetBuffer();
            if (buf.status == IcccStatus.Ready) {
                // カードが検出されていて、カードを利用できるので、CardUidを作成します.
                if (m_CardUid == null) {
                    m_CardUid = new CardUid();
                }
                // カードの固有のUIDを HEX 文字列に変換します.
                switch (buf.cardType) {
                    case IcccCardType.Iso15693:
                        m_CardUid.type = CYNEBEX.AvsTypes.CardType.NFC;
                        break;
                    case IcccCardType.FeliCa:
                        m_CardUid.type = CYNEBEX.AvsTypes.CardType.FELICA;
                        break;
                    default:
                        Debug.LogWarning(string.Format("not support card type {0}", buf.cardType));
                        break;
                }
                // Each UID byte becomes two uppercase hex digits, so {0x01, 0xAB} gives "01AB"; an
                // unsupported card type keeps the type the CardUid already had but still gets its
                // new UID.
                var sb = new StringBuilder();
                for(int i = 0; i < buf.uidLen; ++i) {
                    sb.Append(buf.uid[i].ToString("X02"));
                }
                this.m_CardUid.uid = sb.ToString();
            }
            else if (buf.status == IcccStatus.Busy) {
                // ビジーの場合は空振りしてカードが離されたときの状態のままなので、処理しません.
            }
            else {
                // カードが検出されていないので、CardUidを無効化します.
                m_CardUid = null;
            }
        }

        if (m_Ujkm != null) {
            m_Ujkm.Update();

            var st = m_Ujkm.GetStatus();
            if (m_Ujkm.error.isError) {
                SetError(new AcErrorCode(MESSAGE_CODE_UJKM, m_Ujkm.error.etype));
            }
            // The flag is recomputed only when the status count moves; inside this branch the
            // counts differ, so busy follows st.busy or a pending request.
            if (st.getCount != m_UjkmStatusCount) {
                if (st.busy || m_UjkmRequest || st.getCount == m_UjkmStatusCount) {
                    m_IsUjkmBusy = true;
                }
                else {
                    m_IsUjkmBusy = false;
                }
                m_UjkmStatusCount = st.getCount;
            }
        }

        // Both objects exist only after trackball setup succeeds; TrackballMod receives this
        // frame's value right after the trackball refreshes.
        if (m_Trackball != null && m_TrackballMod != null) {
            m_Trackball.Update();
            m_TrackballMod.Update(m_Trackball.Get());
        }

        if (m_StickMod != null) {
            m_StickMod.Update(GetVector2(Vector2InputType.Stick));
        }
    }

    /// <summary>
    /// Only the trackball receives focus changes.
    /// </summary>
    public void OnApplicationFocus(bool hasFocus) {
        if (m_Trackball != null) {
            m_Trackball.OnApplicationFocus(hasFocus);
        }
    }

    /// <summary>
    /// Clears each device's own error before the combined code, so the next Update does not
    /// re-latch a stale device error; AioManager's reset also starts its one-second grace period.
    /// </summary>
    public void ResetError() {
        if (m_Iccc != null) {
            m_Iccc.ClearError();
        }

        if (m_Ujkm != null) {
            m_Ujkm.ClearError();
        }

        if (m_AioMan != null) {
            m_AioMan.ResetError();
        }

        m_Error = AcErrorCode.none;
    }

    /// <summary>
    /// Releases the trackball, then the card reader, then the serial manager it was built on, then
    /// the AIO manager, nulling each.
    /// </summary>
    public void Dispose() {
        if (m_Trackball != null) {
            m_Trackball.Dispose();
            m_Trackball = null;
        }
        if (m_Iccc != null) {
            m_Iccc.Dispose();
            m_Iccc = null;
        }
        if (m_SioMan != null) {
            m_SioMan.Dispose();
            m_SioMan = null;
        }
        if (m_AioMan != null) {
            m_AioMan.Dispose();
            m_AioMan = null;
        }
    }

    void SetError(AcErrorCode ecode) {
        // エラーの優先度付けを行ったほうが良いかもしれません.
        // 現在は最初に検知したエラーのみを通知しています.
        if (!this.m_Error.isValid) {
            this.m_Error = ecode;
        }
    }
}
