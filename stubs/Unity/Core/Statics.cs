// Stand-in of the Unity engine: Time (1/60 s a frame), Input (keys handed in by the start), Debug (to standard output),
// Application (paths under the run folder), Screen and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static partial class Time
	{
		public const float FrameLength = 1f / 60f;
		static float s_FixedDelta = 0.02f;
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float fixedTime { get; internal set; }
		/// <summary>
		/// Frames last a fixed 1/60 s, so outside fixed steps deltaTime is 1/60 times timeScale; a
		/// timeScale of 0.5 gives about 0.0083. Unity measures the real frame time.
		/// </summary>
		public static float deltaTime => Engine.InFixed ? s_FixedDelta : FrameLength * timeScale;
		public static float fixedDeltaTime { get => s_FixedDelta; set => s_FixedDelta = value; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }
		/// <summary>
		/// This grows only by 1/60 per Advance, so it counts frames rather than following the wall
		/// clock as Unity does.
		/// </summary>
		public static float realtimeSinceStartup => unscaledTime;
		internal static void Advance()
		{
			frameCount++;
			time += FrameLength * timeScale;
			unscaledTime += FrameLength;
		}
		internal static void Reset() { time = 0; unscaledTime = 0; fixedTime = 0; frameCount = 0; timeScale = 1f; s_FixedDelta = 0.02f; }
	}

	public static partial class Input
	{
		internal static HashSet<KeyCode> s_Current = new HashSet<KeyCode>();
		public static bool GetKey(KeyCode key) => s_Current.Contains(key);
		public static bool GetKeyDown(KeyCode key) => Engine.s_Down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => Engine.s_Up.Contains(key);
		public static bool GetKey(string name) => Enum.TryParse<KeyCode>(name, true, out var k) && GetKey(k);
		public static bool GetKeyDown(string name) => Enum.TryParse<KeyCode>(name, true, out var k) && GetKeyDown(k);
		public static bool anyKeyDown => Engine.s_Down.Count > 0;
		/// <summary>
		/// There is no smoothing: GetAxis equals GetAxisRaw and gives -1, 0 or 1, while Unity
		/// smooths keyboard axes over time.
		/// </summary>
		public static float GetAxis(string axisName) => GetAxisRaw(axisName);
		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return (GetKey(KeyCode.RightArrow) || GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.LeftArrow) || GetKey(KeyCode.A) ? 1f : 0f);
				case "Vertical": return (GetKey(KeyCode.UpArrow) || GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.DownArrow) || GetKey(KeyCode.S) ? 1f : 0f);
				// Any other axis name gives 0 here, while Unity throws an ArgumentException for an
				// axis not set up in the input settings.
				default: return 0f;
			}
		}
		/// <summary>
		/// Buttons and the mouse always read as not pressed, and mousePosition reads as zero,
		/// unlike Unity, which reports real input.
		/// </summary>
		public static bool GetButton(string buttonName) => false;
		public static bool GetButtonDown(string buttonName) => false;
		public static bool GetButtonUp(string buttonName) => false;
		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonDown(int button) => false;
		public static Vector3 mousePosition => Vector3.zero;
		public static bool multiTouchEnabled { get; set; }
		public static bool touchSupported => false;
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static partial class Debug
	{
		public static bool isDebugBuild => false;
		static void Write(LogType type, string msg)
		{
			Engine.Output($"[{type}] {msg}");
			Application.RaiseLog(msg, type);
		}
		public static void Log(object message) => Write(LogType.Log, message?.ToString() ?? "Null");
		public static void Log(object message, Object context) => Log(message);
		public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
		public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString() ?? "Null");
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message) => Write(LogType.Error, message?.ToString() ?? "Null");
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception?.ToString());
		public static void LogException(Exception exception, Object context) => LogException(exception);
		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }
		public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message?.ToString()); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true) { }
	}

	public enum RuntimePlatform { WindowsPlayer = 2, WindowsEditor = 7, LinuxPlayer = 13 }

	public static partial class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static event LogCallback logMessageReceivedThreaded;
		public static event Action quitting;
		public static event Func<bool> wantsToQuit;
		internal static void RaiseLog(string msg, LogType type)
		{
			// The stack trace is passed as an empty string, while Unity fills it in.
			logMessageReceived?.Invoke(msg, "", type);
			logMessageReceivedThreaded?.Invoke(msg, "", type);
		}
		public static void Quit() => Quit(0);
		public static void Quit(int exitCode)
		{
			if (wantsToQuit != null) foreach (Func<bool> f in wantsToQuit.GetInvocationList()) if (!f()) return;
			Debug.Log($"Application.Quit({exitCode})");
			quitting?.Invoke();
			Engine.QuitRequested = true;
		}
		public static string dataPath => Path.Combine(Engine.RunFolder, "Game_Data");
		public static string persistentDataPath => Path.Combine(Engine.RunFolder, "persistent");
		public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
		public static string productName => "Game";
		public static string version => "1.0";
		public static bool isPlaying => true;
		public static bool isFocused => true;
		public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
	}

	public static partial class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
	}

	public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }

	[AttributeUsage(AttributeTargets.Method)]
	public partial class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeLoadType loadType { get; }
		public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
	}
	[AttributeUsage(AttributeTargets.Class)]
	public partial class DefaultExecutionOrder : Attribute { public int order { get; } public DefaultExecutionOrder(int order) { this.order = order; } }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeReference : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	public abstract partial class PropertyAttribute : Attribute { }
	public partial class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public partial class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	public partial class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	public partial class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	public partial class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
	public partial class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
	public partial class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed partial class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type t, Type t2) { } public RequireComponent(Type t, Type t2, Type t3) { } }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed partial class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed partial class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}
namespace UnityEngine.Scripting
{
	public sealed partial class PreserveAttribute : Attribute { }
}
namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed partial class MonoPInvokeCallbackAttribute : Attribute { public MonoPInvokeCallbackAttribute(Type type) { } }
}
