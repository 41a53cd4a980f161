using System;
using UnityEngine;

/// <summary>
/// Charge area; its Id is the one passed to the judgement calls.
/// </summary>
public interface IChargePoint
{
	/// <summary>
	/// Id given to the enter and stay callbacks.
	/// </summary>
	int Id { get; }
	/// <summary>
	/// Rate of charging.
	/// </summary>
	float Speed { get; }
	/// <summary>
	/// Position of the area.
	/// </summary>
	Transform Transform { get; }
	/// <summary>
	/// Set through Charging.
	/// </summary>
	bool IsCharging { get; }
	/// <summary>
	/// Turns charging on or off.
	/// </summary>
	void Charging(bool isCharging);
	/// <summary> 引数 Id(int), 衝突物(Collider)  </summary>
	Action<int, Collider> OnEnter { get; set; }
	/// <summary> 引数 Id(int), 衝突物(Collider)  </summary>
	Action<int, Collider> OnStay { get; set; }
	/// <summary> 引数 Id(int), 衝突物(Collider)  </summary>
	Action<int, Collider> OnLeave { get; set; }
}

/// <summary>
/// Takes the enter, stay and leave events and tracks them by entry number.
/// </summary>
public interface IChargePointJudgement : IDisposable
{
	/// <summary>
	/// Enter and Stay take a point id; Leave needs only the entry.
	/// </summary>
	void Enter(int entryNumber, int chargePointId);
	/// <summary>
	/// Called each step while the player stays in the area.
	/// </summary>
	void Stay(int entryNumber, int chargePointId);
	/// <summary>
	/// Only the entry number is passed.
	/// </summary>
	void Leave(int entryNumber);
	/// <summary> 引数 entryNumber(int), chargePointId(int)  </summary>
	Action<int, int> OnEnter { get; set; }
	/// <summary> ChargePointを離れたとき、離れたPlayerのentryNumberが渡される  </summary>
	Action<int> OnLeave { get; set; }
}

/// <summary>
/// Snapshot arrays are indexed in the same order as ChargePoints.
/// </summary>
public interface IChargePointStore : IDisposable
{
	IChargePoint[] ChargePoints { get; }
	// 充電状態を取得する為にchargingsを配列前提で取っているけど、
	// 今後１つの情報で足りる小さなデータの場合は整数系Idに沿って取得できるアクセサを用意した方が使いやすいかもしれない。
	void ServerCollectWorldSnapshot(bool[] chargings);
	/// <summary>
	/// The array needs one element for each charge point.
	/// </summary>
	void ClientApplyWorldSnapshot(bool[] chargings);
}
