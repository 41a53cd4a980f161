using ChaseGame;
using UnityEngine;

/// <summary>
/// Battle item object that the server and clients share. Init comes first, then Activate and
/// Deactivate move it along its sequence.
/// </summary>
public interface ISyncBattleItemObject
{
    /// <summary>
    /// 起動時の統合のための初期化
    /// </summary>
    void Init(IGameMainDataStores iGMDS);

    /// <summary>
    /// 使用可能状態になるようシーケンスを進める
    /// </summary>
    void Activate(int actEntryNum, GameConstants.ItemType itemType);

    /// <summary>
    /// 使用不可状態になるようシーケンスを進める
    /// </summary>
    void Deactivate(GameConstants.ItemType itemType, int itemId);
}
