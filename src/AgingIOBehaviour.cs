/*
 * Wraps another IOBehaviour and forwards most calls to it, but produces its own skill button and
 * stick input. Each Update first updates the wrapped behaviour, then sets skill by a coin flip and
 * moves the stick by a small random step, clamped to [-1, 1]. That stick value is passed to a
 * StickMod, which supplies the four directional click flags. Peripheral ints and the Test button
 * still come from the wrapped behaviour.
 */
using UnityEngine;

internal class AgingIOBehaviour : IOBehaviour, System.IDisposable
{
	private bool disposedValue;
	private IOBehaviour m_ParentBehaviour;
	private StickMod m_StickMod;
	private System.Random m_Random = new System.Random();
	private Vector2 stick = Vector2.zero;
	private bool skill;

	public AgingIOBehaviour(IOBehaviour parentBehaviour)
	{
		m_ParentBehaviour = parentBehaviour;
		m_StickMod = new StickMod();
	}

	public System.Collections.IEnumerator CoStartup()
	{
		// Startup is not offered through this wrapper; calling it throws.
		throw new System.NotSupportedException();
	}

	public bool GetBoolean(BooleanInputType type)
	{
		switch (type) {
		case BooleanInputType.Skill:
			return skill;
		case BooleanInputType.StickClickPX:
			// The press flags come from the stick value handed to StickMod in Update; a null
			// StickMod reads as not pressed.
			return m_StickMod?.pressPX ?? false;
		case BooleanInputType.StickClickMX:
			return m_StickMod?.pressMX ?? false;
		case BooleanInputType.StickClickPY:
			return m_StickMod?.pressPY ?? false;
		case BooleanInputType.StickClickMY:
			return m_StickMod?.pressMY ?? false;
		case BooleanInputType.Test:
			return m_ParentBehaviour.GetBoolean(BooleanInputType.Test);
		default:
			return false;
		}
	}

	public CardUid GetCardUid()
	{
		return m_ParentBehaviour.GetCardUid();
	}

	public string GetDeviceInfo(DeviceType type)
	{
		return m_ParentBehaviour.GetDeviceInfo(type);
	}

	public AcErrorCode GetErrorCode()
	{
		return m_ParentBehaviour.GetErrorCode();
	}

	public int GetInt(IntInputType type)
	{
		// Only Peripheral is forwarded; every other int input reads 0.
		switch (type) {
		case IntInputType.Peripheral:
			return m_ParentBehaviour.GetInt(type);
		default:
			return 0;
		}
	}

	public Vector2 GetVector2(Vector2InputType type)
	{
		switch (type) {
		case Vector2InputType.Stick:
			return stick;
		default:
			return Vector2.zero;
		}
	}

	public bool IsError()
	{
		return m_ParentBehaviour.IsError();
	}

	public bool IsGimmickBusy()
	{
		return m_ParentBehaviour.IsGimmickBusy();
	}

	public void MoveGimmick(short speed, short length)
	{
		m_ParentBehaviour.MoveGimmick(speed, length);
	}

	public void OnApplicationFocus(bool hasFocus)
	{
		m_ParentBehaviour.OnApplicationFocus(hasFocus);
	}

	public void ResetError()
	{
		m_ParentBehaviour.ResetError();
	}

	public void SetBoolean(BooleanOutputType type, bool val)
	{
		m_ParentBehaviour.SetBoolean(type, val);
	}

	public void SetByteArray(ByteArrayOutputType type, byte[] val)
	{
		m_ParentBehaviour.SetByteArray(type, val);
	}

	public void SetInt(IntOutputType type, int val)
	{
		m_ParentBehaviour.SetInt(type, val);
	}

	public void Update()
	{
		m_ParentBehaviour.Update();

		// Next(0, 2) yields 0 or 1, so skill is true on about half of the frames.
		skill = (m_Random.Next(0, 2) == 0 ? false : true);
		// NextDouble is in [0, 1), so each step is in [-0.15, 0.15); for example 0.9 gives (0.9 -
		// 0.5) * 0.3 = 0.12.
		var rx = (float)(m_Random.NextDouble() - 0.5f) * 0.3f;
		var ry = (float)(m_Random.NextDouble() - 0.5f) * 0.3f;
		// Clamping keeps the random walk inside the unit square: x = 0.95 plus a step of 0.12
		// becomes 1, not 1.07.
		stick.x = Mathf.Clamp(stick.x + rx, -1f, 1f);
		stick.y = Mathf.Clamp(stick.y + ry, -1f, 1f);

		if (m_StickMod != null)
		{
		    // The freshly moved stick is passed in, so the click flags match this frame's stick.
		    m_StickMod.Update(GetVector2(Vector2InputType.Stick));
		}
	}

	protected virtual void Dispose(bool disposing)
	{
		if (!disposedValue)
		{
			// Both the disposing and finalizer paths only drop the wrapped reference, once;
			// forwarding members must not be called afterwards.
			m_ParentBehaviour = null;

			disposedValue = true;
		}
	}

	public void Dispose()
	{
		Dispose(disposing: true);
		System.GC.SuppressFinalize(this);
	}
}
