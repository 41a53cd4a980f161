using System;
using System.Collections.Generic;
using ChaseGame;
using UnityEngine;
using BattleBuffConstants = ChaseGame.BattleBuffConstants;

/// <summary> Buff状態を管理するStore </summary>
public interface IBattleBuffDataStore : IDisposable
{
	/// <summary> スピードの変化が有った </summary>
	Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectSpeedUpType, int, float> OnChangeSpeedUpBuff
	{
		// Every change callback takes a source, an effect type, the entry number, and then a
		// value.
		get; set;
	}
	/// <summary> ダッシュゲージの変化が有った </summary>
	Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectDashGaugeType, int, float> OnChangeDashGaugeBuff
	{
		get; set;
	}
	/// <summary> Skillゲージの変化が有った </summary>
	Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectSkillGaugeType, int, float> OnChangeSkillGaugeBuff
	{
		get; set;
	}
	/// <summary> 武器チャージ量の変化が有った </summary>
	Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectKeyPowerType, int, float> OnChangeKeyPowerBuff
	{
		get; set;
	}
	/// <summary> 透明度の変更があった </summary>
	Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectHideType, int, float> OnChangeHideBuff
	{
		get; set;
	}
	/// <summary> 行動不能状態の変更があった </summary>
	Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectStunType, int, float> OnChangeStunBuff
	{
		get; set;
	}
	/// <summary> キャラクターの制御変更があった Float版</summary>
	Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectCharacterControlType, int, float>
	OnChangeCharacterControlBuff
	{
		get; set;
	}
	/// <summary> キャラクターの制御変更があった Vector3版</summary>
	Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectCharacterControlType, int, UnityEngine.Vector3>
	OnChangeCharacterAddMovePower
	{
		// Same control effect type as the float version above, but carries a Vector3 value.
		get; set;
	}
	/// <summary> ギミックの効果変更があった </summary>
	Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectGimmickType, int, float> OnChangeGimmickBuff
	{
		get; set;
	}
	/// <summary> アイテムの効果変更があった </summary>
	Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectItemType, int, float> OnChangeItemBuff
	{
		get; set;
	}
	/// <summary> そのた効果変更があった </summary>
	Action<BattleBuffConstants.BuffSource, BattleBuffConstants.EffectOtherType, int, float> OnChangeOtherBuff
	{
		get; set;
	}
	/// <summary> バフの効果の有効/無効切り替えがあった </summary>
	Action<int, IBattleBuffInfo, bool> OnChangeEnableBuff
	{
		// Raised with the entry number, the buff info, and whether the buff is now on or off.
		get; set;
	}

	/// <summary> プレイヤーのバフリストを取得する </summary>
	List<IBattleBuffInfo> GetBuffList(int entryNumber);
	/// <summary> エフェクトを適用する </summary>
	void ApplyEffect(BattleBuffPlayerStore.ControlType controlType, int target, IBattleBuffInfo info,
	bool allowDeplication = false);
	/// <summary> アビリティのエフェクトを適用する </summary>
	void ApplyAbilityEffect(int actor, int target, IAbilityDataSet param, bool enable);
	/// <summary> アビリティのアップデートを適用する </summary>
	void UpdateAbilityEffect(int actor, IAbilityDataSet param);
	/// <summary> スキルのエフェクトを適用する </summary>
	void ApplySkillEffect(int aID, int target, SkillDataParam param, int skillLevel, bool enable);
	/// <summary> スキルの効果を味方全員に適用する </summary>
	void ApplySkillTeamEffect(int actor, int target, SkillDataParam param, int skillLevel, bool enable);
	/// <summary> アイテムのエフェクトを適用する </summary>
	void ApplyItemEffect(int entryNumber, int itemId, bool enable);
	/// <summary> エリアのエフェクトを適用する </summary>
	void ApplyAreaEffect(int entryNumber, IStageEffectArea area, bool isEnter);

	/// <summary> エリアのエフェクトを適用する </summary>
	void ApplyAreaEffect(int actor, int entryNumber, ISkillEffectArea area, bool isEnter);
}

/// <summary> 情報を横断的に参照するインターフェイス </summary>
public interface IBattleBuffInfo
{
	/// <summary> バフを起動したキャラクター </summary>
	int ActorEntryNumber { get; }

	/// <summary> バフを受けるキャラクター </summary>
	BattleBuffConstants.BuffTarget Target { get; }

	/// <summary> バフ原因 </summary>
	BattleBuffConstants.BuffSource Source { get; }

	/// <summary> バフタイプ </summary>
	int BuffType { get; }

	/// <summary> 値 </summary>
	float Value { get; }

	/// <summary> 個体識別用のID </summary>
	string Identifier { get; }

	/// <summary> ベクトル値 </summary>
	Vector3 VectorValue { get; }
}
