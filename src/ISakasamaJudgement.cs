/*
 * Reports through IsClear whether the Sakasama tower game has ended.
 */
using System;
using ChaseGame;

public interface ISakasamaJudgement : IDisposable
{
    // ゲームが終了しているかどうか
    bool IsClear { get; }
}
