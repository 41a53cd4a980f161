/*
 * Scene component whose public setter fills the time the interface exposes read-only.
 */
using System;
using UnityEngine;

/// <summary>
/// ネットワークモジュールの情報を保持するシーン上のコンポーネント。
/// </summary>
public class NetworkingModulesDataAccess : MonoBehaviour, IDataAccessNetworkingModules
{
    public DateTimeOffset ChangeSingleTimestamp { get; set; }
}
