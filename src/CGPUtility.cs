/*
 * Converts text between half-width and full-width forms. Digits and ASCII letters move by a fixed
 * code-point offset, and the listed ASCII symbols are swapped through a dictionary keyed by regex
 * fragments. ReplaceToWideNumber formats an int first and then widens only its digits.
 * ReplaceToWideString widens digits, symbols and letters in successive regex passes.
 * ReplaceToNarrowString turns only full-width digits back, so a round trip restores digits but
 * leaves widened symbols and letters full-width.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

/// <summary>半角を全角に変換、全角を半角に変換する拡張メソッド付きのユーティリティークラス</summary>
[System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CC0091:Use static method", Justification = "<保留中>")]
public static class CGPUtility
{
    /// <summary>半角記号（正規表現パターン）から全角記号への置換辞書</summary>
    static Dictionary<string, string> replaceDict = new Dictionary<string, string>()
    {
        {@" ", "　"},
        {@";", "；"},
        {@":", "："},
        {@"\(", "（"},
        {@"\)", "）"},
        {@"\{", "｛"},
        {@"\}", "｝"},
        {@"\[", "［"},
        {@"\]", "］"},
        {@"<", "＜"},
        {@">", "＞"},
        {@"!", "！"},
        {@"\?", "？"},
        {@"""", "”"},
        {@"\'", "’"},
        {@"-", "－"},
        {@"=", "＝"},
        {@"\^", "＾"},
        {@"~", "～"},
        {@"\\", "￥"},
        {@"\|", "｜"},
        {@"_", "＿"},
        {@"/", "／"},
        {@"\.", "．"},
        {@",", "，"},
        {@"#", "＃"},
        {@"\$", "＄"},
        {@"%", "％"},
        {@"\&", "＆"},
        {@"\+", "＋"},
        {@"\*", "＊"},
        {@"\@", "＠"},
        {@"`", "‘"},
    };

    // int型を数字の全角表示に置き換える
    //▼【EN】Change an int narrow display to a wide display.
    /// <summary>半角数字を全角に置換する</summary>
    /// <param name="narrow">置換する値</param>
    /// <param name="digit">書式指定子</param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CC0091:Use static method")]
    public static string ReplaceToWideNumber(int narrow, string digit = "D")
    {
        // Each digit maps by adding 0xFF10 - 0x30. Example: 42 with "D" formats to "42" and
        // becomes "４２". With "D3", 7 formats to "007" and becomes "００７". A minus sign is not in
        // [0-9], so it stays half-width.
        return Regex.Replace(
            string.Format("{0:" + digit + "}", narrow),
            "[0-9]",
            p => ((char)(p.Value[0] - 0x30 + 0xFF10)).ToString());
    }

    /// <summary>全角数字を半角に置換する</summary>
    /// <param name="wide">ワイド表示の文字列</param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CC0091:Use static method")]
    public static string ReplaceToNarrowString(this string wide)
    {
        string narrow = wide.Clone() as string;

        // Ten passes, one per digit, each replacing the full-width character U+FF10+i with '0'+i;
        // any other full-width character passes through unchanged.
        foreach (int i in Enumerable.Range(0, 10))
        {
            char w = (char)(0xFF10 + i);
            char n = (char)(0x30 + i);
            narrow = narrow.Replace(w, n);
        }

        return narrow;
    }

    /// <summary>半角文字列を全角に置き換える</summary>
    /// <param name="narrow">半角表示の文字列</param>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CC0091:Use static method")]
    public static string ReplaceToWideString(this string narrow)
    {
        // The innermost pass widens digits, the next swaps dictionary symbols, then A-Z is shifted
        // by 0xFF21-0x41, and the outer pass shifts a-z by 0xFF41-0x61. Example: "a-1" becomes
        // "ａ－１".
        return Regex.Replace(
                Regex.Replace(
                    Regex.Replace(
                        Regex.Replace(
                            narrow,
                            "[0-9]",
                            p => ((char)(p.Value[0] - 0x30 + 0xFF10)).ToString()
                        ),
                        string.Join("|", replaceDict.Select(x => x.Key).ToArray()),
                        p => replaceDict.ContainsKey(p.Value) ? replaceDict[p.Value] : replaceDict[@"\" + p.Value]
                    ),
                    "[A-Z]",
                    p => ((char)(p.Value[0] - 0x41 + 0xFF21)).ToString()
                ),
                "[a-z]",
                p => ((char)(p.Value[0] - 0x61 + 0xFF41)).ToString());
    }
}
