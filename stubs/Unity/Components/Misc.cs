// Stand-in of assorted Unity engine types: audio clip and listener, serialization callbacks, log handler and Logger, PropertyName, StackTraceUtility.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public partial class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
		public int channels { get; set; } = 2;
	}
	public sealed partial class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}

	public interface ILogHandler
	{
		void LogFormat(LogType logType, Object context, string format, params object[] args);
		void LogException(Exception exception, Object context);
	}
	public interface ILogger : ILogHandler
	{
		ILogHandler logHandler { get; set; }
		bool logEnabled { get; set; }
		LogType filterLogType { get; set; }
		bool IsLogTypeAllowed(LogType logType);
		void Log(LogType logType, object message);
		void Log(object message);
		void Log(string tag, object message);
		void LogWarning(string tag, object message);
		void LogError(string tag, object message);
		void LogException(Exception exception);
		void LogFormat(LogType logType, string format, params object[] args);
	}
	/// <summary>Passes the messages allowed by the filter to its handler.</summary>
	public partial class Logger : ILogger
	{
		public Logger(ILogHandler logHandler) { this.logHandler = logHandler; }
		public ILogHandler logHandler { get; set; }
		public bool logEnabled { get; set; } = true;
		public LogType filterLogType { get; set; } = LogType.Log;
		/// <summary>Allowed when enabled and the type is at least as severe as the filter (Error most, Log least), as the engine orders them.</summary>
		public bool IsLogTypeAllowed(LogType logType) => logEnabled && (logType == LogType.Exception || filterLogType == LogType.Exception || logType <= filterLogType);
		static string Text(object message) => message == null ? "Null" : message.ToString();
		public void Log(LogType logType, object message) { if (IsLogTypeAllowed(logType)) logHandler?.LogFormat(logType, null, "{0}", Text(message)); }
		public void Log(LogType logType, object message, Object context) { if (IsLogTypeAllowed(logType)) logHandler?.LogFormat(logType, context, "{0}", Text(message)); }
		public void Log(LogType logType, string tag, object message) { if (IsLogTypeAllowed(logType)) logHandler?.LogFormat(logType, null, "{0}: {1}", tag, Text(message)); }
		public void Log(LogType logType, string tag, object message, Object context) { if (IsLogTypeAllowed(logType)) logHandler?.LogFormat(logType, context, "{0}: {1}", tag, Text(message)); }
		public void Log(object message) => Log(LogType.Log, message);
		public void Log(string tag, object message) => Log(LogType.Log, tag, message);
		public void Log(string tag, object message, Object context) { if (IsLogTypeAllowed(LogType.Log)) logHandler?.LogFormat(LogType.Log, context, "{0}: {1}", tag, Text(message)); }
		public void LogWarning(string tag, object message) => Log(LogType.Warning, tag, message);
		/// <summary>
		/// The context is dropped here, unlike Unity, which passes it to the handler; LogError
		/// below does the same.
		/// </summary>
		public void LogWarning(string tag, object message, Object context) => Log(LogType.Warning, tag, message);
		public void LogError(string tag, object message) => Log(LogType.Error, tag, message);
		public void LogError(string tag, object message, Object context) => Log(LogType.Error, tag, message);
		public void LogFormat(LogType logType, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler?.LogFormat(logType, null, format, args); }
		public void LogFormat(LogType logType, Object context, string format, params object[] args) { if (IsLogTypeAllowed(logType)) logHandler?.LogFormat(logType, context, format, args); }
		public void LogException(Exception exception) { if (logEnabled) logHandler?.LogException(exception, null); }
		public void LogException(Exception exception, Object context) { if (logEnabled) logHandler?.LogException(exception, context); }
	}

	public partial struct PropertyName : IEquatable<PropertyName>
	{
		internal readonly int id;
		public PropertyName(string name) { id = Animator.StringToHash(name ?? ""); }
		public PropertyName(int id) { this.id = id; }
		public static bool IsNullOrEmpty(PropertyName prop) => prop.id == 0;
		public static implicit operator PropertyName(string name) => new PropertyName(name);
		public static implicit operator PropertyName(int id) => new PropertyName(id);
		public static bool operator ==(PropertyName lhs, PropertyName rhs) => lhs.id == rhs.id;
		public static bool operator !=(PropertyName lhs, PropertyName rhs) => lhs.id != rhs.id;
		public bool Equals(PropertyName other) => id == other.id;
		public override bool Equals(object other) => other is PropertyName p && p.id == id;
		public override int GetHashCode() => id;
		public override string ToString() => $"Unknown:{id}";
	}

	public static partial class StackTraceUtility
	{
		public static string ExtractStackTrace() => new StackTrace(1, true).ToString();
	}
}
