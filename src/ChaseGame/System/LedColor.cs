/// <summary>
/// LEDアニメーションの色
/// </summary>
namespace ChaseGame.System
{
    /// <summary>
    /// Order must match the LED colour order in the .cfx data; reordering swaps colours.
    /// </summary>
    public enum LedColor
    {
        // ※.cfxのLED色情報とデフォルトLEDの色情報を同じ並びにしておく
        Red = 0,
        Green,
        Blue,
        /// <summary>
        /// Max equals the colour channel count, three.
        /// </summary>
        Max,
    };
}
