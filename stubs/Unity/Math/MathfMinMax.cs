// Stand-in of Unity engine members: Mathf's many-value Min/Max.
using System.Linq;

namespace UnityEngine
{
	public static partial class Mathf
	{
		public static float Max(params float[] values) => values.Length == 0 ? 0f : values.Max();
		public static int Max(params int[] values) => values.Length == 0 ? 0 : values.Max();
		public static float Min(params float[] values) => values.Length == 0 ? 0f : values.Min();
		public static int Min(params int[] values) => values.Length == 0 ? 0 : values.Min();
	}
}
