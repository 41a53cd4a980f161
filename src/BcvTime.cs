/*
 * Plays timed system voices as the countdown in Status.m_Time reaches each key of m_VoiceMap,
 * walking the keys from largest to smallest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using ChaseGame;

using BcvCore = BattleConditionVoice.BcvCore;

partial class BcvTime : BcvBehaviour
{
	/// <summary>
	/// Keys are sorted in descending order before the first target is picked.
	/// </summary>
	public override void GameStart( BcvCore core )
	{
		base.GameStart( core );

		// Sorting in descending order lets m_Index move forward as time falls; keys 10, 60 and 30
		// become 60, 30, 10.
		m_Keys.Sort( ( a, b ) => b.CompareTo( a ) );
		PlayNextCall();
	}

	void PlayNextCall()
	{
		while( m_VoiceMap.ContainsKey( m_Keys[ m_Index ] ) == false )
		{
			m_Index++;
			if( m_Index >= m_Keys.Count )
			{
				m_Index = m_Keys.Count - 1;
			}
		}

		m_Target = m_Keys[ m_Index ];
	}

	public override void Update()
	{
		// 終了時のチェックはこれ単体のものではないのでCBVでしとく

		if( Status.m_Time <= m_Target )
		{
			var label = m_VoiceMap[ Status.m_Time ];
			if( ! string.IsNullOrEmpty( label ) ) { PlaySysVox( BcvCore.PRIORITY.NORMAL, label ); }
			// At most one target passes per Update. After the last key, a target of -1 keeps the
			// check false for any time of zero or more.
			m_Index ++; // デクリメントは無いのでオーバーラン注意！

			if( m_Index < m_Keys.Count )
			{
				PlayNextCall();
			}
			else { m_Target = -1; }  // 参照されないが一応
		}
	}

	// 事前にvoiceMapを入れて初期化する
	static List<int> m_Keys = new List<int>( m_VoiceMap.Keys );
	/// <summary>
	/// Position in the sorted keys of the next call; it only ever moves forward.
	/// </summary>
	int m_Index = 0;
	int m_Target = 0;
}
