/*
 * Connects the game to the cabinet's input/output layer. Startup picks a main IOBehaviour from
 * command-line arguments and creates a QC behaviour. A coroutine then starts both and only
 * afterwards publishes the main one as the current behaviour. Static accessors forward reads and
 * writes to whichever behaviour is current, and return neutral values while none is set. Each
 * frame Update polls the current behaviour, shifts every listed button's state into a bit history
 * used for held, trigger and release queries, and derives Decide and Cancel virtual keys from it.
 * When counting is active, Update also tallies stick, button and trackball use into the cabinet IO
 * counter.
 */
using static CYNEBEX.AvsTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TestModeSkeleton;
using UnityEngine;

/// <summary>
/// Makes this component's Update run before scripts at default order, so the button histories are
/// current when other scripts query them in the same frame.
/// </summary>
[DefaultExecutionOrder(-1000)]
public class UJKIO : SingletonBehaviour<UJKIO>
{
    /// <summary>
    /// Moves from Initial to Running in Startup and to Finish at the end of CoStartup; Update does
    /// nothing until Finish.
    /// </summary>
    public enum StartupStatus
    {
        Initial,
        Running,
        Finish
    }

    /// <summary>
    /// Logical keys built in Update from physical buttons: Decide from Skill or Attack, Cancel from
    /// Sliding.
    /// </summary>
    private enum VirtualKey
    {
        Decide,
        Cancel
    }

    /// <summary>
    /// Per-button history with one bit per frame and the newest in bit 0. The queries read only the
    /// low two bits, so older bits shifted out do not matter.
    /// </summary>
    private Dictionary<BooleanInputType, int> m_ButtonStatus = new Dictionary<BooleanInputType, int>();
    /// <summary>
    /// Repeat helpers are fed the held state each frame; a repeat query is true when either their
    /// first or next flag is set.
    /// </summary>
    private Dictionary<BooleanInputType, RepeatMod> m_ButtonRepeat = new Dictionary<BooleanInputType, RepeatMod>();
    private Dictionary<VirtualKey, int> m_VirtualKeyStatus = new Dictionary<VirtualKey, int>();
    private Dictionary<VirtualKey, RepeatMod> m_VirtualKeyRepeat = new Dictionary<VirtualKey, RepeatMod>();
    private IOBehaviour m_Current;
    private IOBehaviour m_MainBehaviour;
    private UJKQCIO m_QcBehaviour;
    /// <summary>
    /// Last quantised stick direction (-1, 0 or +1) per axis, so a direction is counted only when
    /// it changes.
    /// </summary>
    private int stick_x_prev;
    private int stick_y_prev;
    /// <summary>
    /// True while that trackball axis counts as moving; cleared after more than 500 ms without
    /// movement on the axis.
    /// </summary>
    private bool track_x_move;
    private bool track_y_move;
    /// <summary>
    /// Only these inputs get dictionary entries, so passing any other BooleanInputType to
    /// GetBoolean, IsTrigger, IsRelease or IsRepeat throws KeyNotFoundException.
    /// </summary>
    private BooleanInputType[] BUTTON_LIST = new BooleanInputType[]
    {
        BooleanInputType.Test,
        BooleanInputType.Service,
        BooleanInputType.Coin,
        BooleanInputType.Dash,
        BooleanInputType.Skill,
        BooleanInputType.Attack,
        BooleanInputType.Jump,
        BooleanInputType.Sliding,
        BooleanInputType.Headphone,
        BooleanInputType.StickClickPX,
        BooleanInputType.StickClickMX,
        BooleanInputType.StickClickPY,
        BooleanInputType.StickClickMY
    };

    public StartupStatus startupStatus { get; private set; }

