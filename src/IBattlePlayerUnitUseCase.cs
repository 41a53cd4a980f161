/*
 * Groups a player's game-side use cases (input, audio, speed, dash, skill, ability, item and
 * key-power charging) behind settable properties; GetInput returns the input and body together
 * through out parameters.
 */
using System;
using ChaseGame;
using UnityEngine;

/// <summary>
/// プレイヤーのゲーム処理のまとまり。
/// </summary>
public interface IBattlePlayerUnitUseCase
{
	IChaseBattleInput ChaseBattleInput { get; set; }
	void GetInput(out IChaseBattleInput input, out IChaseCharaBody body);

	/// <summary>プレイヤーの音を取得する</summary>
	IChasePlayerAudio GetAudio();
	/// <summary>プレイヤーの音を切り替える</summary>
	void ChangeAudio(IChasePlayerAudio iAudio);

	IPlayerSpeedRate SpeedRate { get; set; }

	IPlayerDash Dash { get; set; }
	IPlayerSkillUseCase PlayerSkill { get; set; }
	PlayerSkill006 PlayerSkill006 { get; set; }
	IPlayerAbilityUseCase PlayerAbility { get; set; }
	IPlayerItemUseCase PlayerItem { get; set; }
	IPlayerKeyPowerChargeUseCase KeyPowerCharge { get; set; }
	/// <summary>
	/// Receives one step's state, sequence and emote numbers with velocity, rotation, run and
	/// height values and a physics-invalid flag.
	/// </summary>
	void SetUpdateResult(int stateNumber, int sequenceNumber, int emoteId, Vector3 velocity, Quaternion rotation, float run,
	float height, bool isPhysicsInvalid);
	Action<int, int, int> SyncStateChange { get; set; }
}
