/// <summary>
/// LEDのアニメーション種別
/// </summary>
namespace ChaseGame.System
{
    /// <summary>
    /// WaveToLeft is pinned at 0 so values double as indices.
    /// </summary>
    public enum LedAnimation
    {
        WaveToLeft = 0,        // 移動（左）
        WaveToRight,           // 移動（右）
        WaveIn,                // 移動（内）
        WaveOut,               // 移動（外）
        WaveToUp,              // 移動（上）
        WaveToDown,            // 移動（下）
        AllLit,                // 全点灯
        AllRainbow,            // 虹色点灯
        /// <summary>
        /// Max counts the animations; keep it last.
        /// </summary>
        Max,
    };
}
