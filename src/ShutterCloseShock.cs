/*
 * Records the first entry number given to ServerWakeupeer. After that, every trigger entry is
 * reported with that number through OnEnterPlayer. Reset returns it to the unset state, in which
 * no callback fires.
 */
using System;
using UnityEngine;

public class ShutterCloseShock : MonoBehaviour, IShutterCloseShock
{
    /// <summary>
    /// サーバー専用 クライアントに一斉配信
    /// </summary>
    /// <param name="wakeupEntryNumber"></param>
    public void ServerWakeupeer(int wakeupEntryNumber)
    {
        // int.MinValue marks the unset state, so the first non-negative number sticks. A negative
        // argument is stored but still counts as unset, so a later call replaces it.
        if (_wakeupEntryNumber < 0) // 初回限定
        {
            _wakeupEntryNumber = wakeupEntryNumber;
        }
    }

    /// <summary>
    /// 自分がSpawnし再度Gameが開始する前に呼び出す
    /// </summary>
    public void Reset()
    {
        _wakeupEntryNumber = int.MinValue;
    }

    private int _wakeupEntryNumber = int.MinValue;

    public System.Action<int, Collider> OnEnterPlayer { get; set; } // ホントはイベントにしたいけどしかたない

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log($"{GetType()} {_wakeupEntryNumber}->{other.gameObject.name}");
        // Entries are reported for any collider, with no tag check, once a number is set.
        if (0 <= _wakeupEntryNumber)
        {
            OnEnterPlayer?.Invoke(_wakeupEntryNumber, other);
        }
    }
}
