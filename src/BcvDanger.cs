/*
 * Plays escape voices when the danger flag drops. It reacts only to changes of the flag and stays
 * silent during a role change scene, after the game ends or while a cut scene plays.
 */
using UnityEngine;
using UnityEngine.Assertions;
using ChaseGame;


class BcvDanger : BcvBehaviour
{
	public override void Update()
	{
		// The stored value updates before the checks, so a change that comes during a cut scene is
		// not played later.
		if( ( Status.m_IsDanger && ! m_IsDanger ) || ( ! Status.m_IsDanger && m_IsDanger ) )
		{
			m_IsDanger = Status.m_IsDanger;

			// まず一致チェック
			var check = ! Status.m_InRoleChangeScene && ! Status.m_GameEnd;

			// カットシーン演出中は無効
			var csm = GameObject.FindObjectOfType<CutSceneMng>();
			if( csm != null && csm.IsPlaying() ) { check = false; }

			// だめなら帰る
			if( ! check ) { return; }

			if( ! m_IsDanger )
			{
				var data = Status.GetPlayerDataFromPlayerInfoId( 0 );

				// The escape voices are skipped when the local player is down.
				if( data.down == false )
				{
					PlaySysVox( BcvCore.PRIORITY.NORMAL, "W_ESCAPE_H" );
					UJKAudio.PlayCharaVox( data.audioSlot, data.charaId, "H_ESCAPE1" );
				}
			}
		}
	}

	private bool m_IsDanger;
}
