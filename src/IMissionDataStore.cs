/*
 * Disposable mission store that judges progress from skill switching.
 */
using System;
using ChaseGame;

public interface IMissionDataStore : IDisposable
{
    /// <summary>
    /// スキル使用によるプログレス進行判定
    /// </summary>
    void JudgeSwitchSkill();
}
