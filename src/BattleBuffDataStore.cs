/*
 * Turns ability, skill, item and stage-area effects into buff records and passes them to one
 * per-player buff store, chosen by entry number, with an Add, Remove or Update control. Each
 * public Apply method works out a BuffTarget category, an int buff type that is cast from the
 * matching Effect*Type enum, a value and a string identifier, builds a StructBuffInfo, and hands
 * it to ApplyEffect. Item and area effects go through the IBattleBuffDataStore exposed as
 * BattleBuffEffectStore instead of calling ApplyEffect on this instance directly. Changes reported
 * back by each player store come in through the two OnUpdateEffectValue overloads and are sent out
 * on the typed public actions by category. The constructor must run before any Apply call, and
 * Dispose clears the shared player-store array and data-store reference that every method relies
 * on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChaseGame;
using ChaseGame.BattleBuffConstants;
using static ChaseGame.GameConstants;
using UnityEngine;

/// <summary>
/// インゲームデータストア
/// </summary>
public class BattleBuffDataStore : IBattleBuffDataStore, IDisposable
{
	/// <summary>
	/// バフ情報
	/// </summary>
	private BattleBuffPlayerStore[] playerStore;

	/// <summary>
	/// インゲームデータストア
	/// </summary>
	private IGameMainDataStores gameMainDataStores;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="iGMDS">インゲームデータストア</param>
	public BattleBuffDataStore( IGameMainDataStores iGMDS )
	{
		// すべてのプレイヤー情報作成
		playerStore = new BattleBuffPlayerStore[iGMDS.BattleTeamStore.Members.Length];
		// One store is made per team member, and each store's constructor gets its array index.
		// GetBuffList reads the array directly by entry number, while ApplyEffect searches for the
		// store whose EntryNumber matches.
		for( int i = 0; i < playerStore.Length; i++ )
		{
			playerStore[i] = new BattleBuffPlayerStore( i );
			// Both the float change event and the Vector3 change event go to overloads of
			// OnUpdateEffectValue, which pick the public action to raise.
			playerStore[i].OnChangeEffect += OnUpdateEffectValue;

			// Vector3を利用するときはこちらのコールバックを利用...
			playerStore[i].OnChangeEffectUseVector3 += OnUpdateEffectValue;
		}

		// インゲームデータストアを保持
		gameMainDataStores = iGMDS;
	}

	/// <summary>
	/// インスタンス破棄
	/// </summary>
	public void Dispose()
	{
		// すべてのプレイヤー情報破棄
		foreach( var info in playerStore )
		{
			// Each player store is disposed before the array is dropped.
			info.Dispose();
		}
		// 初期化
		playerStore            = null;
		// After this, GetBuffList logs its error and returns null, and any method that reads
		// gameMainDataStores can no longer reach the player units.
		gameMainDataStores     = null;
	}

	/// <summary>
	/// バフ情報が変更されたら呼び出されも
	/// </summary>
	public Action<BuffSource, EffectSpeedUpType, int, float> OnChangeSpeedUpBuff { get; set; }
	/// <summary>
	/// There is one action per BuffTarget category. The arguments are the buff source, the type
	/// cast back to that category's enum, the target entry number and the value from the store. An
	/// action left unset is skipped, because OnUpdateEffectValue invokes each one with ?.Invoke.
	/// </summary>
	public Action<BuffSource, EffectDashGaugeType, int, float> OnChangeDashGaugeBuff { get; set; }
	public Action<BuffSource, EffectSkillGaugeType, int, float> OnChangeSkillGaugeBuff { get; set; }
	public Action<BuffSource, EffectKeyPowerType, int, float> OnChangeKeyPowerBuff { get; set; }
	public Action<BuffSource, EffectHideType, int, float> OnChangeHideBuff { get; set; }
	public Action<BuffSource, EffectStunType, int, float> OnChangeStunBuff { get; set; }
		public Action<BuffSource, EffectCharacterControlType, int, float> OnChangeCharacterControlBuff { get; set; }
	/// <summary>
	/// Unlike the other actions, this one carries a Vector3. It is raised only by the Vector3
	/// overload of OnUpdateEffectValue, for CHARACTER_ADDPOWER buffs.
	/// </summary>
	public Action<BuffSource, EffectCharacterControlType, int, Vector3> OnChangeCharacterAddMovePower { get; set; }
	public Action<BuffSource, EffectGimmickType, int, float> OnChangeGimmickBuff { get; set; }
	public Action<BuffSource, EffectItemType, int, float> OnChangeItemBuff { get; set; }
	public Action<BuffSource, EffectOtherType, int, float> OnChangeOtherBuff { get; set; }
	public Action<int, IBattleBuffInfo, bool> OnChangeEnableBuff { get; set; }

	/// <summary>
	/// バフ情報リスト取得
	/// </summary>
	/// <param name="entryNumber">エントリー番号</param>
	/// <returns>有効なバフ情報リスト</returns>
	public List<IBattleBuffInfo> GetBuffList( int entryNumber )
	{
		// The entry number is used as a direct array index here, so a valid number runs from 0 to
		// Length - 1.
		if( playerStore != null && 0 <= entryNumber && entryNumber < playerStore.Length )
		{
			// Cast plus ToList builds a new list, so adding or removing items in the returned list
			// does not change the store's own BuffList.
			return playerStore[entryNumber].BuffList.Cast<IBattleBuffInfo>().ToList();
		}

		// The same message is logged for a disposed store and for an out-of-range entry number,
		// and both cases return null.
		UnityEngine.Debug.LogError( "BattleBuffDataStoreが初期化されていません" );
		return null;
	}

	/// <summary>
	/// All other Apply paths end here. The info fields are unpacked into the target store's
	/// ControlList together with the control type. allowDeplication is false unless a caller passes
	/// true; in this class only the skill-area ApplyAreaEffect does so.
	/// </summary>
	public void ApplyEffect( BattleBuffPlayerStore.ControlType controlType, int target, IBattleBuffInfo info, bool allowDeplication = false )
	{
		// すべてのプレイヤー情報のうち、エントリー番号の情報を更新
		playerStore.FirstOrDefault( x => x.EntryNumber == target )
				   .ControlList
				   (
						controlType,
						info.ActorEntryNumber,
						info.Target,
						info.Source,
						info.BuffType,
						info.Identifier,
						info.Value, info.VectorValue,
						allowDeplication
					);
	}

	/// <summary>
	/// Add and Delete apply the AbilityPoint multiplier when isMultiplyAp is set, in the same way
	/// as UpdateAbilityEffect, so Add and Update give the same value for the same ability.
	/// </summary>
	public void ApplyAbilityEffect( int actor, int target, IAbilityDataSet param, bool enable )
	{
		// Controlの算出
		BattleBuffPlayerStore.ControlType controlType = enable ? 
														BattleBuffPlayerStore.ControlType.Add : 
														BattleBuffPlayerStore.ControlType.Remove;

		// Sourceの算出
		BuffSource bsSource = BuffSource.ABILITY;

		// 追加する値の算出
		float value = param.GetEffectVal() * (param.Parameter.isMultiplyAp ? param.AbilityPoint : 1);

		// BuffTarget の算出
		BuffTarget bfTarget = ConvertToEffectTarget( param.Parameter.targetParam );

		// BuffType の算出
		int buffType = ConvertToEffectType( param.Parameter.targetParam, param.GetEffectVal() );

		// StructBuffInfo作成
		var info = new StructBuffInfo
		(
			actor,
			bfTarget,
			bsSource,
			buffType,
			param.ID.ToString(),
			value
		);


		// バフ情報を適用
		ApplyEffect( controlType, target, info );
	}

	/// <summary>
	/// Builds the same record as ApplyAbilityEffect but sends it with ControlType.Update to every
	/// player unit that IsTarget accepts, rather than to one given target. The identifier is the
	/// ability ID string in both methods, so Add and Update refer to the same ability. Example:
	/// GetEffectVal 0.1, isMultiplyAp true and AbilityPoint 3 give a value of 0.3; with
	/// isMultiplyAp false the value stays 0.1.
	/// </summary>
	public void UpdateAbilityEffect( int actor, IAbilityDataSet param )
	{
		// Controlの算出
		BattleBuffPlayerStore.ControlType controlType = BattleBuffPlayerStore.ControlType.Update;

		// Sourceの算出
		BuffSource bsSource = BuffSource.ABILITY;

		// BuffTarget の算出
		BuffTarget bfTarget = ConvertToEffectTarget( param.Parameter.targetParam );

		// BuffType の算出
		int buffType = ConvertToEffectType( param.Parameter.targetParam, param.GetEffectVal() );

		// 追加する値の算出
		float value = param.GetEffectVal() * (param.Parameter.isMultiplyAp ? param.AbilityPoint : 1);

		// StructBuffInfo作成
		var info = new StructBuffInfo
		(
			actor,
			bfTarget,
			bsSource,
			buffType,
			param.ID.ToString(),
			value
		);

		// すべてのプレイヤーに対して適用
		foreach( var p in gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits )
		{
			// 対象のプレイヤーであれば適用
			if( IsTarget( actor, p.EntryNumber, param.Parameter.targetPlayer ) )
			{
				// The actor recorded in the info is the ability owner, while the store receiving
				// it is the matched unit's.
				ApplyEffect( controlType, p.EntryNumber, info );
			}
		}
	}

	/// <summary>
	/// アビリティ効果対象を列挙型に変換
	/// </summary>
	/// <param name="target">アビリティ対象</param>
	/// <returns>変換結果</returns>
	private BuffTarget ConvertToEffectTarget( AbilityEffectTargetParam target )
	{
		// Any parameter not listed below stays NONE. For a NONE target, OnUpdateEffectValue raises
		// no action.
		BuffTarget buffTarget = BuffTarget.NONE;
		switch( target )
		{
			// Several ability parameters fall into each category; ConvertToEffectType then picks
			// the exact type inside it.
			case AbilityEffectTargetParam.BaseSpeedRate:
			case AbilityEffectTargetParam.BaseSpeedRateNonAdditive:
			case AbilityEffectTargetParam.DashSpeedDelta:
				buffTarget = BuffTarget.MOVE_SPEED;
				break;
			case AbilityEffectTargetParam.DashGaugeRecoveryRate:
			case AbilityEffectTargetParam.DashGaugeConsumeRate:
			case AbilityEffectTargetParam.DashGaugeRecoveryFixed:
			case AbilityEffectTargetParam.DashGaugeRecoveryPenaltyRate:
				buffTarget = BuffTarget.DASH_GAUGE;
				break;
			case AbilityEffectTargetParam.SkillGaugeRecoveryRate:
			case AbilityEffectTargetParam.SkillGaugeConsumeRate:
			case AbilityEffectTargetParam.SkillGaugeChangedFixedVal:
			case AbilityEffectTargetParam.SkillGaugeStealFixed:
				buffTarget = BuffTarget.SKILL_GAUGE;
				break;
			case AbilityEffectTargetParam.KeyPowerGainFixed:
			case AbilityEffectTargetParam.KeyPowerRate:
			case AbilityEffectTargetParam.CaptureKeyPowerRate:
			case AbilityEffectTargetParam.LoseKeyPowerRate:
			case AbilityEffectTargetParam.ChainKeyPowerRate:
			case AbilityEffectTargetParam.ChargeRate:
			case AbilityEffectTargetParam.AutoChargeKeyPower:
				buffTarget = BuffTarget.KEY_POWER;
				break;
			case AbilityEffectTargetParam.Stealth:
			case AbilityEffectTargetParam.HideMiniMap:
			case AbilityEffectTargetParam.HideNamePlate:
			case AbilityEffectTargetParam.ReviveStealthTime:
			case AbilityEffectTargetParam.SearchEnemy:
				buffTarget = BuffTarget.HIDE;
				break;
			case AbilityEffectTargetParam.StunRate:
			case AbilityEffectTargetParam.GimmickShutterStunTime:
				buffTarget = BuffTarget.STUN;
				break;
			case AbilityEffectTargetParam.JumpableOnWall:
			case AbilityEffectTargetParam.DashableInAction:
			case AbilityEffectTargetParam.GravitationalAcceleration:
			case AbilityEffectTargetParam.FallVelocityMin:
			case AbilityEffectTargetParam.ExtraShowTargetArrowTime:
				buffTarget = BuffTarget.CHARACTER_CONTROL;
				break;
			case AbilityEffectTargetParam.GimmickShutterBreak:
			case AbilityEffectTargetParam.GimmickWarpUsetimeRate:
				buffTarget = BuffTarget.GIMMICK;
				break;
			case AbilityEffectTargetParam.GetItem:
				buffTarget = BuffTarget.ITEM;
				break;
			case AbilityEffectTargetParam.ChainTime:
				buffTarget = BuffTarget.OTHER;
				break;
		}
		return buffTarget;
	}

	/// <summary>
	/// Returns the buff type as an int so it fits StructBuffInfo, and returns -1 for any parameter
	/// with no case. The case list matches the one in ConvertToEffectTarget, so each mapped
	/// parameter gets both a category and a type.
	/// </summary>
	private int ConvertToEffectType( AbilityEffectTargetParam target, float val )
	{
		int buffType = -1;
		switch( target )
		{
			case AbilityEffectTargetParam.BaseSpeedRate:
				buffType = (int)EffectSpeedUpType.COMMON_SPEED;
				break;
			case AbilityEffectTargetParam.BaseSpeedRateNonAdditive:
				buffType = (int)EffectSpeedUpType.COMMON_SPEED_NON_ADD;
				break;
			case AbilityEffectTargetParam.DashSpeedDelta:
				buffType = (int)EffectSpeedUpType.DASH_SPEED;
				break;
			case AbilityEffectTargetParam.DashGaugeConsumeRate:
				buffType = (int)EffectDashGaugeType.CONSUME_RATE;
				break;
			case AbilityEffectTargetParam.DashGaugeRecoveryRate:
				buffType = (int)EffectDashGaugeType.RECOVERY_RATE;
				break;
			case AbilityEffectTargetParam.DashGaugeRecoveryPenaltyRate:
				buffType = (int)EffectDashGaugeType.PENALTY_TIME_RATE;
				break;
			case AbilityEffectTargetParam.DashGaugeRecoveryFixed:
				buffType = (int)EffectDashGaugeType.CHANGE_FIXED_VAL;
				break;
			case AbilityEffectTargetParam.SkillGaugeConsumeRate:
				buffType = (int)EffectSkillGaugeType.CONSUME_RATE;
				break;
			case AbilityEffectTargetParam.SkillGaugeRecoveryRate:
				buffType = (int)EffectSkillGaugeType.RECOVERY_RATE;
				break;
			case AbilityEffectTargetParam.SkillGaugeChangedFixedVal:
				buffType = (int)EffectSkillGaugeType.CHANGE_FIXED_VAL;
				break;
			case AbilityEffectTargetParam.SkillGaugeStealFixed:
				buffType = (int)EffectSkillGaugeType.STEAL_FIXED_VAL;
				break;
			case AbilityEffectTargetParam.KeyPowerRate:
				buffType = (int)EffectKeyPowerType.GET_KEYPOWER_RATE;
				break;
			case AbilityEffectTargetParam.CaptureKeyPowerRate:
				buffType = (int)EffectKeyPowerType.CAPTURE_KEYPOWER_FIXED_VAL;
				break;
			case AbilityEffectTargetParam.LoseKeyPowerRate:
				buffType = (int)EffectKeyPowerType.LOST_KEYPOWER_RATE;
				break;
			case AbilityEffectTargetParam.ChainKeyPowerRate:
				buffType = (int)EffectKeyPowerType.CHAIN_KEYPOWER_RATE;
				break;
			case AbilityEffectTargetParam.KeyPowerGainFixed:
				buffType = (int)EffectKeyPowerType.CHANGE_FIXED_VAL;
				break;
			case AbilityEffectTargetParam.ChargeRate:
				buffType = (int)EffectKeyPowerType.CHARGE_SPEED_RATE;
				break;
			case AbilityEffectTargetParam.AutoChargeKeyPower:
				buffType = (int)EffectKeyPowerType.AUTO_CHARGE_KEYPOWER;
				break;
			case AbilityEffectTargetParam.Stealth:
				buffType = (int)EffectHideType.ALL_STEALTH;
				break;
			case AbilityEffectTargetParam.HideMiniMap:
				buffType = (int)EffectHideType.HIDE_MINIMAP_ICON;
				break;
			case AbilityEffectTargetParam.HideNamePlate:
				// The sign of the raw effect value picks the variant. For example, 1 gives
				// HIDE_NAME_PLATE_OUTRANGE, and 0 or -1 gives HIDE_NAME_PLATE. The callers pass
				// GetEffectVal before any AbilityPoint multiplication.
				buffType = val > 0 ? (int)EffectHideType.HIDE_NAME_PLATE_OUTRANGE : (int)EffectHideType.HIDE_NAME_PLATE;
				break;
			case AbilityEffectTargetParam.ReviveStealthTime:
				buffType = (int)EffectHideType.REVIVE_STEALTH_TIME;
				break;
			case AbilityEffectTargetParam.SearchEnemy:
				buffType = (int)EffectHideType.SEARCH_ENEMY;
				break;
			case AbilityEffectTargetParam.StunRate:
				buffType = (int)EffectStunType.STUN_TIME_RATE;
				break;
			case AbilityEffectTargetParam.GimmickShutterStunTime:
				buffType = (int)EffectStunType.ADD_STUN_TIME_SHUTTER;
				break;
			case AbilityEffectTargetParam.JumpableOnWall:
				buffType = (int)EffectCharacterControlType.JUMPABLE_ON_WALL;
				break;
			case AbilityEffectTargetParam.DashableInAction:
				buffType = (int)EffectCharacterControlType.DASHABLE_IN_ACTION;
				break;
			case AbilityEffectTargetParam.FallVelocityMin:
				buffType = (int)EffectCharacterControlType.SET_FALL_VELOCITY_MIN;
				break;
			case AbilityEffectTargetParam.GravitationalAcceleration:
				buffType = (int)EffectCharacterControlType.GRAVITATIONAL_ACCELERATION;
				break;
			case AbilityEffectTargetParam.ExtraShowTargetArrowTime:
				buffType = (int)EffectCharacterControlType.ADD_TARGET_NAVI_TIME;
				break;
			case AbilityEffectTargetParam.GimmickShutterBreak:
				buffType = (int)EffectGimmickType.SHUTTER_DAMAGE_UP;
				break;
			case AbilityEffectTargetParam.GimmickWarpUsetimeRate:
				buffType = (int)EffectGimmickType.WAIT_WARP_TIME_RATE;
				break;
			case AbilityEffectTargetParam.GetItem:
				buffType = (int)EffectItemType.GET_ITEM;
				break;
			case AbilityEffectTargetParam.ChainTime:
				buffType = (int)EffectOtherType.ADD_CHAIN_TIME;
				break;
		}
		return buffType;
	}

	/// <summary>
	/// Decides whether a unit at targetEntryNumber is affected by the actor's ability, based on the
	/// team relation the ability asks for.
	/// </summary>
	private bool IsTarget( int actorEntryNumber, int targetEntryNumber, AbilityEffectTargetPlayer targetPlayer )
	{
		// プレイヤーユニット
		var playerUnits = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits;

		// プレイヤーを探す
		var actorUnit  = playerUnits.FirstOrDefault( x => x.EntryNumber == actorEntryNumber );
		var targetUnit = playerUnits.FirstOrDefault( x => x.EntryNumber == targetEntryNumber );
		// If either entry number has no live unit, the answer is false, so the effect is applied
		// to no one.
		if( actorUnit == null || targetUnit == null )
		{
			return false;
		}

		// 指定したキャラクターが自分
		switch (targetPlayer)
		{
			// 自分
			case (AbilityEffectTargetPlayer.Myself):
				// The actor's TeamMember entry number is compared with the candidate unit's own
				// EntryNumber.
				return (actorUnit.TeamMember.EntryNumber == targetUnit.EntryNumber);
			// チーム
			case (AbilityEffectTargetPlayer.MyTeam):
				// MyTeam includes the actor, because only the teams are compared.
				return (actorUnit.TeamMember.Team == targetUnit.TeamMember.Team);
			// 味方
			case (AbilityEffectTargetPlayer.Friend):
				// Friend is MyTeam with the actor removed.
				return ((actorUnit.TeamMember.Team == targetUnit.TeamMember.Team) && 
						(actorUnit.TeamMember.EntryNumber != targetUnit.EntryNumber));
			// 敵
			case (AbilityEffectTargetPlayer.Enemy):
				// Enemy matches every unit on a different team.
				return (actorUnit.TeamMember.Team != targetUnit.TeamMember.Team);
			default:
				// Any other targetPlayer value affects no one.
				return false;
		}
	}



	/// <summary>
	/// Maps a skill ID to one or more fixed buffs on the target player, and the buff's actor is
	/// also set to target. aID becomes the activeSkillId part of the identifier, so two activations
	/// of the same skill can be told apart. Skill IDs with no case here do nothing.
	/// </summary>
	public void ApplySkillEffect( int aID, int target, SkillDataParam param, int skillLevel, bool enable )
	{
		// Controlの算出
		BattleBuffPlayerStore.ControlType controlType = enable ?
														BattleBuffPlayerStore.ControlType.Add :
														BattleBuffPlayerStore.ControlType.Remove;

		// The int skill ID is cast straight to SkillType, so the case labels must match the ID
		// values used in the skill data.
		switch( (SkillType)param.skillID )
		{
			case SkillType.ChinonAilesMaudites:
			case SkillType.HiJump:
			case SkillType.SpeedUp:
			case SkillType.KillerSliding:
			{
				// All four movement skills use the non-additive speed type, with the value read
				// from GetEffect2 at the given skill level.
				ApplySkillBuff( target, controlType, target, BuffTarget.MOVE_SPEED, (int)EffectSpeedUpType.COMMON_SPEED_NON_ADD, param.skillID, aID, param.GetEffect2( skillLevel ) );
				break;
			}
			case SkillType.DashGaugeKaifukuUp:
			{
				ApplySkillBuff( target, controlType, target, BuffTarget.DASH_GAUGE, (int)EffectDashGaugeType.RECOVERY_RATE, param.skillID, aID, param.GetEffect2( skillLevel ) );
				break;
			}
			case SkillType.ChargeMainSkillGauge:
			{
				ApplySkillBuff( target, controlType, target, BuffTarget.SKILL_GAUGE, (int)EffectSkillGaugeType.CHANGE_FIXED_VAL_MAIN_SKILL, param.skillID, aID, param.GetEffect2( skillLevel ) );
				break;
			}
			case SkillType.Camouflage:
			{
				// Camouflage adds two HIDE buffs that share one identifier and differ only in
				// type, and removal sends the same pair with Remove.
				ApplySkillBuff( target, controlType, target, BuffTarget.HIDE, (int)EffectHideType.HIDE_NAME_PLATE, param.skillID, aID, 1 );
				ApplySkillBuff( target, controlType, target, BuffTarget.HIDE, (int)EffectHideType.HIDE_MINIMAP_ICON, param.skillID, aID, 1 );
				break;
			}
			case SkillType.OniSearch:
			{
				ApplySkillBuff( target, controlType, target, BuffTarget.HIDE, (int)EffectHideType.SEARCH_ENEMY, param.skillID, aID, 1 );
				break;
			}
			case SkillType.ZoomOut:
			{
				ApplySkillBuff( target, controlType, target, BuffTarget.OTHER, (int)EffectOtherType.ZOOMOUT_CAMERA, param.skillID, aID, 1 );
				break;
			}
			case SkillType.RecoveryDashGauge:
			{
				// The dash gauge is changed by a fixed 100, whatever the skill level.
				float val = 100;
				ApplySkillBuff( target, controlType, target, BuffTarget.DASH_GAUGE, (int)EffectDashGaugeType.CHANGE_FIXED_VAL, param.skillID, aID, val );
				break;
			}
		}
	}


	/// <summary>
	/// チームに影響を与えるスキルを適用
	/// </summary>
	/// <param name="actor">効果元エントリー番号</param>
	/// <param name="target">効果先エントリー番号</param>
	/// <param name="param">スキルデータパラメータ</param>
	public void ApplySkillTeamEffect( int actor, int target, SkillDataParam param, int skillLevel, bool enable )
	{
		// Controlの算出
		BattleBuffPlayerStore.ControlType controlType = enable ?
														BattleBuffPlayerStore.ControlType.Add :
														BattleBuffPlayerStore.ControlType.Remove;

		// Only Enki has team effects. The buff goes into the target's store but records actor as
		// its source, and activeSkillId is 0, so the identifier is the skill ID followed by "0".
		if( param.skillID == (int)SkillType.Enki )
		{
			// ダッシュゲージ割合増加
			ApplySkillBuff( target, controlType, actor, BuffTarget.DASH_GAUGE, (int)EffectDashGaugeType.MAX_GAUGE_RATE, param.skillID, 0, 1 );

			// ステルス化
			ApplySkillBuff( target, controlType, actor, BuffTarget.HIDE, (int)EffectHideType.ALL_STEALTH, param.skillID, 0, 1 );

			// スタン無効化
			ApplySkillBuff( target, controlType, actor, BuffTarget.STUN, (int)EffectStunType.INVALID, param.skillID, 0, 1 );
		}
	}

	/// <summary>
	/// スキル適用
	/// </summary>
	/// <param name="targetEntryNumber">エントリー番号</param>
	private void ApplySkillBuff( int targetEntryNumber, BattleBuffPlayerStore.ControlType control, int actor, BuffTarget target, int type, int skillId, int activeSkillId, float val )
	{
		// SkillIdとActiveSkillIdで一意とする識別子を持たせる
		BuffSource bsSource = BuffSource.SKILL;
		// The identifier is the two IDs joined as text. For example, skillId 12 and activeSkillId
		// 3 give "123". Remove and Update calls must build the same string to refer to the same
		// buff.
		IBattleBuffInfo info = new  StructBuffInfo( actor, target, bsSource, type, skillId.ToString() + activeSkillId.ToString(), val );
		ApplyEffect( control, targetEntryNumber, info );
	}

	/// <summary>
	/// Applies fixed, hard-coded buff values for each item to the user, who is both the actor and
	/// the target. The identifier is the item ID string. Item types with no case here have no
	/// effect.
	/// </summary>
	public void ApplyItemEffect( int entryNumber, int itemId, bool enable )
	{
		// Controlの算出
		BattleBuffPlayerStore.ControlType controlType = enable ?
														BattleBuffPlayerStore.ControlType.Add :
														BattleBuffPlayerStore.ControlType.Remove;
		// The item ID is cast straight to ItemType, as skill IDs are cast in ApplySkillEffect.
		switch( (ItemType)itemId )
		{
			case ItemType.SpeedupShoes:
			{
				// 速度上昇
				ApplyItemBuff( entryNumber, controlType, entryNumber, BuffTarget.MOVE_SPEED, (int)EffectSpeedUpType.COMMON_SPEED, itemId, 0.2f );
				// The value 0.2 goes to the additive COMMON_SPEED type.
				break;
			}
			case ItemType.DashDrink:
			{
				// ダッシュゲージ増加
				ApplyItemBuff( entryNumber, controlType, entryNumber, BuffTarget.DASH_GAUGE, (int)EffectDashGaugeType.CHANGE_FIXED_VAL, itemId, 100 );
				break;
			}
			case ItemType.KeyPowerBox:
			{
				// キーパワー増加
				ApplyItemBuff( entryNumber, controlType, entryNumber, BuffTarget.KEY_POWER, (int)EffectKeyPowerType.CHANGE_FIXED_VAL, itemId, 30 );
				break;
			}
			case ItemType.HiJumpFeather:
			{
				// ジャンプ力上昇
				ApplyItemBuff( entryNumber, controlType, entryNumber, BuffTarget.MOVE_SPEED, (int)EffectSpeedUpType.COMMON_SPEED, itemId, 0.8f );
				// This case also uses MOVE_SPEED with COMMON_SPEED, with a value of 0.8.
				break;
			}
			case ItemType.SmokeGenerator:
			{
				// プレイヤーマークを消す
				ApplyItemBuff( entryNumber, controlType, entryNumber, BuffTarget.HIDE, (int)EffectHideType.HIDE_NAME_PLATE, itemId, 1 );
				break;
			}
			case ItemType.StealthPoncho:
			{
				// ステルス
				ApplyItemBuff( entryNumber, controlType, entryNumber, BuffTarget.HIDE, (int)EffectHideType.ALL_STEALTH, itemId, 1 );
				break;
			}
			case ItemType.MagicalStick:
			{
				// MagicalStick adds three buffs under the same item identifier: stun immunity,
				// item-effect extension and extra stealth time of 20.
				ApplyItemBuff(entryNumber, controlType, entryNumber, BuffTarget.STUN, (int) EffectStunType.INVALID, itemId, 1);

				ApplyItemBuff(entryNumber, controlType, entryNumber, BuffTarget.ITEM, (int) EffectItemType.EXTEND_ITEM_EFFECT, itemId, 1);

				ApplyItemBuff(entryNumber, controlType, entryNumber, BuffTarget.HIDE, (int) EffectHideType.ADD_STEALTH_TIME,
					itemId, 20);
				break;
			}
			case ItemType.PoisonBottle:
			{
				// スキルゲージ減少
				ApplyItemBuff( entryNumber, controlType, entryNumber, BuffTarget.SKILL_GAUGE, (int)EffectSkillGaugeType.CHANGE_FIXED_VAL, itemId, -10 );

				// キーパワー減少
				ApplyItemBuff( entryNumber, controlType, entryNumber, BuffTarget.KEY_POWER, (int)EffectKeyPowerType.CHANGE_VAL_RATE, itemId, 0.5f );
				// The poison bottle changes the skill gauge by a fixed -10 and gives the key-power
				// type CHANGE_VAL_RATE a value of 0.5.
				break;
			}
			// ここから下はスキルで対応する
			case ItemType.PortableWall:
			{
				// PortableWall has its case but adds no buff here.
				break;
			}
		}
	}

	/// <summary>
	/// Unlike ApplySkillBuff, this sends the info through the store exposed as
	/// BattleBuffEffectStore instead of calling ApplyEffect on this instance.
	/// </summary>
	private void ApplyItemBuff( int targetEntryNumber, BattleBuffPlayerStore.ControlType control, int actor, BuffTarget target, int type, int itemId, float val )
	{
		BuffSource        bsSource = BuffSource.ITEM;
		IBattleBuffDataStore buffInfoDataStore = gameMainDataStores.BattleBuffEffectStore;
		IBattleBuffInfo   info     = new StructBuffInfo( actor, target, bsSource, type, itemId.ToString(), val );
		buffInfoDataStore.ApplyEffect( control, targetEntryNumber, info );
	}

	/// <summary>
	/// エリアの効果を適用する
	/// </summary>
	/// <param name="area">エリア配置オブジェクト</param>
	/// <param name="entryNumber">エントリー番号</param>
	/// <param name="isEnter">進入時true/退場時false</param>
	public void ApplyAreaEffect( int entryNumber, IStageEffectArea area, bool isEnter )
	{
		// Stage areas use the AREA source, which makes SpeedUp areas map to the additive
		// COMMON_SPEED type.
		BuffSource bsSource = BuffSource.AREA;

		BattleBuffPlayerStore.ControlType controlType = isEnter ?
														BattleBuffPlayerStore.ControlType.Add :
														BattleBuffPlayerStore.ControlType.Remove;

		// An area type that is not mapped gives a NONE target and type -1.
		BuffTarget target = ConvertAreaTypeToEffectTarget( area.EffectType );
		int type = ConvertAreaTypeToEffectType( area.EffectType, bsSource );
		float val = ChoiceBuffVal( entryNumber, area );

		// Only AddPower areas get a vector. It is built from EffectVal and the area's forward
		// direction flattened onto the horizontal plane, and every other area sends Vector3.zero.
		Vector3 vectorVal = IsSettingVectorValue( target, type ) ?
							CalcAddPower( area.EffectVal, area.Transform.forward ) :
							Vector3.zero;
		// The actor is -1 because a stage area has no owning player. The area ID string is the
		// identifier, so leaving the area sends a Remove with the same ID.
		IBattleBuffInfo info = new StructBuffInfo( -1, target, bsSource, type, area.Id.ToString(), val, vectorVal );
		var buffInfoDataStore = gameMainDataStores.BattleBuffEffectStore;
		buffInfoDataStore.ApplyEffect( controlType, entryNumber, info );
	}

	/// <summary>
	/// エリア効果値を適切な値に変換
	/// </summary>
	/// <param name="area">エリア情報</param>
	/// <returns>チームの役割に応じて適切な値</returns>
	private float ChoiceBuffVal( int entryNumber, IStageEffectArea area )
	{
		// Picks the value for a stage area. Only SpeedUp depends on the player's role.
		float val = 0;
		if( area.EffectType == AreaEffectType.SpeedUp )
		{
			// A Getter gets EffectValueVector.x and every other role gets .y. For example, the
			// vector (0.3, 0.1) gives 0.3 to a Getter and 0.1 to anyone else. The player unit is
			// looked up by entry number.
			val = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits
								.FirstOrDefault( x => x != null && x.EntryNumber == entryNumber )
								.TeamMember.Role == Role.Getter ?
				  area.EffectValueVector.x :
				  area.EffectValueVector.y;
		}
		else
		{
			// Every non-SpeedUp area uses its single EffectVal.
			val = area.EffectVal;
		}
		return val;
	}

	/// <summary>
	/// スキル効果を適用する
	/// </summary>
	/// <param name="area">エリア配置オブジェクト</param>
	/// <param name="entryNumber">エントリー番号</param>
	/// <param name="isEnter">進入時true/退場時false</param>
	public void ApplyAreaEffect( int actor, int entryNumber, ISkillEffectArea area, bool isEnter )
	{
		// Skill areas use the SKILL source, so a SpeedUp skill area maps to the non-additive speed
		// type, and the area's owner is recorded as actor.
		BuffSource bsSource = BuffSource.SKILL;

		// Controlの算出
		BattleBuffPlayerStore.ControlType controlType = isEnter ?
														BattleBuffPlayerStore.ControlType.Add :
														BattleBuffPlayerStore.ControlType.Remove;

		// 属性の変換
		BuffTarget target = ConvertAreaTypeToEffectTarget( area.EffectType );
		// The same conversion helpers as for stage areas are used, and only the source differs.
		int type = ConvertAreaTypeToEffectType( area.EffectType, bsSource );
		// For skill areas, the value comes from EffectValues: x for a Getter or any non-SpeedUp
		// area, and y otherwise.
		float val = ChoiceBuffVal( entryNumber, area );

		// ベクトル値
		Vector3 vectorVal = IsSettingVectorValue( target, type ) ?
							CalcAddPower( area.EffectValues.x, area.Transform.forward ) :
							Vector3.zero;

		// 効果の設定
		IBattleBuffInfo info = new StructBuffInfo( actor, target, bsSource, type, area.Id.ToString(), val, vectorVal );
		var buffInfoDataStore = gameMainDataStores.BattleBuffEffectStore;
		// This is the only call in this class that passes true for allowDeplication to
		// ApplyEffect.
		buffInfoDataStore.ApplyEffect( controlType, entryNumber, info, true );
	}

	/// <summary>
	/// エリア効果値を適切な値に変換
	/// </summary>
	/// <param name="area">エリア情報</param>
	/// <returns>チームの役割に応じて適切な値</returns>
	private float ChoiceBuffVal( int entryNumber, ISkillEffectArea area )
	{
		// Same role rule as the stage-area overload, but it reads EffectValues.
		float val = 0;
		if( area.EffectType == AreaEffectType.SpeedUp )
		{
			val = gameMainDataStores.BattlePlayerUnitRoot.BattlePlayerUnits
								.FirstOrDefault( x => x != null && x.EntryNumber == entryNumber )
								.TeamMember.Role == Role.Getter ?
				  area.EffectValues.x :
				  area.EffectValues.y;
		}
		else
		{
			// A non-SpeedUp skill area always uses x as its single value.
			val = area.EffectValues.x;
		}
		return val;
	}

	/// <summary>
	/// エリア効果の列挙型から対応した属性列挙型に変換
	/// </summary>
	/// <param name="type">エリア効果の種類</param>
	/// <returns>変換した属性</returns>
	private BuffTarget ConvertAreaTypeToEffectTarget( AreaEffectType type )
	{
		// An area type that is not mapped stays NONE, and no typed action is raised for it.
		BuffTarget target = BuffTarget.NONE;
		switch( type )
		{
			case AreaEffectType.SpeedUp:
				target = BuffTarget.MOVE_SPEED;
				break;
			case AreaEffectType.CosumeDashGauge:
				target = BuffTarget.DASH_GAUGE;
				break;
			case AreaEffectType.ForceHiJump:
				target = BuffTarget.CHARACTER_CONTROL;
				break;
			case AreaEffectType.AddPower:
				target = BuffTarget.CHARACTER_ADDPOWER;
				break;
			case AreaEffectType.ForceDisplayMiniMap:
				target = BuffTarget.HIDE;
				break;
		}
		return target;
	}

	/// <summary>
	/// エリア効果列挙型から対応した属性種別型に変換
	/// </summary>
	/// <param name="type">エリア効果種別</param>
	/// <param name="source">効果元</param>
	/// <returns>属性種別エラーの場合-1</returns>
	private int ConvertAreaTypeToEffectType( AreaEffectType type, BuffSource source )
	{
		// An area type that is not mapped returns -1. The source argument matters only for
		// SpeedUp.
		int value = -1;
		switch( type )
		{
			// A stage area, with source AREA, gives the additive COMMON_SPEED type, and a skill
			// area gives COMMON_SPEED_NON_ADD.
			case AreaEffectType.SpeedUp:
				// エリアタイプを見て加算or乗算を使い分け
				value = source == BuffSource.AREA ?
						(int)EffectSpeedUpType.COMMON_SPEED :
						(int)EffectSpeedUpType.COMMON_SPEED_NON_ADD;
				break;
			case AreaEffectType.CosumeDashGauge:
				value = (int)EffectDashGaugeType.CONSUME_RATE;
				break;
			case AreaEffectType.AddPower:
				value = (int)EffectCharacterControlType.ADD_POWER;
				break;
			case AreaEffectType.ForceHiJump:
				value = (int)EffectCharacterControlType.FORCE_HIJUMP;
				break;
			case AreaEffectType.ForceDisplayMiniMap:
				value = (int)EffectHideType.DISPLAY_MINIMAP_ICON;
				break;
		}
		return value;
	}

	/// <summary>
	/// AddPower型の移動ベクトルを算出
	/// </summary>
	/// <param name="val">効果量</param>
	/// <param name="direction">方向</param>
	/// <returns>移動量</returns>
	private Vector3 CalcAddPower( float val, Vector3 direction )
	{
		// The vector is normalized first and y is zeroed afterwards, so the horizontal length
		// shrinks when the direction tilts. For example, forward (0, 0.6, 0.8) becomes (0, 0,
		// 0.8), and with val 5 the result is (0, 0, 4). A straight-up direction gives a zero
		// vector.
		Vector3 addPower = direction.normalized;
		addPower.y = 0;
		return addPower * val;
	}

	/// <summary>
	/// ベクトル値を設定するか
	/// </summary>
	/// <param name="target">バフ対象</param>
	/// <param name="buffType">バフタイプ</param>
	/// <returns>設定する場合true</returns>
	private bool IsSettingVectorValue( BuffTarget target, int buffType )
	{
		// Both checks must pass, so a vector is attached only to the AddPower combination and
		// never to other CHARACTER_ADDPOWER types.
		if( target == BuffTarget.CHARACTER_ADDPOWER && buffType == (int)EffectCharacterControlType.ADD_POWER )
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// IBattleBuffDataStoreの備わっているイベントにメゾットを入れて
	/// グループ分けしてインスタンスの方で配ろうとも考えましたが今回はここでinvokeします。
	/// </summary>
	/// <param name="target"></param>
	/// <param name="source"></param>
	/// <param name="type"></param>
	/// <param name="targetEntryNumber"></param>
	/// <param name="value"></param>
	private void OnUpdateEffectValue( BuffTarget target, BuffSource source, int type, int targetEntryNumber, float value )
	{
		// Relays a float change from a player store to the typed action for its category, casting
		// the int type back to that category's enum.
		switch( target )
		{
			case BuffTarget.MOVE_SPEED:
				OnChangeSpeedUpBuff?.Invoke( source, (EffectSpeedUpType)type, targetEntryNumber, value );
				break;
			case BuffTarget.DASH_GAUGE:
				OnChangeDashGaugeBuff?.Invoke( source, (EffectDashGaugeType)type, targetEntryNumber, value );
				break;
			case BuffTarget.SKILL_GAUGE:
				OnChangeSkillGaugeBuff?.Invoke( source, (EffectSkillGaugeType)type, targetEntryNumber, value );
				break;
			case BuffTarget.KEY_POWER:
				OnChangeKeyPowerBuff?.Invoke( source, (EffectKeyPowerType)type, targetEntryNumber, value );
				break;
			case BuffTarget.HIDE:
				OnChangeHideBuff?.Invoke( source, (EffectHideType)type, targetEntryNumber, value );
				break;
			case BuffTarget.STUN:
				OnChangeStunBuff?.Invoke( source, (EffectStunType)type, targetEntryNumber, value );
				break;
			case BuffTarget.CHARACTER_CONTROL:
				OnChangeCharacterControlBuff?.Invoke( source, (EffectCharacterControlType)type, targetEntryNumber, value );
				break;
			case BuffTarget.GIMMICK:
				OnChangeGimmickBuff?.Invoke( source, (EffectGimmickType)type, targetEntryNumber, value );
				break;
			case BuffTarget.ITEM:
				OnChangeItemBuff?.Invoke( source, (EffectItemType)type, targetEntryNumber, value );
				break;
			case BuffTarget.OTHER:
				OnChangeOtherBuff?.Invoke( source, (EffectOtherType)type, targetEntryNumber, value );
				break;
			// NONE raises nothing. CHARACTER_ADDPOWER has no case here, so float changes for it
			// are dropped, and only the Vector3 overload reports it.
			case BuffTarget.NONE:
				break;
		}
	}

	/// <summary>
	/// Vector3 changes are relayed only for CHARACTER_ADDPOWER, and every other target is ignored.
	/// </summary>
	private void OnUpdateEffectValue( BuffTarget target, BuffSource source, int type, int targetEntryNumber, Vector3 vectorVal )
	{
		// The type is cast to EffectCharacterControlType because ADD_POWER belongs to that enum.
		if( target == BuffTarget.CHARACTER_ADDPOWER )
		{
			OnChangeCharacterAddMovePower?.Invoke( source, (EffectCharacterControlType)type, targetEntryNumber, vectorVal );
		}
	}
}
