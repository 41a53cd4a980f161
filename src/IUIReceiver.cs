/*
 * Registers and unregisters game UI events on a receiver.
 */
using UnityEngine;

public interface IUIReceiver
{
    void SetEvent(IGameUIEvent e);
    void ResetEvent(IGameUIEvent e);
}
