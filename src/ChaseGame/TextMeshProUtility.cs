/*
 * Extension helpers for TextMeshProUGUI labels and their strings. The fitting methods compare the
 * text's preferred size with a limit: on overflow they widen or heighten the rect to the full
 * preferred size and shrink localScale so the visible size equals the limit, otherwise they set
 * the size to the limit at scale 1. Because they read preferredWidth and preferredHeight, the text
 * has to be assigned first, which the SetText helpers do. The string helpers turn ASCII digits and
 * letters into full-width forms while leaving rich text tags alone, strip tags, or shrink the
 * digits after a decimal point.
 */
using System;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine;
using TMPro;

namespace ChaseGame
{
    public static class TextMeshProUtility
    {
        public static void AdjustWidth(this TextMeshProUGUI item, float maxWidth)
        {
            // Uses the item's own rectTransform as the target.
            AdjustWidth(item, item.rectTransform, maxWidth);
        }

        public static void SetTextAdjust(this TextMeshProUGUI item, string text,float width) {
            // Text is assigned before fitting because the fit reads preferredWidth, which depends
            // on the current text.
            item.text = text;
            AdjustWidth(item, item.rectTransform, width);
        }


        public static void SetTextAdjustSize(this TextMeshProUGUI item, string text)
        {
            item.text = text;
            // Limits are the current on-screen size, sizeDelta times localScale, so a label shrunk
            // earlier keeps its visible footprint; e.g. sizeDelta.x 200 at scale 0.5 gives a width
            // limit of 100.
            AdjustSize(item, item.rectTransform, item.rectTransform.sizeDelta.x * item.rectTransform.localScale.x, item.rectTransform.sizeDelta.y * item.rectTransform.localScale.y);
        }


        /// <summary>
        /// 指定の範囲内に収まるように文字列を縮小する
        /// </summary>
        /// <param name="item">TetxMeshProが乗っているUIコンポーネント</param>
        /// <param name="trans">TextMeshProのTransformを直接指定する場合(見た目に影響のないダミーオブジェクトなどにコンポーネントがついているとうまくでないらしい)</param>
        /// <param name="maxWidth">表示を許す幅を指定する（0を指定すると現存するwidthに合わせて親読みしてくれる）</param>
        public static void AdjustWidth(this TextMeshProUGUI item, RectTransform trans, float maxWidth)
        {
            // 横幅の自動調整
            var rt = trans == null ? item.rectTransform : trans;
            // A maxWidth of 0 means the current sizeDelta.x, read from the item's own
            // rectTransform rather than from trans.
            float adjustWidth = maxWidth == 0f ? item.rectTransform.sizeDelta.x : maxWidth;
            float width = item.preferredWidth;
            if (width > adjustWidth)
            {
                // Overflow trace: preferred 300, limit 200 gives sizeDelta.x 300 and scale.x about
                // 0.667, so the label shows 200 wide with no wrapping.
                float scaleX = adjustWidth / width;
                // sizeDelta and localScale are struct properties, so each is copied, changed and
                // assigned back.
                var wkSize = rt.sizeDelta;
                wkSize.x = width;
                rt.sizeDelta = wkSize;
                var wkScale = rt.localScale;
                wkScale.x = scaleX;
                rt.localScale = wkScale;
            }
            else
            {
                // The text fits: width becomes the limit and scale returns to 1, undoing any
                // shrink left by an earlier longer text.
                var wkSize = rt.sizeDelta;
                wkSize.x = adjustWidth;
                rt.sizeDelta = wkSize;
                var wkScale = rt.localScale;
                wkScale.x = 1.0f;
                rt.localScale = wkScale;
            }
        }


