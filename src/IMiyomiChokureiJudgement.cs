/*
 * Judges whether this skill hits for a given entry number.
 */
using System;

public interface IMiyomiChokureiJudgement : IDisposable
{
    bool CheckHit(int entryNumber);
}
