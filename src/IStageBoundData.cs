/// <summary>
/// Stage extent along X and Z.
/// </summary>
public interface IStageBoundData
{
    /// <summary>
    /// ステージのX方向の範囲
    /// </summary>
    float X { get; }

    /// <summary>
    /// ステージのZ方向の範囲
    /// </summary>
    float Z { get; }
}
