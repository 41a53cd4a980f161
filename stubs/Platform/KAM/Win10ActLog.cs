// Stand-in for the cabinet OS activation-log library (KAM Win10ActLog): this machine keeps no activation log, so the count is 0.
using System;
using System.Text;

namespace KAM
{
	public static partial class Win10ActLog
	{
		public partial struct ACTIVATION_INFO
		{
			public uint count;
			public uint lastGenerateTime;
		}

		public static int GetLastActLog(ref ACTIVATION_INFO info)
		{
			info = default;
			return 0;
		}

		/// <summary>Writes the epoch second as "yyyy/MM/dd HH:mm:ss" (UTC), at most size-1 characters.</summary>
		public static int GetTimestampString(uint time, StringBuilder str, int size)
		{
			if (str == null || size <= 0) return -1;
			var s = new DateTime(1970, 1, 1).AddSeconds(time).ToString("yyyy/MM/dd HH:mm:ss");
			str.Clear().Append(s, 0, Math.Min(s.Length, size - 1));
			return 0;
		}
	}
}
