/*
 * Shutter close shock that can be woken by an entry number, reset, and that reports players
 * entering it.
 */
using System;
using UnityEngine;

public interface IShutterCloseShock
{
    void ServerWakeupeer(int wakeupEntryNumber);
    void Reset();
    Action<int, Collider> OnEnterPlayer { get; set; }
}
