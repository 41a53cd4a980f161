/*
 * Turns each frame's rise in every player's down and kill counts into character voices and a sound
 * effect. It uses down lines when the local team is Getter and kill lines otherwise. When one
 * happens with no downs remaining, it also stores a follow-up line that plays once the role change
 * scene begins.
 */
using UnityEngine;
using UnityEngine.Assertions;
using ChaseGame;

using PlayerData = BcvCore.Status.PlayerData;

class BcvKillDown : BcvBehaviour
{
	void PlayCharaVox( PlayerData pd, string label, int priority = 0 )
	{
		UJKAudio.PlayCharaVox( pd.audioSlot, pd.charaId, label, priority );
	}

	public override void Update()
	{
		// Counts are read for player info ids 0 to 5 and compared with last frame, so a rise of
		// two between frames gives 2. Index 0 is the local player, and 1 and 2 go through the AI
		// loop.
		for( int i = 0; i < 6; i ++ )
		{
			m_PlayerData[ i ] = Status.GetPlayerDataFromPlayerInfoId( i );
			var pd = m_PlayerData[ i ];
			m_Down[ i ] = pd.downCount - m_DownCountPrev[ i ];
			m_DownCountPrev[ i ] = pd.downCount;
			m_Kill[ i ] = pd.killCount - m_KillCountPrev[ i ];
			m_KillCountPrev[ i ] = pd.killCount;
		}

		if( Status.m_MyTeamRole == GameConstants.Role.Getter )
		{
			// MY
			if( m_Down[0] > 0 )
			{
				var pd = m_PlayerData[0];
				if( Status.m_DownRemain == 0 )
				{
					PlayCharaVox( pd, "H_DOWN1", 1 );
					// With m_DownRemain at 0 the role change follow-up is stored; a later down in
					// the same frame overwrites it.
					m_RoleChangeLablel = ( pd, "H_DOWN3" );
				}
				else
				{
					PlayCharaVox( pd, "H_DOWN1", 1 );
				}

				UJKAudio.PlaySfx( "SFX_BTL_OUT1" );
			}
			// AI
			for( int i = 1; i < 3; i ++ )
			{
				if( m_Down[i] > 0 )
				{
					var pd = m_PlayerData[i];
					if( Status.m_DownRemain == 0 )
					{
						PlayCharaVox( pd, "H_DOWN2", 1 );
						m_RoleChangeLablel = ( Status.GetPlayerDataFromPlayerInfoId( 0 ), "H_DOWN4" );
					}
					else
					{
						PlayCharaVox( pd, "H_DOWN2", 1 );
					}
				}
			}
		}
		else
		{
			// MY
			if( m_Kill[0] > 0 )
			{
				var pd = m_PlayerData[0];
				if( Status.m_DownRemain == 0 )
				{
					PlayCharaVox( pd, "O_KILL1" );
					m_RoleChangeLablel = ( pd, "O_KILL3" );
				}
				else
				{
					PlayCharaVox( pd, "O_KILL1" );
				}

				UJKAudio.PlaySfx( "SFX_BTL_OUT1" );
			}
			// AI
			for( int i = 1; i < 3; i ++ )
			{
				var pd = m_PlayerData[i];
				if( m_Kill[i] > 0 )
				{
					if( Status.m_DownRemain == 0 )
					{
						PlayCharaVox( pd, "O_KILL2" );
						m_RoleChangeLablel = ( Status.GetPlayerDataFromPlayerInfoId( 0 ), "O_KILL4" );
					}
					else
					{
						PlayCharaVox( pd, "O_KILL2" );
					}
				}
			}
		}

		// Plays the stored line only on the frame the role change scene starts, then clears pd so
		// it plays once.
		if( ! m_RoleChanging && Status.m_InRoleChangeScene )
		{
			if( m_RoleChangeLablel.pd != null )
			{
				PlayCharaVox( m_RoleChangeLablel.pd, m_RoleChangeLablel.label );
				m_RoleChangeLablel.pd = null;
			}
		}
		m_RoleChanging = Status.m_InRoleChangeScene;
	}

	bool m_RoleChanging;
	int[] m_DownCountPrev = new int[6];
	int[] m_KillCountPrev = new int[6];
	private int[] m_Down = new int[6];
	private int[] m_Kill = new int[6];
	private PlayerData[] m_PlayerData = new PlayerData[6];
	private (PlayerData pd, string label) m_RoleChangeLablel = ( null, "" );
}
