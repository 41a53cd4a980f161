/*
 * Minimap size and centre, plus each player's normal and forced visibility.
 */
using System;
using UnityEngine;

public interface IMinimapDataStore : IDisposable
{
    float Size { get; }
    Vector3 Center { get; }
    bool GetPlayerVisible(int entryNumber);
    bool GetForcePlayerVisible(int entryNumber);
}
