/*
 * Checks an entry number's escape attempt; DebugEnter forces an escape for debugging.
 */
using System;

public interface IEscapeJudgement : IDisposable
{
    void EnterCheck(int entryNumber);
    void DebugEnter();
}
