/*
 * Small integer helpers for enum member counts, modulo without division by zero, and wrapping a
 * value into a range.
 */
using System;

namespace TestModeSkeleton
{
    public static class TestModeUtility
    {
        /// <summary> 列挙型の要素数 </summary>
        public static int EnumLength<T>() where T : Enum
        {
            return Enum.GetValues(typeof(T)).Length;
        }

        /// <summary> ゼロ除算回避付きのMod </summary>
        public static int SafeMod(int n, int m)
        {
            if (m == 0) { return 0; }
            return n % m;
        }

        /// <summary> ループさせたい時に使う </summary>
        public static int Loop(int val, int min, int max)
        {
            // 常に0から考えれるようにオフセット値として機能する
            max -= min;
            val -= min;

            // Wraps into [min, max). Loop(-1, 0, 10) gets wrap 9 and returns 9, and Loop(10, 0,
            // 10) returns 0. C#'s % keeps the sign of val, hence the added max.
            var wrap = SafeMod(val, max) + max;
            return min + SafeMod(((val >= 0) ? val : wrap), max); // valは0から始めさせたい
        }
    }
}
