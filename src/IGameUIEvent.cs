using UnityEngine;
using ChaseGame;
using System.Collections.Generic;
using System;

// ゲーム中、バトルフェーズ中しか現れないはず（チュートリアルやリザルト画面ではNG）
public interface IGameUIEvent : IDisposable
{
	#region Initialize & Cleanup
    /// <summary>
    /// UI events for the battle scene only, not the tutorial or result screen; handlers are
    /// assigned and cleared through these properties.
    /// </summary>
    Action InitializeVoid { get; set; }
    Action FinalizeVoid { get; set; }
	/// <summary>
	/// Raised once per character, carrying its server id, user id, player id, name, title data,
	/// role and entry number.
	/// </summary>
	Action<int/*serverID*/, int/*userID*/, int/*playerID*/, string/*playerName*/, ShogoParam/*shogoParam*/, GameConstants.Role/*roleENum*/, int/*entryNumber*/> InitializeCharacters { get; set; }
	Action<int/*serverID*/> InitializeMyCharacter { get; set; }
	/// <summary>
	/// Details for the local player; the two int lists are passed through as given.
	/// </summary>
	Action<int, int, string, string, string, string, List<int>, List<int>> InitializeMyPlayerDetail { get; set; }	// 自分のプレイヤー情報
	Action OnUiEnter { get; set; }
	#endregion

	#region Role
	Action<GameConstants.Role> OnChangeRoleStart { get; set; }
	/// <summary>
	/// The int is passed along with the new role.
	/// </summary>
	Action<GameConstants.Role, int> OnChangeRole { get; set; }
	Action<GameConstants.Role> OnChangeRoleEnd { get; set; }
    Action<GameConstants.Role> OnChangeRoleFinished { get; set; }
	#endregion

	#region Score & Time
	Action<int> OnTimerChange { get; set; }
	/// <summary>
	/// Two ints per score change.
	/// </summary>
	Action<int, int> OnScoreChange { get; set; }
	Action<int, int> OnScoreChangePlayer { get; set; }
	Action<int, int> OnKeyPowerChangePlayer { get; set; }
	#endregion

    #region Skill
    Action<int/*entryNumber*/> OnSkillActivate { get; set; }
    /// <summary>
    /// The level runs from 0 to 4, as noted on the parameter.
    /// </summary>
    Action<int/*entryNumer*/,string/*characterName*/,int/*lvl(0～4)*/, bool/*isCtrl*/, bool/*isUniq*/,int/*skillId*/> PlaySkillCutIn { get; set; }
    Action<GameConstants.Skill/*skill(ユニーク or 一般)*/> OnSkillChange { get; set; }
	#endregion

	#region Item
	Action<int/*entryNumber*/,int/*itemId*/> OnPlayerGetItem {get;set;}
	#endregion

	#region SkillPanel
	Action<bool/*ctrl*/, bool/*uniq*/> SetSkillEnable { get; set; }
	/// <summary>
	/// Two flags per update, in the same order as SetSkillEnable.
	/// </summary>
	Action<bool, bool> SetSkillEnough { get; set; }
	/// <summary>
	/// Gauge values come in uniq, then ctrl order, which is the reverse of SetSkillEnable.
	/// </summary>
	Action<float/*uniq*/, float/*ctrl*/> SetSkillGauge { get; set; }
	#endregion

	#region Fever
	Action<GameConstants.Role> OnFeverEnable { get; set; }
	#endregion

	#region CheckPoint
	Action<int> PlayCheckPointBalloon { get; set; }
	/// <summary>
	/// Passes the checkpoint count and the sum of points.
	/// </summary>
	Action<int/*checkPointCount*/, int/*pointSum*/> OnCheckPointChanged { get; set; }
	/// <summary>
	/// Passes the spawn count, the invincible flag and the player entry number.
	/// </summary>
	Action<int/*spawnCount*/, bool/*isInvincible*/, int/*entryNumber*/> OnCheckPointStatusChanged { get; set; }
	#endregion

	#region Down
	Action<int/*entryNumber*/> OnDown { get; set; }
	#endregion

	#region Gekiha
	/// <summary>
	/// Passes the entry number, the name and the number of pairs defeated.
	/// </summary>
	Action<int/*entryNumber*/, string/*name*/, int/*激破ペア数*/> OnGekihaOwn { get; set; }
	/// <summary>
	/// 概要※エフェクトはUI側で処理
	/// その他プレイヤーの激破情報取得
	/// </summary>
	/// <param name="isOtherTeam">激破者（プレイヤー）が他方チーム</param>
	/// <param name="entryNumber">激破を喰らったプレイヤーの番号</param>
	/// <param name="entryNumber">激破を喰らった人の脱落したペア数</param>
	/// <param name="name">激破者の名前</param>
	/// <param name="score">激破追加点数</param>
	/// <param name="allScore">持ち点の合計</param>
	/// <param name="title">激破者の称号</param>
	/// <param name="gekihaNum">激破発生回数</param>
	Action<bool/*isOtherTeam*/, int/*playerEntryNum*/, int/*downPlayerEntryNum*/, string/*name*/, int/*score*/, int/*allScore*/, string/*title*/, int/*gekihaNum*/> OnGekihaOther { get; set; }

