/*
 * Judges shutter interactions for each entry number: a player staying on a shutter, an attack on
 * it, and a close shock.
 */
using System;
using UnityEngine;

public interface IShutterJudgement : IDisposable
{
    void StayCheck(int entryNumber, ISwitchedShutter shutter);
    bool AttackCheck(int attackerEntryNumber, ISwitchedShutter shutter);
    /// <summary>
    /// Takes both the player who set off the close and the player it hits.
    /// </summary>
    bool CloseShockCheck(int wakeupEntryNumber, int sufferEntryNumber);
    
    /// <summary>
    /// Both events pass an entry number together with the shutter involved.
    /// </summary>
    Action<int, ISwitchedShutter> OnCloseShutter { get; set; }
    Action<int, ISwitchedShutter> OnCrushShutter { get; set; }
}
