// デバッグ用キーボード「入力」処理です。
using UnityEngine;
using System.Collections.Generic;
using CYNEBEX;
using KeyCode = UnityEngine.KeyCode;

/// <summary>
/// Keyboard input: F1 and F2 map to TEST and SERVICE, and F3 adds coins. Any other key reads as off
/// or as zero.
/// </summary>
public class AcIOKeyboard : AcIO
{
	uint coin;
	int  prevFrameCount;
	/// <summary>
	/// Only keys added to this map in the constructor produce digital input.
	/// </summary>
	Dictionary<int, KeyCode> m_DigitalKeymap = new Dictionary<int, KeyCode>();

	public AcIOKeyboard()
	{
		m_DigitalKeymap.Add(AcIOKey.TEST, KeyCode.F1);
		m_DigitalKeymap.Add(AcIOKey.SERVICE, KeyCode.F2);
	}

	private AcBitValue MakeDigital( KeyCode code )
	{
		return new AcBitValue(UnityEngine.Input.GetKey(code), UnityEngine.Input.GetKeyDown(code), UnityEngine.Input.GetKeyUp(code));
	}

	public override AcBitValue GetDigital( int key )
	{
		if (m_DigitalKeymap.ContainsKey(key))
		{
			return MakeDigital(m_DigitalKeymap[key]);
		}
		return AcBitValue.off;
	}

	public override AcCountValue GetCount( int key )
	{
		if( key == AcIOKey.COIN_THROW_COUNT )
		{
			// This guard counts F3 at most once per frame, however often GetCount is called in
			// that frame. The total only grows; for example, three separate F3 presses give 3.
			if( prevFrameCount != Time.frameCount )
			{
				if( UnityEngine.Input.GetKeyDown( KeyCode.F3 ) )
				{
					++coin;
				}
				prevFrameCount = Time.frameCount;
			}
			return new AcCountValue(coin);
		}
		return AcCountValue.zero;
	}

	/// <summary>
	/// Writes to counts are ignored for keyboard input.
	/// </summary>
	public override void SetCount(int key, int count)
	{
	}
	
}
