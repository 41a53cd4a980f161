/*
 * Announces score milestones. For the Getter role it plays a line the first time the own team's
 * score passes each fifth of 1000. For other roles it plays one line when the rival team reaches
 * 1000. Each side keeps the highest band already announced, so no band repeats.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using ChaseGame;


class BcvScoreReach : BcvBehaviour
{
	protected override void OnGameStart()
	{
	}

	public override void Update()
	{
		var status = Status;

		if( status.m_MyTeamRole == GameConstants.Role.Getter )
		{
			var per = ScorePer.ScorePer0;

			var scoreMyTeam = status.m_ScoreMyTeam;
			// Integer math: a score of 650 gives 65 and selects ScorePer60, and scores above 1000
			// still map to ScorePer100.
			var scorePer = 100 * scoreMyTeam / 1000;

			if( scorePer >= 100 ) per = ScorePer.ScorePer100;
			else if( scorePer >= 80 ) per = ScorePer.ScorePer80;
			else if( scorePer >= 60 ) per = ScorePer.ScorePer60;
			else if( scorePer >= 40 ) per = ScorePer.ScorePer40;
			else if( scorePer >= 20 ) per = ScorePer.ScorePer20;

			// The enum order makes this a band comparison, so jumping from 0 to 850 in one frame
			// plays only the 80 line.
			if( m_MyTeamScorePer < per )
			{
				PlaySysVox( BcvCore.PRIORITY.HIGH, MyTeamVoiceMap[ per ] );
				m_MyTeamScorePer = per;
			}
		}
		else // 敵チームに追われる側であり、スコアが分かりにくい
		{
			var per = ScorePer.ScorePer0;

			if( status.m_ScoreRivalTeam >= 1000 )
			{
				per = ScorePer.ScorePer100;
			}

			if( m_RivalTeamScorePer < per )
			{
				PlaySysVox( BcvCore.PRIORITY.HIGH, "W_SCORE100B" );
				m_RivalTeamScorePer = per;
			}
		}
	}

	private enum ScorePer
	{
		ScorePer0,
		ScorePer20,
		ScorePer40,
		ScorePer60,
		ScorePer80,
		ScorePer100,
	}

	private static readonly Dictionary<ScorePer, string> MyTeamVoiceMap = new Dictionary<ScorePer, string>
	{
		{ ScorePer.ScorePer20	, "W_SCORE20"		} ,
		{ ScorePer.ScorePer40	, "W_SCORE40"		} ,
		{ ScorePer.ScorePer60	, "W_SCORE60"		} ,
		{ ScorePer.ScorePer80	, "W_SCORE80"		} ,
		{ ScorePer.ScorePer100	, "W_SCORE100A"	} ,
	};

	private ScorePer m_MyTeamScorePer, m_RivalTeamScorePer;
}
