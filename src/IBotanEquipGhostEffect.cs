using System;
using UnityEngine;

/// <summary>
/// Ghost effect owned by the player who set it off; Deactivate takes no entry number.
/// </summary>
public interface IBotanEquipGhostEffect
{
	/// <summary>
	/// Raised with this effect and the collider that entered.
	/// </summary>
	Action<IBotanEquipGhostEffect, Collider> OnTriggerEnteredPlayer { get; set; }

	/// <summary> 起動したプレイヤー </summary>
	int ActivatePlayerEntryNumber { get; }

	/// <summary> 初期化 </summary>
	void Init(IGameMainDataStores iGMDS);

	/// <summary> 起動 </summary>
	void Activate(int actEntryNumber);

	/// <summary> 非起動 </summary>
	void Deactivate();
}
