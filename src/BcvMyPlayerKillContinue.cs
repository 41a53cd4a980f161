/*
 * Counts the local player's kills while its team is Oni and plays a system voice each time two
 * kills build up in the same turn. OnRoleChange resets the tally.
 */
using UnityEngine;
using UnityEngine.Assertions;
using ChaseGame;


class BcvMyPlayerKillContinue : BcvBehaviour
{
	public override void OnRoleChange()
	{
		m_MyKillInSameTurn = 0;
	}

	public override void Update()
	{
		if( ! Status.IsMyTeamRoleOni ) { return; }

		var my = Status.GetPlayerDataFromPlayerInfoId( 0 );

		var kill = my.killCount - m_MyKillCountPrev;
		m_MyKillInSameTurn += kill;
		// One kill, then another a few frames later, makes the tally 2 and plays the voice; the
		// tally then starts again from 0.
		if( m_MyKillInSameTurn >= 2 )
		{
			PlaySysVox( BcvCore.PRIORITY.NORMAL, "B_KILL1" );
			m_MyKillInSameTurn = 0;
		}

		m_MyKillCountPrev = my.killCount;
	}

	private int m_MyKillCountPrev = 0;
	private int m_MyKillInSameTurn = 0;
}