	/// <summary>
	/// 概要※エフェクトはUI側で処理
	/// プレイヤーのペア脱落情報取得（演出は別のイベントを通すため処理無し）
	/// </summary>
	/// <param name="entryNumber">ダウンしたプレイヤーの番号</param>
	/// <param name="entryNumber">現在脱落しているペアの数</param>
	/// <param name="entryNumber">リスポーンにいる人数</param>
	Action<int/*playerEntryNum*/, int/*downPair*/, int/*respawnNum*/> OnDownPlayer { get; set; }
	/// <summary>
	/// プレイヤーがリスポーンし、ダウン表記を元に戻すためのイベント
	/// </summary>
	/// <param name="playerEntryNum">プレイヤーの番号</param>
	Action<int/*playerEntryNum*/> OnResetDownPlayer { get; set; }
	#endregion

	#region Chat
	/// <summary>
	/// The chat index selects the phrase chosen for that player.
	/// </summary>
	Action<int/*playerEntryNum*/, int/*chatIndex*/> OnChatReceived {get;set;}
	#endregion

	#region Buff
	/// <summary>
	/// 使用中持ち物効果のアイコンのみの設定
	/// </summary>
	Action<int/*playerEntryNum*/, List<Sprite>> OnBuffChange { get; set; }
	#endregion

	#region GameStart
	Action OnGameStartReady { get; set; }
	/// <summary>
	/// バトル開始表示
	/// </summary>
	Action OnGameStartGo { get; set; }
	Action<GameConstants.Role> OnRoleChangeStartReady { get; set; }
	/// <summary>
	/// ロール変更開始表示
	/// </summary>
	Action<GameConstants.Role> OnRoleChangeStartGo { get; set; }
	/// <summary>
	/// The stage id is passed as a string.
	/// </summary>
	Action<string/*stageId*/> PlayStageName { get; set; }
	#endregion

	#region GameEnd
	Action<GameConstants.WINTYPE> OnGoalCutScene { get; set; }
	Action OnIntoOverTime { get; set; }
	Action<GameConstants.Role> OnFailedOverTime { get; set; }
	Action OnIntoSuddenDeath { get; set; }
	/// <summary>
	/// Gives both the win type and the settle type.
	/// </summary>
	Action<GameConstants.WINTYPE, GameConstants.SETTLETYPE> OnGameEnd { get; set; }
	#endregion

	#region MiniMap
	Action<float/*size*/, Vector3/*center*/> InitStageStatus { get; set; }
	Action<Transform/*transform*/> InitChargePointMiniMap { get; set; }
	Action<int/*index*/, bool/*hold*/> SetChargePointMiniMapMode { get; set; }
	/// <summary>
	/// The player id here is used to find the same icon later.
	/// </summary>
	Action<Transform/*transform*/, bool/*isHuman*/, bool/*isLocal*/, int/*playerId*/> InitPlayerMiniMap { get; set; }
	Action<int/*playerId*/, bool/*visible*/> SetPlayerMiniMapIconVisible { get; set; }
	/// <summary>
	/// Passes both the minimap icon transform and the sensor icon transform for the player.
	/// </summary>
	Action<int/*playerId*/, Transform/*miniMapIconTransform*/, Transform/*sensorIconTransform*/> SetPlayerPositionMiniMap { get; set; }
	#endregion

	#region エスケープ
	Action<bool> OnRecoveryEnable { get; set; }
	Action OnRecoveryStart { get; set; }
	/// <summary>
	/// Progress value for recovery; its range is set by whoever sends it.
	/// </summary>
	Action<float> OnRecoveryProgress { get; set; }
	Action<int> OnRecoveryEnd { get; set; }
	/// <summary>
	/// Two ints for each player recovery.
	/// </summary>
	Action<int, int> OnRecoveryPlayer { get; set; }
	Action<bool> OnTargetNear { get; set; }
	Action<bool> OnDanger { get; set; }
	#endregion

	#region さだこ
	Action OnStartSadakoEffect { get; set; }
	Action OnEndSadakoEffect { get; set; }
	Action<float> SetSadakoEffectAlpha { get; set; }
	/// <summary>
	/// A query, not an event; it maps a player id to the id used by the player info display.
	/// </summary>
	int GetPlayerInfoId(int playerId);
	#endregion

	#region 逆さまルール
    /// <summary>
    /// Passes the entry number, a rate and the new rule status.
    /// </summary>
    Action<int, float, ISakasamaDataStore.RULE_STATUS> OnChangeSakasamaRuleStatus { get; set; }
    #endregion

	#region バトルインフォ
	Action<GameConstants.SkillType> OnStartInfoPressButton { get; set; }
	Action<GameConstants.SkillType> OnEndInfoPressButton { get; set; }
	#endregion

	#region プレイヤーの特殊状態
	/// <summary>
	/// プレイヤー特殊状態発動
	/// </summary>
	Action<int/*entryNumber*/, GameConstants.Role, SpecialEffect, string> OnPlayerSpecialEffect { get; set; }
	#endregion
}