    /// <summary>
    /// Seeds a zero history and a new repeat helper for every listed button and virtual key, so
    /// later code can index the dictionaries without checks. A button read before the first update
    /// reports not pressed. Dictionary.Add throws on duplicate keys, so BUTTON_LIST entries must be
    /// unique.
    /// </summary>
    protected override void initialize()
    {
        foreach (var item in BUTTON_LIST)
        {
            m_ButtonStatus.Add(item, 0);
            m_ButtonRepeat.Add(item, new RepeatMod());
        }

        foreach (VirtualKey key in System.Enum.GetValues(typeof(VirtualKey)))
        {
            m_VirtualKeyStatus.Add(key, 0);
            m_VirtualKeyRepeat.Add(key, new RepeatMod());
        }
        base.initialize();
        // Keeps the behaviours and input histories alive across scene loads.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Disable and destroy both release the behaviours. OnFinish nulls each field after disposing
    /// it, so a second call disposes nothing.
    /// </summary>
    void OnDisable()
    {
        OnFinish();
    }

    protected override void OnDestroy()
    {
        OnFinish();
        base.OnDestroy();
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (m_Current != null)
        {
            m_Current.OnApplicationFocus(hasFocus);
        }
    }

    /// <summary>
    /// Disposes the QC behaviour before the main one and clears m_Current, after which every static
    /// accessor falls back to its neutral result.
    /// </summary>
    void OnFinish()
    {
        if (m_QcBehaviour != null)
        {
            m_QcBehaviour.Dispose();
            m_QcBehaviour = null;
        }
        if (m_MainBehaviour != null)
        {
            m_MainBehaviour.Dispose();
            m_MainBehaviour = null;
        }
        m_Current = null;
    }

    /// <summary>
    /// Callable once. A later call only logs a warning. Every mode sets m_MainBehaviour here, and
    /// CoStartup publishes it as m_Current.
    /// </summary>
    public void Startup()
    {

        if (startupStatus != StartupStatus.Initial)
        {
            Debug.LogWarning("already call Startup");
            return;
        }
        // Set to Running before any behaviour is built, so a repeated call is rejected by the
        // check above.
        startupStatus = StartupStatus.Running;

        // 起動引数でモードを指定する必要がある
        if ( NetworkingsCommandLineArgs.IsHeadlessServer )
        {
            // A headless server gets DebugIO even if -io is also given.
            m_MainBehaviour = new DebugIO();
        }
        else if (CommandLineArgument.IsExists("-io"))
        {
            // In hardware mode the serial port defaults to COM1 unless -sio_port supplies one.
            // -nowd turns the backlight flag off, and -tb_rot turns trackball rotation on.
            string port = "COM1";
            string tmp = CommandLineArgument.Get("-sio_port");
            if (tmp != null) { port = tmp; }
            bool backlight = true;
            if (CommandLineArgument.IsExists("-nowd")) { backlight = false; }
            CommandLineArgument.IsExists("-noujkm");
            bool ujkm = false;
            bool rotTrackball = false;
            if (CommandLineArgument.IsExists("-tb_rot")) { rotTrackball = true; }
            CommandLineArgument.IsExists("-tbs_mode");
            bool gmmcCtrlPower = true;
            bool sioman = false;
            // -no_sioman sets sioman, which is passed negated, so this flag makes the
            // constructor's second argument false.
            if (CommandLineArgument.IsExists("-no_sioman"))
            {
                sioman = true;
            }
            m_MainBehaviour = new UJKHardwareIO(port, !sioman, backlight, gmmcCtrlPower, ujkm, rotTrackball);
        }
        else
        {
            m_MainBehaviour = new DebugIO();
        }

        DebugIO.LoadPatches();

        // The QC behaviour is created in every mode. It is started only in CoStartup, after the
        // main one, because it is handed the main behaviour.
        m_QcBehaviour = new UJKQCIO();

        StartCoroutine(CoStartup());
    }

    /// <summary>
    /// Waits for the main behaviour's startup, hands it to the QC behaviour and waits for that too.
    /// Only then is m_Current set, so inputs, outputs and Update stay inert until both are ready.
    /// </summary>
    IEnumerator CoStartup()
    {
        yield return m_MainBehaviour.CoStartup();
        m_QcBehaviour.Startup(m_MainBehaviour);
        yield return m_QcBehaviour.CoStartup();
        m_Current = m_MainBehaviour;
        startupStatus = StartupStatus.Finish;
    }

    public static bool IsError()
    {
        // False while no behaviour is current, for example before CoStartup finishes or after
        // OnFinish.
        return SingletonBehaviour<UJKIO>.Instance.m_Current != null && SingletonBehaviour<UJKIO>.Instance.m_Current.IsError();
    }
    public static AcErrorCode GetErrorCode()
    {
        if (SingletonBehaviour<UJKIO>.Instance.m_Current == null)
        {
            return default(AcErrorCode);
        }
        return SingletonBehaviour<UJKIO>.Instance.m_Current.GetErrorCode();
    }

    public static void SetQcMode(bool enable)
    {
        // Switches the behaviour that every static accessor talks to. The input histories and
        // repeat state are kept across the switch.
        if (enable)
        {
            ReplaceBehaviour(SingletonBehaviour<UJKIO>.Instance.m_QcBehaviour);
        }
        else
        {
            ReplaceBehaviour(SingletonBehaviour<UJKIO>.Instance.m_MainBehaviour);
        }
    }

    public static void ReplaceBehaviour(IOBehaviour behaviour)
    {
        // Passing null restores the main behaviour rather than leaving no current behaviour.
        if (behaviour == null)
        {
            SingletonBehaviour<UJKIO>.Instance.m_Current = SingletonBehaviour<UJKIO>.Instance.m_MainBehaviour;
        }
        else
        {
            SingletonBehaviour<UJKIO>.Instance.m_Current = behaviour;
        }
    }

    public static IOBehaviour GetCurrentBehaviour()
    {
        return SingletonBehaviour<UJKIO>.Instance.m_Current;
    }

    public static IOBehaviour GetMainBehaviour()
    {
        return SingletonBehaviour<UJKIO>.Instance.m_MainBehaviour;
    }

    // ------------------------------
    // boolean input
    // ------------------------------
    public static bool GetBoolean(BooleanInputType type)
    {
        // Bit 0 holds this frame's state, so this is true while the button is held. It reads the
        // history kept by Update, not the behaviour.
        return (SingletonBehaviour<UJKIO>.Instance.m_ButtonStatus[type] & 0b01) != 0;
    }

    public static bool IsTrigger(BooleanInputType type)
    {
        // True when pressed this frame (bit 0) but not the previous one (bit 1). A history ending
        // ...0101 gives 0b01 and triggers; one ending ...0011 does not.
        return (SingletonBehaviour<UJKIO>.Instance.m_ButtonStatus[type] & 0b11) == 0b01;
    }

    public static bool IsRelease(BooleanInputType type)
    {
        // True when held last frame and up this frame. Held two frames then released leaves
        // ...110, so the low bits are 0b10.
        return (SingletonBehaviour<UJKIO>.Instance.m_ButtonStatus[type] & 0b11) == 0b10;
    }

    public static bool IsRepeat(BooleanInputType type)
    {
        var r = SingletonBehaviour<UJKIO>.Instance.m_ButtonRepeat[type];
        return r.first | r.next;
    }

    // ------------------------------
    // integer input
    // ------------------------------
    public static int GetInt(IntInputType type)
    {
        // Unlike the button queries, integer, vector and device reads go to the current behaviour
        // on each call. With none set they return 0, the zero vector, null or the literal "{}".
        if (SingletonBehaviour<UJKIO>.Instance.m_Current == null)
        {
            return 0;
        }
        return SingletonBehaviour<UJKIO>.Instance.m_Current.GetInt(type);
    }

    // ------------------------------
    // vector2 input
    // ------------------------------
    public static Vector2 GetVector2(Vector2InputType type)
    {
        if (SingletonBehaviour<UJKIO>.Instance.m_Current == null)
        {
            return Vector2.zero;
        }
        return SingletonBehaviour<UJKIO>.Instance.m_Current.GetVector2(type);
    }

    // ------------------------------
    // boolean output
    // ------------------------------
    public static void SetBoolean(BooleanOutputType type, bool val)
    {
        // Outputs are dropped while no behaviour is current. Writes made before startup finishes
        // are not kept for later.
        IOBehaviour behaviour = SingletonBehaviour<UJKIO>.Instance.m_Current;
        if (behaviour == null)
        {
            return;
        }
        behaviour.SetBoolean(type, val);
    }

    // ------------------------------
    // integer output
    // ------------------------------
    public static void SetInt(IntOutputType type, int val)
    {
        IOBehaviour behaviour = SingletonBehaviour<UJKIO>.Instance.m_Current;
        if (behaviour == null)
        {
            return;
        }
        behaviour.SetInt(type, val);
    }

    // ------------------------------
    // byte array output
    // ------------------------------
    public static void SetByteArray(ByteArrayOutputType type, byte[] val)
    {
        IOBehaviour behaviour = SingletonBehaviour<UJKIO>.Instance.m_Current;
        if (behaviour == null)
        {
            return;
        }
        behaviour.SetByteArray(type, val);
    }

    // ------------------------------
    // device
    // ------------------------------
    public static CardUid GetCardUid()
    {
        if (SingletonBehaviour<UJKIO>.Instance.m_Current == null)
        {
            return null;
        }
        return SingletonBehaviour<UJKIO>.Instance.m_Current.GetCardUid();
    }

    public static string GetDeviceInfo(DeviceType type)
    {
        if (SingletonBehaviour<UJKIO>.Instance.m_Current == null)
        {
            return "{}";
        }
        return SingletonBehaviour<UJKIO>.Instance.m_Current.GetDeviceInfo(type);
    }

    // ----------------------
    // Other
    // ----------------------
    public static void MoveGimmick(short speed, short length)
    {
        // Ignored when no behaviour is current; IsGimmickBusy then reports false.
        if (SingletonBehaviour<UJKIO>.Instance.m_Current == null)
        {
            return;
        }
        SingletonBehaviour<UJKIO>.Instance.m_Current.MoveGimmick(speed, length);
    }

    public static bool IsGimmickBusy()
    {
        return SingletonBehaviour<UJKIO>.Instance.m_Current != null && SingletonBehaviour<UJKIO>.Instance.m_Current.IsGimmickBusy();
    }

    // ---------------------------
    // VirtueKey
    // ---------------------------
    public static bool IsDecideTrigger()
    {
        return IsVirtualKeyTrigger(VirtualKey.Decide);
    }

    public static bool IsDecideRelease()
    {
        return IsVirtualKeyRelase(VirtualKey.Decide);
    }

    public static bool IsDecidePress()
    {
        return IsVirtualKeyPress(VirtualKey.Decide);
    }

    public static bool IsDecideRepeat()
    {
        return IsVirtualKeyRepeat(VirtualKey.Decide);
    }

    public static bool IsCancelTrigger()
    {
        return IsVirtualKeyTrigger(VirtualKey.Cancel);
    }

    public static bool IsCancelRelease()
    {
        return IsVirtualKeyRelase(VirtualKey.Cancel);
    }

    public static bool IsCancelPress()
    {
        return IsVirtualKeyPress(VirtualKey.Cancel);
    }

    public static bool IsCancelRepeat()
    {
        return IsVirtualKeyRepeat(VirtualKey.Cancel);
    }

    public static bool IsSelectUpTrigger()
    {
        return IsTrigger(BooleanInputType.StickClickPY);
    }

    public static bool IsSelectDownTrigger()
    {
        return IsTrigger(BooleanInputType.StickClickMY);
    }

    public static bool IsSelectLeftTrigger()
    {
        // Left is either a negative trackball click value or a fresh trigger of StickClickMX. The
        // trackball value is used as the behaviour returns it, with no edge detection here.
        return GetInt(IntInputType.TrackBallClickX) < 0 || IsTrigger(BooleanInputType.StickClickMX);
    }

    public static bool IsSelectRightTrigger()
    {
        return GetInt(IntInputType.TrackBallClickX) > 0 || IsTrigger(BooleanInputType.StickClickPX);
    }

    private static bool IsVirtualKeyPress(VirtualKey key)
    {
        // Virtual keys use the same two-bit history encoding as buttons.
        return (SingletonBehaviour<UJKIO>.Instance.m_VirtualKeyStatus[key] & 0b01) != 0;
    }

    private static bool IsVirtualKeyTrigger(VirtualKey key)
    {
        return (SingletonBehaviour<UJKIO>.Instance.m_VirtualKeyStatus[key] & 0b11) == 0b01;
    }

    private static bool IsVirtualKeyRelase(VirtualKey key)
    {
        return (SingletonBehaviour<UJKIO>.Instance.m_VirtualKeyStatus[key] & 0b11) == 0b10;
    }

    private static bool IsVirtualKeyRepeat(VirtualKey key)
    {
        var r = SingletonBehaviour<UJKIO>.Instance.m_VirtualKeyRepeat[key];
        return r.first | r.next;
    }

    public static void ClearInTestMode()
    {
        // Routes output back to the main behaviour first, so the clears and ResetError below reach
        // it rather than the QC behaviour.
        SetQcMode(false);

        // ランプ
        byte[] led = new byte[195];
        // One zeroed buffer of 195 bytes is sent to all three LED outputs.
        System.Array.Clear(led, 0, led.Length);
        SetByteArray(ByteArrayOutputType.TapeLED_TitlePanel, led);
        SetByteArray(ByteArrayOutputType.TapeLED_SidePanel, led);
        SetByteArray(ByteArrayOutputType.CardReaderLED, led);

        // スペシャルボタン
        SetBoolean(BooleanOutputType.SpecialButtonLamp, false);

        // コインブロッカー
        SetBoolean(BooleanOutputType.CoinBlocker, false);

        // カードリーダー
        SetBoolean(BooleanOutputType.CardReader, false);

        // Unlike the steps above, this uses m_Current without a null check, so it needs a current
        // behaviour.
        SingletonBehaviour<UJKIO>.Instance.m_Current.ResetError();
    }

    public static float ReadTrackballSensitivity()
    {
        // The patches file sits one directory above the data folder. The first line starting with
        // TrackballSensitivity that splits on '=' into exactly two parts with a float parsable in
        // the current culture wins. "TrackballSensitivity = 2.5" yields 2.5, while
        // "TrackballSensitivity=a" logs an error and the scan goes on. With no valid entry, 5.0 is
        // returned.
        string path = Path.Combine(Application.dataPath, "../patches.txt");

        if (File.Exists(path))
        {
            string[] lines = File.ReadAllLines(path);
            foreach (var line in lines)
            {
                if (line.StartsWith("TrackballSensitivity"))
                {
                    var tokens = line.Split('=');
                    if (tokens.Length == 2 && float.TryParse(tokens[1].Trim(), out float sensitivity))
                    {
                        return sensitivity;
                    }
                    else
                    {
                        Debug.LogError("Invalid sensitivity value format in the patches file.");
                    }
                }
            }
            Debug.LogError("TrackballSensitivity entry not found in the patches file.");
        }
        else
        {
            Debug.LogWarning("Patches file not found. Using default sensitivity.");
        }

        return 5.0f; // Default sensitivity value
    }

    public float GetTrackballSensitivity()
    {
        // Rereads the file on every call; nothing is cached.
        return ReadTrackballSensitivity();
    }

    /// <summary>
    /// Time of the last nonzero trackball reading per axis, used to end a motion after 500 ms of
    /// stillness.
    /// </summary>
    DateTime timestamp_track_x = DateTime.Now;
    DateTime timestamp_track_y = DateTime.Now;

    void Update()
    {
        // Nothing is polled until CoStartup has finished and a behaviour is current, so the
        // histories stay at zero until then.
        if (startupStatus != StartupStatus.Finish)
        {
            return;
        }
        if (m_Current == null)
        {
            return;
        }

        // The behaviour updates first, so the reads below see this frame's state.
        m_Current.Update();

        foreach (var item in BUTTON_LIST)
        {
            int status = m_Current.GetBoolean(item) ? 1 : 0;
            // Shifts the history left and puts the new state in bit 0.
            m_ButtonStatus[item] = (m_ButtonStatus[item] << 1) | status;
            m_ButtonRepeat[item].Update(status != 0);
        }

        // Reads the button histories updated just above, so Decide follows Skill or Attack in the
        // same frame.
        int decideStatus = GetBoolean(BooleanInputType.Skill) || GetBoolean(BooleanInputType.Attack) ? 1 : 0;
        m_VirtualKeyStatus[VirtualKey.Decide] = (m_VirtualKeyStatus[VirtualKey.Decide] << 1) | decideStatus;
        m_VirtualKeyRepeat[VirtualKey.Decide].Update(decideStatus != 0);

        int cancelStatus = GetBoolean(BooleanInputType.Sliding) ? 1 : 0;
        m_VirtualKeyStatus[VirtualKey.Cancel] = (m_VirtualKeyStatus[VirtualKey.Cancel] << 1) | cancelStatus;
        m_VirtualKeyRepeat[VirtualKey.Cancel].Update(cancelStatus != 0);

        // Reported every frame for as long as the behaviour stays in error.
        if (m_Current.IsError())
        {
            AcError.Set(AcErrorProgramCode.ApplicationClient, m_Current.GetErrorCode());
        }

        // Usage is counted only while CynebexInstance.isActive and a UJKIOCount instance exists.
        // The stored directions and motion flags are not updated otherwise.
        if (CYNEBEX.CynebexInstance.isActive && UJKIOCount.instance != null)
        {
            const float THRESHOLD = 0.2f;

            // Each stick axis is reduced to -1, 0 or +1, with a dead zone of 0.2.
            Vector2 stick = GetVector2(Vector2InputType.Stick);
            int stick_x = 0;
            int stick_y = 0;
            if (stick.x > THRESHOLD)
            {
                stick_x = +1;
            }
            else if (stick.x < -THRESHOLD)
            {
                stick_x = -1;
            }
            if (stick.y > THRESHOLD)
            {
                stick_y = +1;
            }
            else if (stick.y < -THRESHOLD)
            {
                stick_y = -1;
            }
            // A direction counts once when the axis enters it. An x sequence of 0.5, 0.6, 0.1,
            // -0.3 counts R on the first frame, nothing on the next two, and L on the last.
            // Returning to centre updates the stored direction without counting.
            if (stick_x != stick_x_prev)
            {
                if (stick_x > 0)
                {
                    CabinetManager.IOCounter.Add(IOCounter.Kind.AnalogStick_Op_R, 1);
                }
                if (stick_x < 0)
                {
                    CabinetManager.IOCounter.Add(IOCounter.Kind.AnalogStick_Op_L, 1);
                }
                stick_x_prev = stick_x;
            }
            if (stick_y != stick_y_prev)
            {
                if (stick_y > 0)
                {
                    CabinetManager.IOCounter.Add(IOCounter.Kind.AnalogStick_Op_U, 1);
                }
                if (stick_y < 0)
                {
                    CabinetManager.IOCounter.Add(IOCounter.Kind.AnalogStick_Op_D, 1);
                }
                stick_y_prev = stick_y;
            }

            // Dash is counted on its trigger edge, once per press.
            if (IsTrigger(BooleanInputType.Dash))
            {
                CabinetManager.IOCounter.Add(IOCounter.Kind.JoyStickButton_Op, 1);
            }

            var now = DateTime.Now;
            int trackball_x = GetInt(IntInputType.TrackBallX);
            int trackball_y = GetInt(IntInputType.TrackBallY);
            // An operation is counted when movement starts on an idle axis. Each nonzero reading
            // refreshes the timestamp.
            if (trackball_x != 0)
            {
                timestamp_track_x = now;
                if (!track_x_move)
                {
                    track_x_move = true;
                    CabinetManager.IOCounter.Add(IOCounter.Kind.Trackball_Op_X, 1);
                }
            }
            if (trackball_y != 0)
            {
                timestamp_track_y = now;
                if (!track_y_move)
                {
                    track_y_move = true;
                    CabinetManager.IOCounter.Add(IOCounter.Kind.Trackball_Op_Y, 1);
                }
            }
            // A motion ends only after more than 500 ms without a nonzero reading, so movement
            // resumed within that time is not counted again.
            if (track_x_move)
            {
                if ((now - timestamp_track_x).TotalMilliseconds > 500)
                {
                    track_x_move = false;
                }
            }
            if (track_y_move)
            {
                if ((now - timestamp_track_y).TotalMilliseconds > 500)
                {
                    track_y_move = false;
                }
            }
            // Movement totals add the absolute delta each frame; a reading of -3 adds 3 to
            // Trackball_Mv_X.
            bool move_x = (Mathf.Abs(trackball_x) != 0);
            uint move_y = (uint)Mathf.Abs(trackball_y);
            if (move_x)
            {
                CabinetManager.IOCounter.Add(IOCounter.Kind.Trackball_Mv_X, (uint)Mathf.Abs(trackball_x));
            }
            if (move_y != 0)
            {
                CabinetManager.IOCounter.Add(IOCounter.Kind.Trackball_Mv_Y, (uint)Mathf.Abs(trackball_y));
            }
        }
    }
}
