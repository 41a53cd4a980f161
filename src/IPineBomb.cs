using UnityEngine;

/// <summary>
/// A placed pine bomb. Id names this bomb within the data store, and ActEntryNumber is the entry
/// number of the player who placed it.
/// </summary>
public interface IPineBomb
{
    /// <summary>
    /// 爆弾の識別ID
    /// </summary>
    int Id { get; }

    /// <summary>
    /// 誰が置いた爆弾か
    /// </summary>
    int ActEntryNumber { get; }
}
