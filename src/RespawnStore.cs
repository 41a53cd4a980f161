/*
 * Holds two settable callback delegates, one taking two ints and one taking one; Dispose sets both
 * to null.
 */
using UnityEngine;
using ChaseGame;
using System;

public class RespawnStore : IRespawnStore
{
    #region IDisposableメソッド

    public void Dispose()
    {
        ServerEntried = null;
        ServerOnRespawn = null;
    }

    #endregion

    public Action<int, int> ServerEntried { get; set; } 
    public Action<int> ServerOnRespawn { get; set; } 
}