        /// <summary>
        /// 指定の範囲内に収まるように文字列を縮小する
        /// </summary>
        /// <param name="item">TetxMeshProが乗っているUIコンポーネント</param>
        /// <param name="trans">TextMeshProのTransformを直接指定する場合(見た目に影響のないダミーオブジェクトなどにコンポーネントがついているとうまくでないらしい)</param>
        /// <param name="maxWidth">表示を許す幅を指定する（0を指定すると現存するwidthに合わせて親読みしてくれる）</param>
        /// <param name="maxHeight">表示を許す縦幅を指定する（0を指定すると現存するheightに合わせて親読みしてくれる）</param>
        public static void AdjustSize(this TextMeshProUGUI item, RectTransform trans, float maxWidth, float maxHeight)
        {
            // 横幅の自動調整
            var rt = trans == null ? item.rectTransform : trans;
            // Zero limits fall back to the item's current sizeDelta on that axis.
            float adjustWidth = maxWidth == 0f ? item.rectTransform.sizeDelta.x : maxWidth;
            float adjustHeight = maxHeight == 0f ? item.rectTransform.sizeDelta.y : maxHeight;
            float width = item.preferredWidth;
            if (width > adjustWidth)
            {
                float scaleX = adjustWidth / width;
                var wkSize = rt.sizeDelta;
                wkSize.x = width;
                rt.sizeDelta = wkSize;
                var wkScale = rt.localScale;
                wkScale.x = scaleX;
                rt.localScale = wkScale;
            }
            else
            {
                var wkSize = rt.sizeDelta;
                wkSize.x = adjustWidth;
                rt.sizeDelta = wkSize;
                var wkScale = rt.localScale;
                wkScale.x = 1.0f;
                rt.localScale = wkScale;
            }
            // 縦幅の自動調整
            float height = item.preferredHeight;
            // Height is fitted independently of width, so the X and Y scales can differ.
            if (height > adjustHeight)
            {
                float scaleY = adjustHeight / height;
                var wkSize = rt.sizeDelta;
                wkSize.y = height;
                rt.sizeDelta = wkSize;
                var wkScale = rt.localScale;
                wkScale.y = scaleY;
                rt.localScale = wkScale;
            }
            else
            {
                var wkSize = rt.sizeDelta;
                wkSize.y = adjustHeight;
                rt.sizeDelta = wkSize;
                var wkScale = rt.localScale;
                wkScale.y = 1.0f;
                rt.localScale = wkScale;
            }
        }

        //全角対応 ---------------------------------------------_
        public static string ConvertFullWidthChar(this string target)
        {
            // The tag alternative is tried first at each position, so any span from < to the next
            // > is one match and is returned untouched; otherwise runs of digits, lowercase or
            // uppercase ASCII letters are matched.
            return Regex.Replace(target, @"(?<tag><[^>]*>)|(?<num>[0-9]+)|(?<small>[a-z]+)|(?<big>[A-Z]+)", ReplaceFullWidthChars);
        }
        private static string ReplaceFullWidthChars(Match m)
        {
            // rich text用タグは無視
            if (!m.Groups["tag"].Success)
            {
                if (m.Groups["num"].Success)
                {
                    // Each char is shifted by the distance between its full-width and ASCII forms,
                    // e.g. '7' becomes '７'; the letter branches use the same offset approach.
                    return new string(m.Value.Select(c => (char)(c + '０' - '0')).ToArray());
                }
                else if (m.Groups["small"].Success)
                {
                    return new string(m.Value.Select(c => (char)(c + 'ａ' - 'a')).ToArray());
                }
                else if (m.Groups["big"].Success)
                {
                    return new string(m.Value.Select(c => (char)(c + 'Ａ' - 'A')).ToArray());
                }
            }

            // Tags come back with their original text.
            return m.Value;
        }


        private static string ReplaceDeleteTag(Match m)
        {
            // rich text用タグは削除
            if (m.Groups["tag"].Success) { return ""; }
            return m.Value;
        }
        public static string ConvertDeleteTag(this string target)
        {
            // Every match of this pattern is a tag, so all <...> spans are removed, e.g.
            // "<b>Hi</b>" becomes "Hi".
            return Regex.Replace(target, @"(?<tag><[^>]*>)", ReplaceDeleteTag);
        }

        //全角対応　小数点以下の文字をちっさくするタグ付き
        public static string ConvertFullWidthNumberSpecial(this string target,string size = "80%")
        {
            // Digits after each dot are wrapped in a size tag and followed by a reset to 100%,
            // then made full width with the tags kept; e.g. "3.14" becomes
            // "３.<size=80%>１４<size=100%>".
            return (Regex.Replace(target, @"(\.)([0-9]+)", "$1<size=" + size + ">$2<size=100%>")).ConvertFullWidthChar();
        }
    }
}
