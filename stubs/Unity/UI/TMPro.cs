// Stand-in of the TextMesh Pro package (TMPro): text components hold the text, colour, size and alignment that code sets; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public enum TextAlignmentOptions
	{
		TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264, Left = 513, Center = 514, Right = 516, Justified = 520,
		BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BaselineLeft = 2049, Baseline = 2050, BaselineRight = 2052,
		MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100, CaplineLeft = 8193, Capline = 8194, CaplineRight = 8196, Converted = 65535
	}
	[Flags] public enum FontStyles { Normal = 0, Bold = 1, Italic = 2, Underline = 4, LowerCase = 8, UpperCase = 16, SmallCaps = 32, Strikethrough = 64, Superscript = 128, Subscript = 256, Highlight = 512 }

	public partial class TMP_Asset : ScriptableObject { public Material material { get; set; } }
	public partial class TMP_FontAsset : TMP_Asset { }
	public partial class TMP_SpriteAsset : TMP_Asset { }

	public abstract partial class TMP_Text : MaskableGraphic
	{
		string m_Text = "";
		public virtual string text { get => m_Text; set { m_Text = value ?? ""; havePropertiesChanged = true; } }
		public void SetText(string sourceText) => text = sourceText;
		public void SetText(string sourceText, bool syncTextInputBox) => text = sourceText;
		public void SetText(string sourceText, float arg0) => text = Format(sourceText, arg0);
		public void SetText(string sourceText, float arg0, float arg1) => text = Format(sourceText, arg0, arg1);
		public void SetText(string sourceText, float arg0, float arg1, float arg2) => text = Format(sourceText, arg0, arg1, arg2);
		public void SetText(System.Text.StringBuilder sourceText) => text = sourceText?.ToString();
		/// <summary>TMP's own format: {0}, {0:2} (two decimals) or {0:00} stand for the arguments.</summary>
		static string Format(string s, params float[] args) => System.Text.RegularExpressions.Regex.Replace(s, @"\{(\d)(?::(\d+))?\}", m =>
		{
			var v = args[int.Parse(m.Groups[1].Value)];
			var f = m.Groups[2].Value;
			return f.Length == 0 ? v.ToString(System.Globalization.CultureInfo.InvariantCulture) : f.Length == 1 ? v.ToString("F" + f) : v.ToString(f);
		});
		public TMP_FontAsset font { get; set; }
		public float fontSize { get; set; } = 36f;
		public FontStyles fontStyle { get; set; }
		public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
		public float lineSpacing { get; set; }
		public Vector4 margin { get; set; }
		public float alpha { get => color.a; set { var c = color; c.a = value; color = c; } }
		public bool havePropertiesChanged { get; set; }
		public TMP_SpriteAsset spriteAsset { get; set; }
		/// <summary>
		/// Estimated as half the font size for each character, so four characters at 36 give 72;
		/// TMP measures the laid-out glyphs instead.
		/// </summary>
		public float preferredWidth => m_Text.Length * fontSize * 0.5f;
		public float preferredHeight => fontSize * m_Text.Split('\n').Length;
		public Vector2 GetPreferredValues() => new Vector2(preferredWidth, preferredHeight);
		public Vector2 GetPreferredValues(string t) => new Vector2((t ?? "").Length * fontSize * 0.5f, fontSize * (t ?? "").Split('\n').Length);
		/// <summary>
		/// Only clears havePropertiesChanged and builds no mesh or text info, whereas TMP
		/// regenerates the text geometry here.
		/// </summary>
		public void ForceMeshUpdate() { havePropertiesChanged = false; }
		public void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing = false) { havePropertiesChanged = false; }
	}
	public partial class TextMeshProUGUI : TMP_Text { }
}
