using System;
/// <summary>
/// Multiplied speed buffs for every player. OnFixedUpdate refreshes them using the dash gauge and
/// team store. The Sakasama rule rate overrides the skill buff value.
/// </summary>
public interface ISpeedrateMultiplayUpJudgement : IDisposable
{
    /// <summary>
    /// 移動速度の減算値
    /// </summary>
    /// <returns></returns>
    float Value(int entryNumber);

    /// <summary>
    /// 毎フレーム更新させたい場合実行
    /// </summary>
    /// <param name="dg"></param>
    /// <param name="iBTS"></param>
    void OnFixedUpdate(IDashGauge dg, IBattleTeamStore iBTS);

    /// <summary>
    /// 外部から受け取っているスキルの効果値を有効にする
    /// </summary>
    UnitSpeedBuffValues GetUnitSpeedBuffValues(int entryNumber);
    
    /// <summary>
    /// 移動モーションにEenableSkillId 有効スキル毎のモーション Id を伝える
    /// </summary>
    Action<int, float> OnChangeTeamBuffEffect { get; set; }
    
    /// <summary>
    /// 自分だけのスキル倍率上昇をする
    /// </summary>
    void ChangeDebugSpeedUpMyself(bool enable);

    /// <summary>
	/// ルールが入ったスキルの効果を上書きするために値を受け取る
    /// </summary>
    void SakasamaRuleUnitSpeedBuffRate(int entryNumber, float rate);
}
