/*
 * Wraps another Unity log handler and tags each message with the player number, so output from
 * several battle players can be told apart; with no inner handler set, everything is dropped.
 */
using System;
using UnityEngine;

public class BattlePlayerLogger : ILogHandler
{
    public ILogHandler handler;
    public int playerNo;
    public BattlePlayerLogger(int playerNo, ILogHandler handler)
    {
        this.handler = handler;
        this.playerNo = playerNo;    
    }

    public void LogException(Exception exception, UnityEngine.Object context)
    {
        if(handler == null)
            return;
        // The original exception becomes the inner exception of a new one whose message is only
        // the prefix, e.g. "player2 : " for player 2.
        var e = new Exception($"player{playerNo} : ", exception);
        handler.LogException(e, context);
    }

    public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args)
    {
        if (handler == null)
            return;
        handler.LogFormat(logType, context, $"player{playerNo} : " + format, args);
    }
}
