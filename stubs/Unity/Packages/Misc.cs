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
		public static void IsNull(object value, string message = null) { if (!(value == null || value is Object o && o == null)) Fail("Value was not Null", message); }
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
	}
}

namespace UnityEngine.Networking
{
	public partial class UnityWebRequest : IDisposable
	{
		public void Dispose() { }
	}
}
