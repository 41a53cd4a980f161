/*
 * Shared base for the coin-setting screens: it fixes the title and offers converters that turn
 * stored integers into display text.
 */
using System;
using System.Linq;
using UnityEngine;

namespace TestModeSkeleton
{
    public class VirtualCoinBase : TestModeBase
    {
        protected sealed override string TitleName => "<l>VIRTUAL COIN</l>";

        /// <summary>
        /// Stored in tenths, so 125 formats as "12.5%".
        /// </summary>
        protected static readonly Converter<int, string> ToBasicRateString = (n) => $"{n / 10f:0.0}%";
        /// <summary>
        /// Values 0 to 2 map to the three labels; any other value, negative ones included, falls
        /// back to its number as text.
        /// </summary>
        protected static readonly Converter<int, string> ToBalanceOfCreditString = (n) => new string[] { "NORMAL", "IMBALANCE", "MORE IMBALANCE" }.ElementAtOrDefault(n) ?? n.ToString();
        /// <summary>
        /// Keeps the tag markup so the text can pass through localized text setters.
        /// </summary>
        protected static readonly Converter<int, string> ToServiceLimitString = (n) => $"{n} <l>PLAY FOR EACH DAY</l>";
    }
}
