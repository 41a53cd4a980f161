// Stand-in for the arcade platform's core library (CYNEBEX Avs): file system over real files under the run folder, the machine's clock, machine IDs; also CynebexInstance, Logger, Utility, Cardnumber, AvsPackage.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using static CYNEBEX.AvsTypes;

namespace CYNEBEX
{
	/// <summary>The program runs as on its cabinet, with these stand-ins as its platform.</summary>
	public static partial class CynebexInstance
	{
		public static bool isActive = true;
		public static bool isEa3Boot = true;
	}

	public static partial class Logger
	{
		public static void Log(object message) => UnityEngine.Debug.Log(message);
		public static void LogWarning(object message) => UnityEngine.Debug.LogWarning(message);
		public static void LogError(object message) => UnityEngine.Debug.LogError(message);
		public static void LogFormat(string format, params object[] args) => UnityEngine.Debug.Log(string.Format(format, args));
	}

	public static partial class Utility
	{
		/// <summary>The real path of a platform path: "/dev/nvram/x" is "&lt;run folder&gt;/dev/nvram/x"; no argument gives the run folder.</summary>
		public static string GetRawPath(string path = "")
		{
			var rel = (path ?? "").Replace('\\', '/').TrimStart('/');
			return rel.Length == 0 ? UnityEngine.Engine.RunFolder : Path.Combine(UnityEngine.Engine.RunFolder, rel);
		}

		/// <summary>Seconds since 1970-01-01 as a DateTime (no zone applied).</summary>
		public static DateTime Epoch2DateTime(long epoch) => new DateTime(1970, 1, 1).AddSeconds(epoch);
	}

	public static partial class Avs
	{
		static readonly Dictionary<int, FileStream> s_Files = new Dictionary<int, FileStream>();
		static int s_NextFile = 1;
		static readonly Stopwatch s_Monotonic = Stopwatch.StartNew();

		// ---- file system: handles > 0 are open files, negative values are errors ----
		static int Open(string path, FileMode mode, FileAccess access)
		{
			try
			{
				var raw = Utility.GetRawPath(path);
				if (mode != FileMode.Open) Directory.CreateDirectory(Path.GetDirectoryName(raw));
				var fs = new FileStream(raw, mode, access, FileShare.ReadWrite);
				lock (s_Files) { s_Files[s_NextFile] = fs; return s_NextFile++; }
			}
			catch (Exception) { return -1; }
		}
		static FileStream Get(int fd) { lock (s_Files) return s_Files.TryGetValue(fd, out var f) ? f : null; }

		public static int FsOpenR(string path) => Open(path, FileMode.Open, FileAccess.Read);
		public static int FsOpenW(string path) => Open(path, FileMode.Create, FileAccess.Write);
		public static bool IsFsOpenSuccess(int fd) => fd > 0;
		public static int FsClose(int fd)
		{
			FileStream f;
			lock (s_Files) { if (!s_Files.Remove(fd, out f)) return -1; }
			f.Dispose();
			return 0;
		}
		public static int FsFsize(int fd) => Get(fd) is FileStream f ? (int)f.Length : -1;
		public static int FsRead(int fd, byte[] buffer, int size)
		{
			var f = Get(fd);
			if (f == null || !f.CanRead) return -1;
			int total = 0, n;
			while (total < size && (n = f.Read(buffer, total, size - total)) > 0) total += n;
			return total;
		}
		public static int FsWrite(int fd, byte[] buffer, int size)
		{
			var f = Get(fd);
			if (f == null || !f.CanWrite) return -1;
			try { f.Write(buffer, 0, size); f.Flush(); return size; } catch (IOException) { return -1; }
		}

		// ---- clocks ----
		/// <summary>Offset in seconds of the operator's display clock (the test-mode clock setting, handed in by AvsBookkeeping).</summary>
		public static long DisplayClockOffset;

		/// <summary>Milliseconds of the given clock: UTC epoch for the machine/adjusted clocks, +9 h for Japan time, + the operator offset for the display clock, since start for monotonic.</summary>
		public static readonly Func<AVS_CLOCK, ulong> ClockGet = clock =>
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			switch (clock)
			{
				case AVS_CLOCK.AVS_CLOCK_JST: return (ulong)(now + 9L * 3600 * 1000);
				case AVS_CLOCK.AVS_CLOCK_DISPLAY: return (ulong)(now + DisplayClockOffset * 1000);
				case AVS_CLOCK.CLOCK_MONOTONIC: return (ulong)s_Monotonic.ElapsedMilliseconds;
				default: return (ulong)now;
			}
		};

