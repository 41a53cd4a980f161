/// <summary>
/// Item use for one player. PossessItemId is the item held. Activate is the server's notice that
/// use was confirmed, with the id the server gave to that use.
/// </summary>
public interface IPlayerItemUseCase
{
    /// <summary>
    /// アイテムを使用できるかどうか
    /// </summary>
    /// <returns></returns>
    bool CanUse();

    /// <summary>
	/// アイテムの使用処理
    /// </summary>
    void UseItem();
    
    /// <summary>
    /// 獲得しているアイテムID
    /// </summary>
    int PossessItemId { get; }

    /// <summary>
    ///  サーバー側に保持しているアイテムの使用通知がたった
    /// </summary>
    void Activate(int activatedId);
}
