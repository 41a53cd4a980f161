using System;
using ChaseGame;

/// <summary>
/// Skill state for every player, authoritative on the server and mirrored to clients through the
/// sync parameter pairs. GaugeUse empties the energy and returns the server skill parameter id,
/// which is then passed to Activate and Finish. Recovery and consume rates are given with 1 as 100
/// percent, so 0.5 means half. The Sakasama methods let tower rules override those rates. Some
/// skill stores are held here, not created on use, because building them takes a long time. In
/// OnChangeEnough and OnChangeEnableRole, false means disabled. OnPlaySkill passes the activated
/// id. The debug methods are only for testing gauges and forced skills.
/// </summary>
public interface ISkillDataStore : IDisposable
{
    /// <summary>
	/// ユーザーインプットによるスキルの状態切り替え
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <param name="input"></param>
    void OnServerInputUpdate(int entryNumber, IChaseBattleInput input);
    
    /// <summary>
	/// 経過時間とスキルの更新
    /// </summary>
    void OnServerFixedUpdate();

    /// <summary>
	/// 各エントリーナンバーにスキル情報を付与する
    /// </summary>
	void SetSkill(int entryNumber, int uniqueSkillId, int uniqueSkillLevel, int commonSkillId, int commonSkillLevel);

    /// <summary>
	/// 現在アクセスさせているスキルを更新する
    /// </summary>
    void ResetCurrentSkill(int entryNumber);

    /// <summary>
    /// スキル発動状態をクライアントに送る
    /// </summary>
    void ServerActiveSkills(int entryNumber, SkillSyncActives outSkillSyncActives);

    /// <summary>
    /// スキルの同期パラメータをクライアントに送る
    /// </summary>
    void ServerCollectSkillSyncParameters(int entryNumber, SkillSyncParameters outSkillSyncParameters);
    
    /// <summary>
    /// ServerActiveSkillsで送ったデータをクライアントが受信する
    /// </summary>
	void ClientApplyActiveSkills(int entryNumber, SkillSyncActives wsSkillSyncActives);

    /// <summary>
    /// ServerCollectSkillSyncParametersで送ったデータをクライアントが受信する
    /// </summary>
    void ClinetApplySkillSyncParameters(int entryNumber, SkillSyncParameters wsSkillSyncParameters);

    /// <summary>
	/// プレイヤーが使用可能なスキル
    /// </summary>
    GameConstants.Skill CurrentSkill(int entryNumber);

    /// <summary>
    /// プレイヤーが使用可能なスキルのパラメーターを返す
    /// </summary>
    SkillDataParam CurrentSkillParam(int entryNumber);

    /// <summary>
    /// プレイヤーが使用可能なスキルのパラメーターを返す
    /// </summary>
    SkillDataParam CommonSkillParam(int entryNumber);

    /// <summary>
    /// プレイヤーが使用可能なスキルのパラメーターを返す
    /// </summary>
    SkillDataParam UniqueSkillParam(int entryNumber);

    /// <summary>
    /// プレイヤーが使用可能なスキルのレベルを返す
    /// </summary>
    int CurrentSkillLevel(int entryNumber);

    /// <summary>
    /// プレイヤーが使用可能なスキルのレベルを返す
    /// </summary>
    int CommonSkillLevel(int entryNumber);

    /// <summary>
    /// プレイヤーが使用可能なスキルのレベルを返す
    /// </summary>
    int UniqueSkillLevel(int entryNumber);

    /// <summary>
    /// プレイヤーが使用可能なスキルのエネルギーを返す
    /// </summary>
    float CurrentSkillEnergy(int entryNumber);

    /// <summary>
	/// 指定したスキルのエネルギーが定量に達しているか判定
    /// </summary>
    bool CanGaugeUse(int entryNumber, GameConstants.Skill skill);

    /// <summary>
	/// 状態異常付与時などのスキル使用不可状態
    /// </summary>
    void NotAllowed(int entryNumber, bool canUse);


    /// <summary>
	/// エネルギーを空にする
	/// 戻り値はサーバースキルパラメーターのID
    /// </summary>
    int GaugeUse(int entryNumber);

    /// <summary>
    /// スキルを起動させる
    /// </summary>
    bool Activate(int entryNumber, int activatedId);

    /// <summary>
    /// スキルを終了
    /// </summary>
    bool Finish(int entryNumber, int activatedId, bool cancel);
    
    /// <summary>
	/// スキルデバフを解除する
    /// </summary>
    /// <param name="targetEN"></param>
    void StopSkillDebuffEffect(int targetEN);

    /// <summary>
	/// スキルゲージ回復レートを返す　１で100％
    /// </summary>
    float GetRecoveryRate(int entryNumber);

    /// <summary>
	/// スキルゲージ消費レートを返す　１で100％
    /// </summary>
    float GetConsumeRate(int entryNumber);

