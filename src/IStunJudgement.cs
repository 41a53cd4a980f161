using System;
using ChaseGame;

/// <summary>
/// Stun rules. ItemStun takes a null actor for stuns caused by gimmicks. Stun applies without
/// checking immunity, and time is the stun length.
/// </summary>
public interface IStunJudgement : IDisposable
{
    /// <summary>
    /// エントリーナンバーが気絶状態異常に当たっているか判定
    /// </summary>
    /// <param name="entryNumber"></param>
    /// <returns></returns>
    bool CheckHit(int entryNumber, BattleTeamDefs.EntryTeam team);

    /// <summary>
    /// アイテムによる気絶を付与する
    /// </summary>
    /// <param name="actEntryNumber">null の場合はギミック</param>
    /// <param name="itemId">アイテムのID</param>
    /// <param name="effectEntryNumber">効果を受けるプレイヤー</param>
    void ItemStun(int? actEntryNumber, GameConstants.ItemType itemId, int effectEntryNumber);

    /// <summary>
    /// スキルによる気絶を付与する
    /// </summary>
    /// <param name="actEntryNumber"></param>
    /// <param name="entryNumber"></param>
    /// <param name="skillType"></param>
    void SkillStun(int actEntryNumber, int entryNumber, GameConstants.SkillType skillType);

    /// <summary>
    /// シャッターによる気絶を付与する
    /// </summary>
    /// <param name="actEntryNumber"></param>
    /// <param name="effectEntryNumber"></param>
    void ShutterStun(int actEntryNumber, int effectEntryNumber);

    /// <summary>
	/// アイテム、スキルの気絶効果を受けるかどうかを関係なく、
	/// とりあえず気絶するロジック
    /// </summary>
    /// <param name="actEntryNumber">気絶系のアイテム、スキルを発動させたプレイヤーエントリー番号</param>
    /// <param name="entryNumber">スタンを受けるプレイヤーエントリー番号</param>
    /// <param name="time">スタン時間</param>
	void Stun(int actEntryNumber, int entryNumber, float time);
    
    /// <summary>
	/// キーパワーの減少率を設定する
    /// </summary>
    /// <returns></returns>
    void SakasamaStunKeyReduceRate(int entryNumber, int power);
}
