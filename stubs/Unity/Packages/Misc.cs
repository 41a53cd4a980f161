// Stand-in of small Unity engine namespaces the code imports: UnityEngine.Assertions, UnityEngine.Profiling, UnityEngine.Networking (URL escaping).
using System;

namespace UnityEngine.Assertions
{
	public partial class AssertionException : Exception { public AssertionException(string message, string userMessage) : base(userMessage ?? message) { } }
	/// <summary>Checks that throw AssertionException on failure (raiseExceptions) or log it as an assert.</summary>
	public static partial class Assert
	{
		public static bool raiseExceptions = true;
		static void Fail(string m, string user) { if (raiseExceptions) throw new AssertionException(m, user); Debug.LogError("Assertion failed: " + (user ?? m)); }
		public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
		public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
		public static void IsNull(object value, string message = null) { if (!(value == null || value is Object o && o == null)) Fail("Value was not Null", message); }
		public static void IsNotNull(object value, string message = null) { if (value == null || value is Object o && o == null) Fail("Value was Null", message); }
		public static void AreEqual<T>(T expected, T actual, string message = null) { if (!Equals(expected, actual)) Fail($"Values are not equal. Expected: {expected} == {actual}", message); }
		public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (Equals(expected, actual)) Fail($"Values are equal. Expected: {expected} != {actual}", message); }
	}
}

namespace UnityEngine.Profiling
{
	/// <summary>Profiler samples are counted by nesting depth only.</summary>
	public static partial class Profiler
	{
		[ThreadStatic] static int s_Depth;
		public static bool enabled { get; set; }
		public static void BeginSample(string name) => s_Depth++;
		public static void BeginSample(string name, Object targetObject) => s_Depth++;
		public static void EndSample() { if (s_Depth > 0) s_Depth--; }
		public static long GetTotalAllocatedMemoryLong() => GC.GetTotalMemory(false);
		public static long GetMonoUsedSizeLong() => GC.GetTotalMemory(false);
	}
}

namespace UnityEngine.Networking
{
	public partial class UnityWebRequest : IDisposable
	{
		public static string EscapeURL(string s) => Uri.EscapeDataString(s ?? "");
		public static string UnEscapeURL(string s) => Uri.UnescapeDataString(s ?? "");
		public void Dispose() { }
	}
}
