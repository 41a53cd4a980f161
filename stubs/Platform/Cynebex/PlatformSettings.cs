// Stand-in for the arcade platform's machine settings (facility, network, IDs): a small JSON file "platform.json" in the run folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace CYNEBEX
{
	/// <summary>Reads "platform.json" in the run folder (written with the defaults when missing). Every address points at this machine.</summary>
	public static partial class PlatformSettings
	{
		public const string FileName = "platform.json";

		static readonly Dictionary<string, string> s_Defaults = new Dictionary<string, string>
		{
			["SOFT_ID_CODE"] = "UJK:J:A:A:2024010100",
			["BOOTSTRAP_VERSION"] = "1.0.0",
			["AVS_VERSION"] = "1.0.0",
			["SYSTEM_ID"] = "0000000000000000",
			["HARDWARE_ID"] = "0000000000000000",
			["NETWORK"] = "on",
			["PRODUCT_DOMAIN"] = "1",
			["PP_STATUS"] = "NOT_AVAILABLE",
			["HOLIDAYS"] = "",
			["PRICE"] = "100",
			["SUPPLY_LIMIT"] = "0",
			["LOCATION_ID"] = "LOCAL0001",
			["TENPO_FACILITY_ID"] = "LOCAL0001",
			["ROM_GAME_ID"] = "UJK",
			["MACHINE_TYPE"] = "1",
			["AREA1ID"] = "13", ["AREA1NAME"] = "TOKYO", ["AREA1JNAME"] = "TOKYO",
			["AREA2ID"] = "0", ["AREA2NAME"] = "", ["AREA2JNAME"] = "",
			["AREA3ID"] = "0",
			["LINE_ID"] = "0",
			["EA3_CUSTOMER_ID"] = "0",
			["EA3_BELONGS_COMPANY_ID"] = "0",
			["OBJECTTYPE"] = "0", ["LCTACCURACY"] = "0", ["LINE_CLASS"] = "0",
			["LATITUDE"] = "0", ["LONGITUDE"] = "0",
			["ADDRESS_P"] = "127.0.0.1", ["HOST_IPADDR"] = "127.0.0.1",
			["NETMASK"] = "255.0.0.0", ["GATEWAY"] = "127.0.0.1", ["DNS0"] = "127.0.0.1", ["DNS1"] = "127.0.0.1",
			["DHCP"] = "127.0.0.1", ["NTP"] = "127.0.0.1", ["MAC"] = "00:00:00:00:00:00",
			["PORT_P"] = "5700", ["PORT_S"] = "5701",
			["SESSION_MATCH_MAKING_LISTEN_PORT"] = "5730", ["NETWORK_TCP_TEST_PORT_0"] = "5731",
		};

		static Dictionary<string, string> s_Values;
		static string s_LoadedFrom;

		public static string PathOf => Path.Combine(UnityEngine.Engine.RunFolder, FileName);

		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values != null && s_LoadedFrom == PathOf) return s_Values;
				var v = new Dictionary<string, string>(s_Defaults);
				var path = PathOf;
				try
				{
					if (File.Exists(path))
					{
						using var doc = JsonDocument.Parse(File.ReadAllText(path));
						foreach (var p in doc.RootElement.EnumerateObject())
							v[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
					}
					else
					{
						Directory.CreateDirectory(Path.GetDirectoryName(path));
						File.WriteAllText(path, JsonSerializer.Serialize(s_Defaults, new JsonSerializerOptions { WriteIndented = true }));
					}
				}
				catch (Exception e) { UnityEngine.Debug.LogWarning($"platform settings {path}: {e.Message}"); }
				s_LoadedFrom = path;
				return s_Values = v;
			}
		}

		/// <summary>Forget the read values, so the next query reads the file again.</summary>
		public static void Reload() => s_Values = null;

		public static bool TryGet(string key, out string value) => Values.TryGetValue(key, out value) && value != null;
		public static string Get(string key) => TryGet(key, out var v) ? v : "";
		public static long GetLong(string key) => long.TryParse(Get(key), out var v) ? v : 0;
		public static bool IsOn(string key) => Get(key).Trim().ToLowerInvariant() is "on" or "true" or "1";
	}
}
