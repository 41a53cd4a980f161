/*
 * Turns per-update trackball counts into whole click steps and a smoothed acceleration factor.
 * Update must be called once per poll: it accumulates counts, emits one step per 60 counts on each
 * axis into trackClick, and averages the movement length over the last 8 calls into Accel, clamped
 * to 1..7.
 */
using System;
using UnityEngine;
using static Trackball;

public class TrackballMod
{
	const int LEN_SQ_HISTORY = 16;
	const int ACCEL_AVE = 8;

	DateTime m_TrackLastTime = DateTime.Now;
	float[] m_LenSqHistory = new float[LEN_SQ_HISTORY];

	IntVector2  m_TraclAcc;
	IntVector2  m_TraclAccClick;
	int m_HistoryCur;

	public IntVector2 trackClick{ get; protected set;}

	public float Accel { get; protected set;}

	public void Update(IntVector2 current)
	{
		// マウスが停止している場合は滑らかに動くのを判定
		if( current.x == 0 && current.y == 0 )
		{
			// 移動イベントの終端
			if( (DateTime.Now - m_TrackLastTime).TotalMilliseconds > 1000 )
			{
				// 指定ミリ秒間入力が入らなかったら、蓄積をリセット
				m_TrackLastTime = DateTime.Now;

				// After more than a second of zero input, leftover partial counts are dropped so
				// the next step starts from zero.
				m_TraclAcc.x = 0;
				m_TraclAcc.y = 0;
				m_TraclAccClick.x = 0;
				m_TraclAccClick.y = 0;
			}
		}
		else
		{
			m_TrackLastTime = DateTime.Now;
		}

		// トラボのカウントが追加
		m_TraclAcc += current;
		m_TraclAccClick += current;

		
		// 蓄積カウントからクリック分のトラボを得る
		var ret = new IntVector2();
		ret.x = 0;
		ret.y = 0;

		// 初期値は60
		int CLICK_TRACK = 60;

		
		if( Mathf.Abs(  m_TraclAccClick.x ) >= CLICK_TRACK )
		{
			// Integer division truncates toward zero, so 130 gives 2 steps and keeps 10, while
			// -130 gives -2 and keeps -10.
			int add = m_TraclAccClick.x/CLICK_TRACK;
			ret.x += add;
			m_TraclAccClick.x -= add * CLICK_TRACK;
		}

		if( Mathf.Abs( m_TraclAccClick.y ) >= CLICK_TRACK )
		{
			int add = m_TraclAccClick.y/CLICK_TRACK;
			ret.y += add;
			m_TraclAccClick.y -= add * CLICK_TRACK;
		}

		
		trackClick= ret;

		
		// 加速度計算 ---------------------------
		// 距離を履歴化
		float lensq= Mathf.Sqrt( current.x*current.x + current.y*current.y );
		
		m_HistoryCur++;
		if( m_HistoryCur >= m_LenSqHistory.Length )
		{
			m_HistoryCur = 0;
		}

		m_LenSqHistory[ m_HistoryCur ] = lensq;
		
		float sum = 0;
		int wk = m_HistoryCur;
		// Walks backwards through the 16-slot ring from the newest entry, wrapping at index 0.
		for( int n = 0; n < ACCEL_AVE; n ++ )
		{
			sum += m_LenSqHistory[ wk ];
			wk --;
			if( wk < 0 )
			{
				wk = m_LenSqHistory.Length-1;
			}
		}

		Accel = sum/(float)ACCEL_AVE;

		if( Accel < 1.0f )
		{
			Accel = 1.0f;
		}
		if( Accel > 7.0f )
		{
			Accel = 7.0f;
		}
	}
}
