using System;

/// <summary>
/// ネットワークモジュールの情報を読む口。
/// </summary>
public interface IDataAccessNetworkingModules
{
    /// <summary>シングルプレイへ切り替わった時刻</summary>
    DateTimeOffset ChangeSingleTimestamp { get; }
}
