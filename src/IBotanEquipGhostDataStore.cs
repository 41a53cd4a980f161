using System;

/// <summary> 幽霊の入れ物 </summary>
public interface IBotanEquipGhostDataStore : IDisposable
{
	/// <summary>幽霊エフェクトに入った時</summary>
	Action<IBotanEquipGhostEffect, UnityEngine.Collider> OnTriggerEnteredPlayer { get; set; }

	/// <summary>初期化</summary>
	void Init(IGameMainDataStores iGMDS);

	/// <summary> 起動 </summary>
	void Activate(int actEntryNumber);

	/// <summary> 非起動 </summary>
	void Deactivate(int actEntryNumber);
}
