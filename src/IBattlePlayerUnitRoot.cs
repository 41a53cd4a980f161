/*
 * Manages the array of player units: a setup coroutine links the game data stores, lookups return
 * a unit by entry number or the client's own unit, and OnFixedUpdate steps them each fixed frame.
 * The remaining methods apply warps, alignment, display and cut-scene toggles, role changes, name
 * creation and key-power charging by entry number.
 */
using System;
using System.Collections;
using ChaseGame;
using UnityEngine;

/// <summary>
/// プレイヤーの配列の操作（BattlePlayerUnit:IBattlePlayerUnitに対する配列)
/// </summary>
public interface IBattlePlayerUnitRoot : IDisposable
{
	//============================ Setup ==============================

	/// <summary> DataStoresがBattlePlayerUnitを参照するための準備 </summary>
	IEnumerator CoGameMainDataStoreSetup(IGameMainDataStores iGMDS);

	/// <summary>プレイヤー自身+オートキャラクターのUnit</summary>
	IBattlePlayerUnit[] BattlePlayerUnits { get; }

	/// <summary> Clientが操作しているPlayerUnit ※クライアント操作がない場合nullを返す。 </summary>
	IBattlePlayerUnit ClientBattlePlayerUnit();

	/// <summary> 指定したエントリー番号の IBattlePlayerUnit 参照を取得 </summary>
	IBattlePlayerUnit BattlePlayerUnit(int entryNumber);

	/// <summary>
	/// キャラクターブレイン・受信したネットワーク情報の処理（Brain → ChasePlayer ← Network参照：Serverの場合）
	/// Login処理 → SpawnBasePosition へのマーカー移動。
	/// </summary>
	void OnFixedUpdate(bool isServer);
	void WarpToMatchMakePosition(int entryNumber, Transform targetTransform);
	void WarpToStartPoint();
	void SetClientTarget();
	bool CheckWarpStartPoint();
	void PlayerAlign(bool enabled);
	void OnRespawn(int entryNumber);
	void MatchMakeResultShow(bool enabled);
	void CutScene(bool enabled);
	void SpringBoneFrees(bool enabled);

	/// <summary> クライアント側で、役割が変わった時の演出処理</summary>
	void OnRoleChangeAnimation();

	/// <summary>
	/// These two take the same parameters as IBattleTeamStore's OnServerChangeTeamRole and
	/// OnServerChangeLobbyRole actions, so they can be assigned to them directly.
	/// </summary>
	void ServerChangeTeamRole(BattleTeamStore bts);
	void ServerChangeLobbyRole(int entryNumber, GameConstants.Role role);

	void CreateName(IBattlePlayerForUIDataStore iBPFUI);
	void KeyPowerCharging(int entryNumber, bool isCharging);
}
