/*
 * Easing curve kinds: Linear at zero, then In, Out and InOut for sine through quintic, ending at
 * fifteen.
 */
using UnityEngine;

namespace Katana
{
    /// <summary>
    /// イージングの種類
    /// </summary>
    public enum Ease
    {
        Linear,

        SineIn,
        SineOut,
        SineInOut,

        QuadraticIn,
        QuadraticOut,
        QuadraticInOut,

        CubicIn,
        CubicOut,
        CubicInOut,

        QuarticIn,
        QuarticOut,
        QuarticInOut,

        QuinticIn,
        QuinticOut,
        QuinticInOut,
    }
}