		/// <summary>Seconds of the given clock.</summary>
		public static ulong TimeGet(AVS_CLOCK clock) => ClockGet(clock) / 1000;

		public static DateTime GetDateTime(AVS_CLOCK clock) => new DateTime(1970, 1, 1).AddMilliseconds(ClockGet(clock));

		/// <summary>The time server's address (from the settings file).</summary>
		public static int SntpGetAddr(ref avs_net_in4_addr addr)
		{
			addr = avs_net_in4_addr.Parse(PlatformSettings.Get("NTP"));
			return 0;
		}

		// ---- machine IDs ----
		public static string GetSoftIdCode() => PlatformSettings.Get("SOFT_ID_CODE");
		public static string GetBootstrapVersion() => PlatformSettings.Get("BOOTSTRAP_VERSION");
		public static string GetAvsVersion() => PlatformSettings.Get("AVS_VERSION");
		public static string GetSystemId() => PlatformSettings.Get("SYSTEM_ID");
		public static string GetHardwareId() => PlatformSettings.Get("HARDWARE_ID");
		/// <summary>No security key is present, so there is no account or licence ID.</summary>
		public static string GetAccountId() => "";
		public static string GetLicenseId() => "";
	}

	public static partial class Cardnumber
	{
		/// <summary>Writes the 16-digit user code printed for a card's UID into usercode (at most size-1 characters). Returns 0, or -1 on bad arguments.</summary>
		public static int ConvertCardNumberToUserCode(CardType type, string uid, StringBuilder usercode, int size)
		{
			if (usercode == null || string.IsNullOrEmpty(uid) || size <= 0) return -1;
			ulong v;
			if (!ulong.TryParse(uid.Length > 16 ? uid.Substring(uid.Length - 16) : uid, System.Globalization.NumberStyles.HexNumber, null, out v))
			{
				v = 14695981039346656037UL;
				foreach (var c in uid) v = (v ^ c) * 1099511628211UL;
			}
			var code = (v % 10000000000000000UL).ToString("D16");
			usercode.Clear();
			usercode.Append(code, 0, Math.Min(code.Length, size - 1));
			return 0;
		}
	}

	public static partial class AvsPackage
	{
		public delegate void GetStatusFunc(out int isDownloading, out int isReady, out int progress);
		/// <summary>Online update package state: no package is being fetched or waiting.</summary>
		public static readonly GetStatusFunc AvsPackageGetStatus = (out int isDownloading, out int isReady, out int progress) =>
		{
			isDownloading = 0; isReady = 0; progress = 0;
		};
	}
}

namespace CYNEBEX.IO
{
	/// <summary>A stream over a platform path ("/dev/nvram/x" is under the run folder). Reading a missing file throws FileNotFoundException.</summary>
	public partial class AvsFileStream : FileStream
	{
		public AvsFileStream(string path, FS_FLAG flags) : base(Prepare(path, flags), Mode(flags), Access(flags), FileShare.ReadWrite) { }

		static string Prepare(string path, FS_FLAG flags)
		{
			var raw = Utility.GetRawPath(path);
			if ((flags & FS_FLAG.FS_O_CREAT) != 0) Directory.CreateDirectory(Path.GetDirectoryName(raw));
			return raw;
		}
		static FileMode Mode(FS_FLAG f) =>
			(f & FS_FLAG.FS_O_CREAT) != 0 ? ((f & FS_FLAG.FS_O_TRUNC) != 0 ? FileMode.Create : FileMode.OpenOrCreate)
			: (f & FS_FLAG.FS_O_TRUNC) != 0 ? FileMode.Truncate : FileMode.Open;
		static FileAccess Access(FS_FLAG f) =>
			(f & FS_FLAG.FS_O_RDWR) != 0 ? FileAccess.ReadWrite : (f & FS_FLAG.FS_O_WRONLY) != 0 ? FileAccess.Write : FileAccess.Read;
	}
}
