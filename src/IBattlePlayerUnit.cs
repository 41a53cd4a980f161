/*
 * Contract for one player unit, stepped by OnFixedUpdate and OnLateUpdate with the server flag and
 * the client's entry number. It exposes the Unity components, team member, result data and data
 * stores, holds the use-case objects for dash, skills, abilities, items and key-power charging,
 * and changes model type, cut-scene state and skill or control effects.
 */
using System;
using ChaseGame;
using UnityEngine;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

/// <summary>
/// BattlePlayerUnitのインターフェイス（BattlePlayerUnitから操作するものが多いため、
/// 取得時にキャストしてもらう目的のもの。）
/// </summary>
public interface IBattlePlayerUnit : IDisposable
{
	void OnLateUpdate();
	/// <summary> プレイヤーのロジックを1ステップ分処理する。 </summary>
	void OnFixedUpdate(bool isServer, int clientEntryNumber);
	int EntryNumber { get; }
	GameObject GameObject { get; }
	BattlePlayerUnitNamePlate NamePlate { get; set; }
	IChaseCharaBody ChaseCharaBody { get; }
	IBattleTeamMember TeamMember { get; }
	int CharaId { get; set; }
	ChasePlayer Player { get; set; }
	Rigidbody Rigidbody { get; }
	ConstantForce ConstantForce { get; }
	CapsuleCollider CurrentCollider { get; }
	BattlePlayerUnitEffect Effect { get; }
	PlayerCharaItem Item { get; }

	/// <summary> ダッシュ </summary>
	IPlayerDash Dash { get; set; }
	/// <summary>
	/// The use-case properties from here mirror those on IBattlePlayerUnitUseCase, so both types
	/// expose the same speed, dash, skill, ability, item and key-power members.
	/// </summary>
	IBattlePlayerUnitUseCase SyncUseCase { get; set; }
	BattlePlayerUnitResult Result { get; set; }
	BattlePlayerUnitResult ResultApply { get; set; }
	IGameMainDataStores GameMainDataStores { get; set; }
	IPlayerSpeedRate SpeedRate { get; set; }
	IPlayerSkillUseCase PlayerSkill { get; set; }
	PlayerSkill006 PlayerSkill006 { get; set; }
	IPlayerAbilityUseCase PlayerAbility { get; set; }
	IPlayerItemUseCase PlayerItem { get; set; }
	IPlayerKeyPowerChargeUseCase KeyPowerCharge { get; set; }
	BattlePlayerUnitWarp RespawnWarp { get; }
	BattlePlayerUnitWarp WarpPointWarp { get; }

	void ChangeModelType(BattlePlayerUnitDefines.ModelType newType, bool resetState, bool isForce = false);
	/// <summary>
	/// IsCutScene and IsSpringBoneFrees are write-only, so callers cannot read the current value
	/// back through this interface.
	/// </summary>
	bool IsCutScene { set; }
	bool IsSpringBoneFrees { set; }
	BattlePlayerUnitDefines.ModelType ModelType { get; }
	bool IsCpu { get; set; }

	/// <summary> スキルのエフェクト発動や適用 </summary>
	void ActivateSkillEffect(SkillDataParam param, int skillLevel, bool enable);
	/// <summary>
	/// The two RenewEffect overloads share source and control type, one taking a float and one a
	/// Vector3, matching the float and Vector3 character-control callbacks on IBattleBuffDataStore.
	/// </summary>
	void RenewEffect(BattleBuffConstants.BuffSource source, BattleBuffConstants.EffectCharacterControlType type,
	float val);
	void RenewEffect(BattleBuffConstants.BuffSource source, BattleBuffConstants.EffectCharacterControlType type,
	Vector3 vectVal);
	bool IsMatchMakeResultShow { get; set; }

	/// <summary> 走行距離取得のための処理</summary>
	BattlePlayerUnitRunDistance RunDistance { get; set; }
	bool IsOutSide { get; set; }
}
