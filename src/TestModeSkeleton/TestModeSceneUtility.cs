/*
 * Static helpers for test-mode screens. They build rich-text clock, date and time-range strings
 * with optional per-field colours, and scale a held-button step from the repeat time reported by
 * TestModeInput. They also write bookkeeping values into the Text components named objectName
 * under a GameObject, by position in the input.
 */
using CYNEBEX;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TestModeSkeleton
{
    /// <summary>
    /// TestModeシーンで使いそうなビューユーティリティ
    /// </summary>
    public class TestModeSceneUtility : MonoBehaviour
    {
        /// <summary>
        /// Negative values become a red dash, others their decimal text: -1 gives the dash, 42
        /// gives "42".
        /// </summary>
        public static readonly Converter<int, string> BookKeepingTextConverter = (int v) => v < 0 ? "<color=red>-</color>" : $"{v}";

        /// <summary>
        /// 時刻文字列生成（"HH:mm:ss"）
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static string ToTimeString(DateTime dateTime, Color hour, Color min, Color sec)
        {
            // Each field gets its own colour tag built from the RGBA hex of its colour, so the
            // fields can be tinted separately.
            var sb = new StringBuilder();
            sb.Append($"<color=#{ColorUtility.ToHtmlStringRGBA(hour)}>{dateTime:HH}</color>");
            sb.Append(":");
            sb.Append($"<color=#{ColorUtility.ToHtmlStringRGBA(min)}>{dateTime:mm}</color>");
            sb.Append(":");
            sb.Append($"<color=#{ColorUtility.ToHtmlStringRGBA(sec)}>{dateTime:ss}</color>");

            return sb.ToString();
        }
        /// <summary>
        /// 時刻文字列生成（"HH:mm:ss"）
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        public static string ToTimeString(DateTime dateTime) => ToTimeString(dateTime, Color.white, Color.white, Color.white);
        /// <summary>
        /// 時刻文字列生成（"yyyy-MM-dd (ddd)"）
        /// </summary>
        /// <param name="dateTime"></param>
        /// <returns></returns>
        /// <remarks>曜日はテストモードの言語で出力</remarks>
        public static string ToDateString(DateTime dateTime)
        {
            // Only the weekday depends on this culture: Japanese gives ja-JP, any other test-mode
            // language gives en-US.
            var ci = CultureInfo.CreateSpecificCulture(CabinetManager.Lang.Data.TestModeLanguage == CabinetDef.LanguageOptionsDef.TestMode.Japanese ? "ja-JP" : "en-US");
            return $"{dateTime:yyyy}-{dateTime:MM}-{dateTime:dd} ({dateTime.ToString("ddd", ci)})";
        }

        /// <summary>
        /// 時間帯文字列生成（"hh:mm～hh:mm"）
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static string ToTimeRangeString(TimeSpan start, TimeSpan end, Color hourStart, Color minStart, Color hourEnd, Color minEnd)
        {
            var sb = new StringBuilder();
            // TimeSpan "hh" is the hours part, 0–23; whole days are dropped.
            sb.Append($"<color=#{ColorUtility.ToHtmlStringRGBA(hourStart)}>{start:hh}</color>");
            sb.Append(":");
            sb.Append($"<color=#{ColorUtility.ToHtmlStringRGBA(minStart)}>{start:mm}</color>");
            // When start is not before end, such as 22:00 and 02:00, the marker 翌 is placed before
            // the end time to show it falls on the next day. Equal times also get it.
            sb.Append("～" + (start >= end ? "翌" : ""));
            sb.Append($"<color=#{ColorUtility.ToHtmlStringRGBA(hourEnd)}>{end:hh}</color>");
            sb.Append(":");
            sb.Append($"<color=#{ColorUtility.ToHtmlStringRGBA(minEnd)}>{end:mm}</color>");
            return sb.ToString();
        }
        /// <summary>
        /// 時間帯文字列生成（"hh:mm～hh:mm"）
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static string ToTimeRangeString(TimeSpan start, TimeSpan end) => ToTimeRangeString(start, end, Color.white, Color.white, Color.white, Color.white);

        /// <summary>
        /// ボタン長押し中の加減算分の数値
        /// </summary>
        /// <param name="checkKeys"></param>
        /// <param name="rate"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static int GetDeltaInButtonHolding(IEnumerable<TestModeInput.Key> checkKeys, float rate = 50f, int min = 1, int max = 500)
        {
            // Uses the longest repeat time of the listed keys. An empty key list makes Max throw
            // InvalidOperationException.
            var sec = checkKeys.Select(k => SingletonBehaviour<TestModeInput>.Instance.GetSecAfterRepeat(k)).Max();

            // Result is rate × seconds, truncated and clamped: with the defaults, 0.3 s gives 15,
            // 0 s gives 1, and 20 s gives 1000, capped at 500.
            return Mathf.Clamp((int)(rate * sec), min, max);
        }

        /// <summary>
        /// ブックキーピング値をテキストに設定する
        /// </summary>
        public static void SetBookKeepingText(IEnumerable<string> input, GameObject gameObject, string objectName = "Value")
        {
            var index = 0;
            // Texts are paired with input by order of discovery. A Text with no matching input
            // shows a red "?".
            foreach (var item in TestModeExtensions.TestModeGameObjectExtensions.FindChildComponentsRecursively<Text>(gameObject, objectName))
            {
                TestModeExtensions.TestModeUITextExtensions.SetLocalizedText(item, input.ElementAtOrDefault(index++) ?? "<color=red>?</color>");
            }

            // After the loop, index equals the number of Texts found, so any mismatch with the
            // input count is only logged, not thrown.
            if (index != input.Count())
            {
                CYNEBEX.Logger.Log($"Textコンポーネントの数({index})と{nameof(input)}の要素数({input.Count()})が一致していません");
            }
        }

        /// <summary>
        /// ブックキーピング値をテキストに設定する
        /// </summary>
        public static void SetBookKeepingText(IEnumerable<int> input, GameObject gameObject, string objectName = "Value")
        {
            // Each int goes through BookKeepingTextConverter first, so negatives show as a red
            // dash.
            SetBookKeepingText(input.Select(n => BookKeepingTextConverter(n)), gameObject, objectName);
        }
    }
}
