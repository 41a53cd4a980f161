/*
 * Plays a system voice when a target comes near and escape voices when it moves away. It reacts
 * only to changes of the flag and stays silent during a role change scene, after the game ends or
 * while a cut scene plays.
 */
using UnityEngine;
using UnityEngine.Assertions;
using ChaseGame;


class BcvTargetNear : BcvBehaviour
{
	public override void Update()
	{
		if( ( Status.m_IsTargetNear && ! m_IsNear ) || ( ! Status.m_IsTargetNear && m_IsNear ) )
		{
			m_IsNear = Status.m_IsTargetNear;

			// まず一致チェック
			var check = ! Status.m_InRoleChangeScene && ! Status.m_GameEnd;

			// カットシーン演出中は無効
			var csm = GameObject.FindObjectOfType<CutSceneMng>();
			if( csm != null && csm.IsPlaying() ) { check = false; }

			// だめなら帰る
			if( ! check ) { return; }

			if( m_IsNear )
			{
				PlaySysVox( BcvCore.PRIORITY.NORMAL, "W_NEAR1" );
			}
			else
			{
				PlaySysVox( BcvCore.PRIORITY.NORMAL, "W_ESCAPE_O" );

				var data = Status.GetPlayerDataFromPlayerInfoId( 0 );
				UJKAudio.PlayCharaVox( data.audioSlot, data.charaId, "O_ESCAPE1" );
			}

		}
	}

	private bool m_IsNear;
}
