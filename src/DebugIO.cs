using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CabinetManager = TestModeSkeleton.CabinetManager;

/// <summary>
/// PC implementation of the cabinet IO: the keyboard stands in for the buttons and the stick
/// (F1 TEST, F2 SERVICE, F3 coin, arrows stick, Z dash, X skill, C attack, Space jump, V sliding,
/// H headphone held). Outputs are only kept. Also reads the debug switches of patches.txt.
/// Its card reader holds the card that the start's "card &lt;uid&gt;" line puts there.
/// </summary>
public class DebugIO : IOBehaviour
{
    /// <summary>
    /// "LoadLocalCustomize=true" in patches.txt: the default dress-up of a character comes from
    /// dressup/&lt;character&gt;.json beside the data folder.
    /// </summary>
    public static bool LoadLocalCustomize { get; private set; }

    /// <summary>The card on the reader, null when none.</summary>
    public static CardUid Card { get; set; }

    /// <summary>
    /// Reads the "Key=Value" lines of patches.txt one folder above the data path; a missing file
    /// leaves every switch off.
    /// </summary>
    public static void LoadPatches()
    {
        LoadLocalCustomize = false;
        string path = Path.Combine(Application.dataPath, "../patches.txt");
        if (!File.Exists(path))
        {
            return;
        }
        foreach (var line in File.ReadAllLines(path))
        {
            var tokens = line.Split('=');
            if (tokens.Length != 2) continue;
            var value = tokens[1].Trim();
            if (tokens[0].Trim() == "LoadLocalCustomize")
            {
                LoadLocalCustomize = value == "1" || string.Equals(value, "true", StringComparison.OrdinalIgnoreCase);
            }
        }
    }

    static readonly Dictionary<BooleanInputType, KeyCode> s_KeyMap = new Dictionary<BooleanInputType, KeyCode>()
    {
        { BooleanInputType.Test, KeyCode.F1 },
        { BooleanInputType.Service, KeyCode.F2 },
        { BooleanInputType.Coin, KeyCode.F3 },
        { BooleanInputType.Dash, KeyCode.Z },
        { BooleanInputType.Skill, KeyCode.X },
        { BooleanInputType.Attack, KeyCode.C },
        { BooleanInputType.Jump, KeyCode.Space },
        { BooleanInputType.Sliding, KeyCode.V },
        { BooleanInputType.Headphone, KeyCode.H },
    };

    const int StickMin = 0;
    const int StickCenter = 0x8000;
    const int StickMax = 0xFFFF;

    private int m_CoinCount;
    private StickMod m_StickMod = new StickMod();
    private Dictionary<BooleanOutputType, bool> m_BoolOut = new Dictionary<BooleanOutputType, bool>();
    private Dictionary<IntOutputType, int> m_IntOut = new Dictionary<IntOutputType, int>();
    private Dictionary<ByteArrayOutputType, byte[]> m_BytesOut = new Dictionary<ByteArrayOutputType, byte[]>();

    public IEnumerator CoStartup()
    {
        yield break;
    }

    public void Update()
    {
        // Logs each mapped key as the button it stands for, so a key press can be followed in the log.
        foreach (var pair in s_KeyMap)
        {
            if (Input.GetKeyDown(pair.Value)) Debug.Log($"DebugIO: {pair.Value} -> {pair.Key}");
        }
        if (Input.GetKeyDown(KeyCode.F3))
        {
            ++m_CoinCount;
        }
        m_StickMod.Update(GetVector2(Vector2InputType.Stick));
    }

    public bool IsError() => false;

    public AcErrorCode GetErrorCode() => default(AcErrorCode);

    public void OnApplicationFocus(bool hasFocus) { }

    public bool GetBoolean(BooleanInputType type)
    {
        switch (type)
        {
            case BooleanInputType.StickClickPX: return m_StickMod.pressPX;
            case BooleanInputType.StickClickMX: return m_StickMod.pressMX;
            case BooleanInputType.StickClickPY: return m_StickMod.pressPY;
            case BooleanInputType.StickClickMY: return m_StickMod.pressMY;
        }
        KeyCode key;
        return s_KeyMap.TryGetValue(type, out key) && Input.GetKey(key);
    }

    static int Axis(KeyCode minus, KeyCode plus)
    {
        int v = StickCenter;
        if (Input.GetKey(minus)) v = StickMin;
        if (Input.GetKey(plus)) v = StickMax;
        return v;
    }

    public int GetInt(IntInputType type)
    {
        switch (type)
        {
            case IntInputType.Coin: return m_CoinCount;
            // Raw values as the board gives them: X grows to the left and Y upwards (see
            // AnalogStickCalibration.GetCalibratedData).
            case IntInputType.StickX: return Axis(KeyCode.RightArrow, KeyCode.LeftArrow);
            case IntInputType.StickY: return Axis(KeyCode.DownArrow, KeyCode.UpArrow);
            default: return 0;
        }
    }

    public Vector2 GetVector2(Vector2InputType type)
    {
        if (type == Vector2InputType.Stick)
        {
            return new Vector2(CabinetManager.AStick.GetX(GetInt(IntInputType.StickX)), CabinetManager.AStick.GetY(GetInt(IntInputType.StickY)));
        }
        return Vector2.zero;
    }

    public void SetBoolean(BooleanOutputType type, bool val) { m_BoolOut[type] = val; }

    public void SetInt(IntOutputType type, int val) { m_IntOut[type] = val; }

    public void SetByteArray(ByteArrayOutputType type, byte[] val) { m_BytesOut[type] = val; }

    public CardUid GetCardUid() => Card;

    public void MoveGimmick(short speed, short length) { }

    public bool IsGimmickBusy() => false;

    public string GetDeviceInfo(DeviceType type) => "{}";

    public void ResetError() { }

    public void Dispose() { }
}