    /// <summary>
    /// スキルの回復率をルールが書き換えてくる
    /// </summary>
    public void SakasamaRuleChangeRecoveryRate(int entryNumber, float rate);

    /// <summary>
	/// スキルの消費率をルールが変更してくる
    /// </summary>
    void SakasamaRuleCangeConsumeRate(int entryNumber, float rate);

    /// <summary>
    /// 榎が消費エネルギーを減らして追加の使用回数
    /// </summary>
    SkillDataStoreEnki SkillEnki { get; }

    /// <summary>
    /// インスタンスを返す 管理上アイテムの生成に異様に時間が掛かるため
    /// ストアで管理する
    /// </summary>
    SkillDataStorePineBomb SkillPineBomb { get; }

    /// <summary>
    /// インスタンスを返す 管理上アイテムの生成に異様に時間が掛かるため
    /// ストアで管理する
    /// </summary>
    SkillDataStoreMiyomiChokurei SkillMiyomiChokurei { get; }

    /// <summary>
    /// インスタンスを返す 管理上アイテムの生成に異様に時間が掛かるため
    /// ストアで管理する
    /// </summary>
    SkillDataStoreMarariyaWakuwakuAlchemy SKillMarariyaWakuwakuAlchemy { get; }


    /// <summary>
    /// インスタンスを返す 管理上アイテムの生成に異様に時間が掛かるため
    /// ストアで管理する
    /// </summary>
    SkillDataStoreTsubakiInvide SkillTsubakiInvide { get; }

    /// <summary>
    /// スキルの情報が更新された時に発火させるイベント
    /// スキル使用中はスキルの発動に関わる手前のデータの最後の情報が発火
    /// 意味は 最後に確定でスキル発動した際の情報となる
    /// param1 entryNumber
    /// param2 スキルパラメーターのID
    /// param3 スキルパラメーター
    /// param 4 スキルのレベル
    /// param 5 スキルアクティブか
    /// </summary>
    Action<int, int, SkillDataParam, int, bool> OnChange { get; set; }
    
    /// <summary>
    /// スキルの情報が更新された時に発火させるイベント
    /// スキル使用中はスキルの発動に関わる手前のデータの最後の情報が発火
    /// 意味は 最後に確定でスキル発動した際の情報となる
    /// param1 entryNumber
    /// param2 スキルパラメーターのID
    /// param3 スキルパラメーター teameffect=1
    /// param 4 スキルのレベル
    /// param 5 スキルアクティフか
    /// </summary>
    Action<int, int, SkillDataParam, int, bool> OnChangeTeamEffect { get; set; }

    /// <summary>
    /// スキルの情報が更新された時に発火させるイベント
    /// param1 entryNumber
    /// param2 スキル名
    /// </summary>
    Action<int, GameConstants.Skill> OnChangeSkill { get; set; }
    
    /// <summary>
    /// スキルの情報が更新された時に発火させるイベント
    /// param1 entryNumber
    /// param2 disable=false
    /// param3 enough=true
    /// </summary>
    Action<int, bool, bool> OnChangeEnough { get; set; }

    /// <summary>
    /// スキルの情報が更新された時に発火させるイベント
    /// param1 entryNumber
    /// param2 disable=false
    /// param3 enableRole=true
    /// </summary>
    Action<int, bool, bool> OnChangeEnableRole { get; set; }
    
    /// <summary>
    /// スキルの情報が更新された時に発火させるイベント
    /// param1 entryNumber
    /// param2 gaugeMax
    /// param3 gauge
    /// param4 isSc
    /// </summary>
    Action<int, float, float, bool> OnChangeGauge { get; set; }

    /// <summary>
    /// スキルが使用されたら使用したスキルの番号を返す
    /// param1 entryNumber
    /// param2 強発動させたスキルのID (Idが使用されたらactiveとする)
    /// </summary>
    Action<int, int> OnPlaySkill { get; set; }
    
    /// <summary>
	/// スキルを被弾した
    /// </summary>
    /// <returns></returns>
    Action<int> OnSuffer { get; set; }

    /// <summary>
    /// デバック用コマンド
    /// スキルのゲージのMAXを引き上げて 増加速度を上げる
    /// </summary>
    void ServerDebugSkillGaugeSpeedUp();
    
    /// <summary>
    /// デバック用コマンド
    /// スキルのゲージのMAXを引き上げて 増加速度を上げる
    /// </summary>
    void ServerDebugSkillGaugeFullCharge();

    /// <summary>
    /// デバック用コマンド
    /// スキルを発動させる
    /// </summary>
    /// <param name="actEntryNumber"></param>
    /// <param name="playerSkill"></param>
    /// <param name="type"></param>
    /// <param name="enable"></param>
    void SeverDebugPlaySKill(int actEntryNumber, IPlayerSkill playerSkill, GameConstants.SkillType type, bool enable = true);
}
