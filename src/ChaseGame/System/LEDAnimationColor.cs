using UnityEngine;

namespace ChaseGame.System
{
    // 演出用LEDアニメーションカラー
    public enum LEDAnimationColor
    {
        /// <summary>
        /// Colour presets for effect LEDs; Demo is for the ending sequence, not a plain colour.
        /// </summary>
        Demo,           // エンディング演出用
        Rainbow,        // 虹色
        Red,            // 赤色
        Blue,           // 青色
        Green,          // 緑色
    };
}
