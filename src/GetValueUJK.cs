/*
 * Adapts an aioIob2Bi2xUJK board to IUJKHardwareIOGetValue by reading its m_DevStatus.Input
 * snapshot and forwarding outputs to slot A, counter A and amp channel 0. Dash and skill come from
 * bTrigger and bSkillBtn, and the skill lamp uses SetSkillButtonLamp.
 */
using Garvetra.Aio;
using UnityEngine;

/// <summary>
/// IO各種入力値・出力値の処理
/// IO direct mapping
/// </summary>
public class GetValueUJK : IUJKHardwareIOGetValue
{
    private aioIob2Bi2xUJK m_Io;
    public GetValueUJK(aioIob2Bi2xUJK io)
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
        return m_Io.m_DevStatus.Input.bTrigger != 0;
    }

    public bool GetSkill()
    {
        return m_Io.m_DevStatus.Input.bSkillBtn != 0;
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

    /// <summary>
    /// Here the headphone flag is inverted: a zero bHPDetect gives true.
    /// </summary>
    public bool GetHeadphone()
    {
        return m_Io.m_DevStatus.Input.bHPDetect == 0;
    }

    /// <summary>
    /// GetStickX returns StickY and GetStickY returns StickX, so callers see the board's axes
    /// swapped.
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
        m_Io.SetSkillButtonLamp(on);
    }

    public void SetCoinBlocker(bool on)
    {
        m_Io.ControlCoinBlocker(aioIob2Bi2xUJK.SLOT.A, on);
    }

    /// <summary>
    /// Negative values throw rather than wrapping when cast to uint.
    /// </summary>
    public void SetCoinCoounter(int val)
    {
        if (val >= 0) m_Io.AddCounter(aioIob2Bi2xUJK.COUNTER.A, (uint)val);
        else throw new System.ArgumentException($"SetCoinCoounter {val}");
    }

    /// <summary>
    /// Values outside 0 through 13 are only logged, and no volume is sent.
    /// </summary>
    public void SetAmpVolume(int val)
    {
		if (val >= 0 && val <= 13)
		{
			m_Io.SetAmpVolume(aioIob2Bi2xUJK.AMP.CHANNEL0, (uint)val);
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
