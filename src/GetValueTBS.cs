/*
 * Adapts an aioIob2Bi2xTBS board to IUJKHardwareIOGetValue. Each getter reads the board's current
 * m_DevStatus.Input snapshot and turns a nonzero flag into true. Each setter forwards to one board
 * call on slot A, counter A or amp channel 0. Nothing is cached here, so every value is only as
 * fresh as the board's m_DevStatus.
 */
using Garvetra.Aio;
using UnityEngine;

/// <summary>
/// IO各種入力値・出力値の処理
/// IO direct mapping
/// </summary>
public class GetValueTBS : IUJKHardwareIOGetValue
{
    private aioIob2Bi2xTBS m_Io;
    public GetValueTBS(aioIob2Bi2xTBS io)
    {
        m_Io = io;
    }

    public bool GetTest()
    {
        return m_Io.m_DevStatus.Input.bTest != 0;
    }

    public bool GetService()
    {
        return m_Io.m_DevStatus.Input.bService != 0;
    }

    public bool GetCoin()
    {
        return m_Io.m_DevStatus.Input.bCoinSw != 0;
    }

    public bool GetDash()
    {
        return m_Io.m_DevStatus.Input.bTrigger1 != 0;
    }

    public bool GetSkill()
    {
        return m_Io.m_DevStatus.Input.bButton0 != 0;
    }

    public bool GetAttack()
    {
        return m_Io.m_DevStatus.Input.bButton1 != 0;
    }

    public bool GetJump()
    {
        return m_Io.m_DevStatus.Input.bButton2 != 0;
    }

    public bool GetSliding()
    {
        return m_Io.m_DevStatus.Input.bButton3 != 0;
    }

    public bool GetHeadphone()
    {
        return m_Io.m_DevStatus.Input.bHPDetect != 0;
    }

    /// <summary>
    /// The axes are swapped at this layer: GetStickX returns the board's StickY and GetStickY
    /// returns its StickX.
    /// </summary>
    public int GetStickX()
    {
        return m_Io.m_DevStatus.Input.StickY;
    }
    public int GetStickY()
    {
        return m_Io.m_DevStatus.Input.StickX;
    }

    public void SetSkillLamp(bool on)
    {
        m_Io.SetButton0Lamp(on);
    }

    public void SetCoinBlocker(bool on)
    {
        m_Io.ControlCoinBlocker(aioIob2Bi2xTBS.SLOT.A, on);
    }

    /// <summary>
    /// A negative count throws instead of being cast, since (uint)-1 would become 4294967295
    /// counts.
    /// </summary>
    public void SetCoinCoounter(int val)
    {
        if (val >= 0) m_Io.AddCounter(aioIob2Bi2xTBS.COUNTER.A, (uint)val);
        else throw new System.ArgumentException($"SetCoinCoounter {val}");
    }

    /// <summary>
    /// Only 0 through 13 reach the board. A value such as 14 or -1 is logged as an error and leaves
    /// the amp volume unchanged.
    /// </summary>
    public void SetAmpVolume(int val)
    {
		if (val >= 0 && val <= 13)
		{
			m_Io.SetAmpVolume(aioIob2Bi2xTBS.AMP.CHANNEL0, (uint)val);
		}
		else
		{
            Debug.LogError($"amp volume out of range {val}");
		}
    }

	public byte GetCoinCount()
	{
        return m_Io.m_DevStatus.Input.CoinCount;
    }
}
