// Stand-in for the arcade platform's bookkeeping service (CYNEBEX AvsBookkeeping): counters, play times and the clock offset, kept in memory and flushed to <run folder>/dev/nvram/bookkeeping.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace CYNEBEX
{
	public static partial class AvsBookkeeping
	{
		public partial class State
		{
			public int recordEnable = 1;
			public int clockIsSet;
			public Dictionary<uint, uint> variables = new Dictionary<uint, uint>();
			public List<uint> playTimes = new List<uint>();
		}

		static State s_State;
		static string FilePath => Utility.GetRawPath("/dev/nvram/bookkeeping.json");
		static State Data
		{
			get
			{
				if (s_State != null) return s_State;
				try { if (File.Exists(FilePath)) s_State = JsonSerializer.Deserialize<State>(File.ReadAllText(FilePath), Options); }
				catch (Exception e) { UnityEngine.Debug.LogWarning($"bookkeeping: {e.Message}"); }
				return s_State ??= new State();
			}
		}
		static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

		public static int BookkeepingFlush()
		{
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
				File.WriteAllText(FilePath, JsonSerializer.Serialize(Data, Options));
				return 0;
			}
			catch (Exception) { return -1; }
		}

		public static int BookkeepingIsRecordEnable() => Data.recordEnable;
		public static void BookkeepingSetRecordEnable(int enable) => Data.recordEnable = enable;

		/// <summary>The operator's clock setting: whether set, and its offset in seconds (a negative offset comes as its 32-bit pattern).</summary>
		public static void BookkeepingClockIsSet(int isSet) => Data.clockIsSet = isSet;
		public static void BookkeepingClockSetDiff(uint diff) => Avs.DisplayClockOffset = unchecked((int)diff);

		public static uint BookkeepingGetVariable(uint id) => Data.variables.TryGetValue(id, out var v) ? v : 0;
		public static void BookkeepingSetVariable(uint id, uint value) { if (Data.recordEnable != 0) Data.variables[id] = value; }
		/// <summary>Sum of the variables whose bit is set in bits (3 = variables 0 and 1).</summary>
		public static uint BookkeepingGetSumVariable(uint bits)
		{
			uint sum = 0;
			for (int i = 0; i < 32; i++) if ((bits & (1u << i)) != 0) sum += BookkeepingGetVariable((uint)i);
			return sum;
		}

		/// <summary>Records one play of the given length in seconds.</summary>
		public static void BookkeepingSetPlayTime(uint seconds) { if (Data.recordEnable != 0) Data.playTimes.Add(seconds); }
		public static uint BookkeepingGetTotalPlayTime() => (uint)Data.playTimes.Sum(t => (long)t);
		/// <summary>Total play time divided by the number of plays counted in the variables of bits.</summary>
		public static uint BookkeepingGetAveragePlayTime(uint bits)
		{
			var n = BookkeepingGetSumVariable(bits);
			return n == 0 ? 0 : BookkeepingGetTotalPlayTime() / n;
		}
		public static uint BookkeepingGetLongestPlayTime() => Data.playTimes.Count == 0 ? 0 : Data.playTimes.Max();
		public static uint BookkeepingGetShortestPlayTime() => Data.playTimes.Count == 0 ? 0 : Data.playTimes.Min();

		/// <summary>Income figures: nothing is fed to this stand-in, so today is 0 and every earlier period is -1 (no data).</summary>
		public static int[] BookkeepingGetIncomeLast7days(bool convertManual) => Income(8, 1);
		public static int[] BookkeepingGetIncomeLast52weeks(bool convertManual) => Income(53, 1);
		public static int[] BookkeepingGetIncomeEachDays(bool convertManual) => Income(7, 0);
		public static int[] BookkeepingGetIncomeEachHour(bool convertManual) => Income(24, 0);
		static int[] Income(int n, int current)
		{
			var a = Enumerable.Repeat(-1, n).ToArray();
			for (int i = 0; i < current; i++) a[i] = 0;
			return a;
		}

		/// <summary>Factory reset of the status (settings) and of the data (counters, play times).</summary>
		public static void BookkeepingStatusSetFactory() { Data.recordEnable = 1; Data.clockIsSet = 0; }
		public static void BookkeepingDataSetFactory() { Data.variables.Clear(); Data.playTimes.Clear(); }
		public static void BookkeepingSetInitState() { BookkeepingStatusSetFactory(); BookkeepingDataSetFactory(); }
	}
}
