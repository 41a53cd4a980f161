/// <summary>
/// Item with its own end condition.
/// </summary>
public interface ITemplateItemWithFinish : ITemplateItem
{
	/// <summary>
	/// True once the item's effect has ended for that player.
	/// </summary>
	bool IsFinish(int entryNumber);

    /// <summary>
    /// セットアイテムの効果内容を更新する
    /// </summary>
    void Update(int entryNumber);
    
    /// <summary>
    /// アイテムの中止処理
    /// isBattleOverはバトル終了後のプロセスかどうか判定する変数
    /// </summary>
    void Finish(int entryNumber, bool isBattleOver);
}
