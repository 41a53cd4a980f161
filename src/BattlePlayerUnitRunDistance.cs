/// <summary>
/// Holds a player's total moved distance and warp count as plain settable values.
/// </summary>
public class BattlePlayerUnitRunDistance
{
    /// <summary>総移動距離</summary>
    public int Distance { get; set; }

    /// <summary>ワープの数</summary>
    public int WarpCount { get; set; }
}
