/*
 * Plays one system voice when the remaining down count first becomes 1, only when the team role is
 * Hito.
 */
using UnityEngine;
using UnityEngine.Assertions;
using ChaseGame;


class BcvDownRemain : BcvBehaviour
{
	public override void Update()
	{
		if( Status.m_DownRemain == 1 && m_Remain != Status.m_DownRemain )
		{
			// ダウン回数1回珍しい差分
			m_Remain = Status.m_DownRemain;
			if( Status.IsMyTeamRoleHito )
			{
				PlaySysVox( BcvCore.PRIORITY.NORMAL, "W_LASTONE1" );
			}
		}
		m_Remain = Status.m_DownRemain;
	}

	private int m_Remain;
}
