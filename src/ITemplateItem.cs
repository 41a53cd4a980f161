using ChaseGame;

/// <summary>
/// Item template. An effectRate of 1 means full strength, and 0.5 halves it.
/// </summary>
public interface ITemplateItem
{
    /// <summary>
    /// Attribute flags of the item.
    /// </summary>
    GameConstants.ItemAttribute ItemAttributes { get; }
    
    /// <summary>
    /// アイテムの種類
    /// (( key: 1 , attacker:2))
    /// </summary>
    GameConstants.ItemType ItemType { get; }

    /// <summary>
    /// 専攻できる時間
    /// </summary>
    float Duration { get; }

    /// <summary>
    /// アイテムの効果内容を有効にする
    /// </summary>
    void Activate(int entryNumber, float effectRate = 1f);

    /// <summary>
    /// アイテムの効果内容を無効にする
    /// </summary>
    /// <param name="entryNumber"></param>
    void Deactivate(int entryNumber);
    
    /// <summary>
    /// エフェクト始め
    /// </summary>
    void PlayUseEffect(int entryNumber, float effectRate = 1f);
    
    /// <summary>
    /// エフェクト終わり
    /// </summary>
    void StopUseEffect(int entryNumber);
}
