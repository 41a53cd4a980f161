// Stand-in of the Unity engine's math types: Color.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public partial struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color black => new Color(0f, 0f, 0f, 1f);
		public static Color clear => new Color(0f, 0f, 0f, 0f);
		public static Color red => new Color(1f, 0f, 0f, 1f);
		public static Color green => new Color(0f, 1f, 0f, 1f);
		public static Color blue => new Color(0f, 0f, 1f, 1f);
		public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f, 1f);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);
		public static Color grey => new Color(0.5f, 0.5f, 0.5f, 1f);

		public static Color HSVToRGB(float H, float S, float V) => HSVToRGB(H, S, V, true);

		public static Color HSVToRGB(float H, float S, float V, bool hdr)
		{
			Color c = white;
			if (S == 0f) { c.r = c.g = c.b = V; return c; }
			if (V == 0f) { c.r = c.g = c.b = 0f; return c; }
			c.r = c.g = c.b = 0f;
			float h6 = H * 6f;
			int sector = (int)Math.Floor(h6);
			float t = h6 - sector;
			float p = V * (1f - S), q = V * (1f - S * t), u = V * (1f - S * (1f - t));
			switch (sector)
			{
				case 0: c.r = V; c.g = u; c.b = p; break;
				case 1: c.r = q; c.g = V; c.b = p; break;
				case 2: c.r = p; c.g = V; c.b = u; break;
				case 3: c.r = p; c.g = q; c.b = V; break;
				case 4: c.r = u; c.g = p; c.b = V; break;
				case 5: c.r = V; c.g = p; c.b = q; break;
				case 6: c.r = V; c.g = u; c.b = p; break;
				case -1: c.r = V; c.g = p; c.b = q; break;
			}
			if (!hdr)
			{
				c.r = Mathf.Clamp01(c.r); c.g = Mathf.Clamp01(c.g); c.b = Mathf.Clamp01(c.b);
			}
			return c;
		}

		public static Color operator +(Color x, Color y) => new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
		public static Color operator -(Color x, Color y) => new Color(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
		public static Color operator *(Color x, Color y) => new Color(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
		public static Color operator *(Color x, float d) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);
		public static Color operator *(float d, Color x) => new Color(x.r * d, x.g * d, x.b * d, x.a * d);
		public static Color operator /(Color x, float d) => new Color(x.r / d, x.g / d, x.b / d, x.a / d);
		public static bool operator ==(Color lhs, Color rhs) => (Vector4)lhs == (Vector4)rhs;
		public static bool operator !=(Color lhs, Color rhs) => !(lhs == rhs);

		public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);
		public static implicit operator Color(Vector4 v) => new Color(v.x, v.y, v.z, v.w);

		public override bool Equals(object other) => other is Color c && Equals(c);
		public bool Equals(Color other) => r == other.r && g == other.g && b == other.b && a == other.a;
		public override int GetHashCode() => ((Vector4)this).GetHashCode();

		public override string ToString() =>
			string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}
}
