using System;

/// <summary>
/// Server-only respawn events. ServerEntried passes the entering player and the target, and
/// ServerOnRespawn passes the player who respawned.
/// </summary>
public interface IRespawnStore : IDisposable
{
    /// <summary> プレイヤーがエントリーしたら発火するイベント (param0:エントリー者num, param1:ターゲットnum)</summary>
    Action<int, int> ServerEntried { get; set; }
    
    /// <summary> リスポーン後に発火するイベント (param0:リスポーンエントリー者の番号)</summary>
    Action<int> ServerOnRespawn { get; set; }
}
