/// <summary>
/// Speed rate components for a player. The non-multiplied rates give the strongest and weakest
/// slowdown, and the getter's minimum starts at 1.0. MultiplyDownRate is measured as a difference
/// from a centre of 1.0; for example, 0.8 means 0.2 below the centre.
/// </summary>
public interface IPlayerSpeedRate
{
    /// <summary>
    /// 移動速度切り替えに使用
    /// 乗算非乗算の両方を反映させたプレイヤーが発揮する減速の最大割合
    /// </summary>
    float NonMultiplyRateMax { get; }

    /// <summary>
    /// 移動速度切り替えに使用
    /// 乗算非乗算の両方を反映させたプレイヤーが発揮する減速の最小(逃げプレイヤーの初期値1.0f)
    /// </summary>
    float NonMultiplyRateMin { get; }

    /// <summary>
    /// 移動速度切り替えに使用
    /// 乗算の移動速度アップの割合（スキルによるもの）
    /// </summary>
    float MultiplyUpRate { get; }

    /// <summary>
    /// 移動速度切り替えに使用
    /// 乗算の移動速度ダウンの割合 中央値からの差分を基準に算出
    /// 中央値は1.0f
    /// </summary>
    float MultiplyDownRate { get; }
    
    /// <summary>
    /// エリアの効果による影響を受けているパーセンテージ
    /// </summary>
    float SpeedRateByAreaEffect { get; }
}
