/*
 * Derives the match outcome on the server from the escape button store. The first entry number to
 * escape decides the winning team, and no escaper means a draw. IsClientWinner, WinTeam and Settle
 * all build on IsDraw. Settle also consults the current rule phase and the team store's remaining
 * downs.
 */
using System;
using ChaseGame;
using UnityEngine;

public class ServerWinLoseTeamJudgement : IWinLoseTeamJudgement,IDisposable
{
   
    IGameMainDataStores _iGMDS;
    IBattleTeamStore battleTeamStore;
    IEscapeButtonStore escapeButtonStore;

    public bool IsClientWinner
    {
        get
        {
            Debug.Log(string.Format("{0} IsDraw:{1}", GetType(), IsDraw));
            if (!IsDraw)
            {
                int tempEntryNumber = battleTeamStore.ClientPlayerEntryNumber;
                Debug.Log(string.Format("{0} cEN:{1}", GetType(), tempEntryNumber));
                // A negative client entry number means there is no client player, which counts as
                // not winning.
                if (0 <= tempEntryNumber)
                {
                    BattleTeamDefs.EntryTeam cTeam = battleTeamStore.Member(tempEntryNumber).Team;
                    BattleTeamDefs.EntryTeam winTeam = this.WinTeam;
                    Debug.Log(string.Format("{0} cTeam:{1} winTeam:{2}", GetType(), cTeam, winTeam));
                    return cTeam == winTeam;
                }
            }
            return false;
        }
    }

    public bool IsDraw
    {
        get
        {
            // A negative first-escape entry number means nobody escaped.
            return (escapeButtonStore.ServerGetFirstEscapeEntryNumber() < 0); 
        }
    }

    public BattleTeamDefs.EntryTeam WinTeam
    {
        get
        {

            int tempEntryNumber = escapeButtonStore.ServerGetFirstEscapeEntryNumber();
            // On a draw this yields TeamA, so read IsDraw before using the result, as
            // IsClientWinner does.
            return (0 <= tempEntryNumber) 
                ? battleTeamStore.Member(tempEntryNumber).Team
                : BattleTeamDefs.EntryTeam.TeamA; /*引き分けの場合は返さない*/
        }
    }
    

    public GameConstants.SETTLETYPE Settle
    {
        get
        {
            /*通常*/
            if(!(_iGMDS.RuleJudgements.Phase.IsOverTime||_iGMDS.RuleJudgements.Phase.IsSuddenDeath))
            {
                return GameConstants.SETTLETYPE.NORMAL;
            }
            /*ここから延長*/
            if (!IsDraw)//延長かつ、勝敗確定リザルト*/
            {
                return GameConstants.SETTLETYPE.OVERTIME;
            }
            //延長時間規定によって引き分けになったかどうか
            if (battleTeamStore.DownRemain <= 0)
            {
                // In overtime with no escaper, a DownRemain of 0 or less gives OVERTIME_DRAW,
                // while for example 2 falls through to OVERTIME_TIMEUP.
                return GameConstants.SETTLETYPE.OVERTIME_DRAW;                
            }

            return GameConstants.SETTLETYPE.OVERTIME_TIMEUP;
        }
    }

    public ServerWinLoseTeamJudgement(IGameMainDataStores iGMDS)
    {

        battleTeamStore = iGMDS.BattleTeamStore;
        escapeButtonStore = iGMDS.EscapeButtonStore;
        _iGMDS = iGMDS;
    }

    public void Dispose()
    {
        battleTeamStore = null;
        escapeButtonStore = null;
    }

   

}
