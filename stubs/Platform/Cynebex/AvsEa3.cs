// Stand-in for the arcade platform's network service library (CYNEBEX AvsEa3, AvsNet): boot/status, facility queries and POSEV reports answered from the run folder's platform.json; keepalive to this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using static CYNEBEX.AvsTypes;

namespace CYNEBEX
{
	public static partial class AvsEa3
	{
		public enum FACILITY_PATH_STRING
		{
			LOCATION_ID, TENPO_FACILITY_ID, ROM_GAME_ID, MACHINE_TYPE,
			AREA1ID, AREA1NAME, AREA1JNAME, AREA2ID, AREA2NAME, AREA2JNAME, AREA3ID,
			LINE_ID, EA3_CUSTOMER_ID, EA3_BELONGS_COMPANY_ID,
		}
		public enum FACILITY_PATH_U8 { OBJECTTYPE, LCTACCURACY, LINE_CLASS }
		public enum FACILITY_PATH_U16 { PORT_P, PORT_S, SESSION_MATCH_MAKING_LISTEN_PORT, NETWORK_TCP_TEST_PORT_0 }
		public enum FACILITY_PATH_S32 { LATITUDE, LONGITUDE }
		public enum FACILITY_PATH_IN4ADDR { ADDRESS_P, HOST_IPADDR }

		static bool NetworkOn => PlatformSettings.IsOn("NETWORK");

		/// <summary>Copies the value (at most size-1 characters) into value; returns its length, 0 when empty, -1 when the network is off.</summary>
		public static int Ea3QueryFacilityPathString(FACILITY_PATH_STRING path, StringBuilder value, int size)
		{
			if (!NetworkOn || value == null) return -1;
			var s = PlatformSettings.Get(path.ToString());
			if (size > 0 && s.Length > size - 1) s = s.Substring(0, size - 1);
			value.Clear().Append(s);
			return s.Length;
		}
		public static int Ea3QueryFacilityPathU8(FACILITY_PATH_U8 path, out byte value)
		{
			value = (byte)PlatformSettings.GetLong(path.ToString());
			return NetworkOn ? 1 : -1;
		}
		public static int Ea3QueryFacilityPathU16(FACILITY_PATH_U16 path, out ushort value)
		{
			value = (ushort)PlatformSettings.GetLong(path.ToString());
			return NetworkOn ? 2 : -1;
		}
		public static int Ea3QueryFacilityPathS32(FACILITY_PATH_S32 path, out int value)
		{
			value = (int)PlatformSettings.GetLong(path.ToString());
			return NetworkOn ? 4 : -1;
		}
		public static int Ea3QueryFacilityPathIn4addr(FACILITY_PATH_IN4ADDR path, ref avs_net_in4_addr value)
		{
			value = avs_net_in4_addr.Parse(PlatformSettings.Get(path.ToString()));
			return NetworkOn ? 4 : -1;
		}

		/// <summary>The services' product domain (0 is development).</summary>
		public static int Ea3QueryServicesProductDomain(out int domain)
		{
			domain = (int)PlatformSettings.GetLong("PRODUCT_DOMAIN");
			return 0;
		}

		/// <summary>Running when the settings enable the network, else an error "not used by setting".</summary>
		public static EA3_BOOT_STATUS Ea3GetBootStatus(ref EA3_BOOT_CODE code, ref int sub)
		{
			sub = 0;
			if (NetworkOn) { code = EA3_BOOT_CODE.EA3BOOT_NONE; return EA3_BOOT_STATUS.EA3_BOOT_STATUS_RUNNING; }
			code = EA3_BOOT_CODE.EA3BOOT_NOT_USE_BY_SETTING;
			return EA3_BOOT_STATUS.EA3_BOOT_STATUS_ERROR;
		}

		public delegate EA3_STATUS GetStatusFunc(out int isBoot, out int isBootDone);
		/// <summary>Online once booted with the network on; none otherwise.</summary>
		public static readonly GetStatusFunc Ea3GetStatus = (out int isBoot, out int isBootDone) =>
		{
			bool on = NetworkOn;
			isBoot = on ? 1 : 0;
			isBootDone = on ? 1 : 0;
			return on ? EA3_STATUS.ONLINE_MODE : EA3_STATUS.EA3_STATUS_NONE;
		};

		/// <summary>E-money service availability, from the settings file (PP_STATUS: DISABLE, NOT_AVAILABLE or AVAILABLE).</summary>
		public static EA3_PP_STATUS Ea3GetPpStatus() =>
			Enum.TryParse<EA3_PP_STATUS>("EA3_PP_STATUS_" + PlatformSettings.Get("PP_STATUS").Trim().ToUpperInvariant(), out var s) ? s : EA3_PP_STATUS.EA3_PP_STATUS_NOT_AVAILABLE;

		/// <summary>1 when the day (Japan time) of the epoch second is a Saturday, Sunday or a date listed in HOLIDAYS ("yyyy-MM-dd,..."), else 0.</summary>
		public static int Ea3TimeIsHoliday(ulong epoch)
		{
			var day = new DateTime(1970, 1, 1).AddSeconds(epoch).AddHours(9).Date;
			if (day.DayOfWeek == DayOfWeek.Saturday || day.DayOfWeek == DayOfWeek.Sunday) return 1;
			var list = PlatformSettings.Get("HOLIDAYS").Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries);
			return list.Any(s => DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) && d == day) ? 1 : 0;
		}

		/// <summary>POSEV counter reports sent so far (path, count), in order.</summary>
		public static readonly List<(string path, int count)> PosevReports = new List<(string, int)>();
		public static int Ea3PosevReport(string path) => Ea3PosevReportWithNum(path, 1);
		public static int Ea3PosevReportWithNum(string path, int count)
		{
			lock (PosevReports) PosevReports.Add((path, count));
			return 0;
		}
	}

	public static partial class AvsNet
	{
		static avs_net_in4_addr Addr(string key) => avs_net_in4_addr.Parse(PlatformSettings.Get(key));

		public static int NetCtrlFlush() { PlatformSettings.Reload(); return 0; }
		public static avs_net_in4_addr[] NetCtrlAddress() => new[] { Addr("HOST_IPADDR") };
		public static avs_net_in4_addr NetCtrlNetmask() => Addr("NETMASK");
		public static avs_net_in4_addr NetCtrlGateway() => Addr("GATEWAY");
		public static avs_net_in4_addr NetCtrlDns0() => Addr("DNS0");
		public static avs_net_in4_addr NetCtrlDns1() => Addr("DNS1");
		public static avs_net_in4_addr NetCtrlDhcp() => Addr("DHCP");
		public static avs_net_mac_addr[] NetCtrlMac()
		{
			var b = PlatformSettings.Get("MAC").Split(':', '-').Select(s => byte.TryParse(s, NumberStyles.HexNumber, null, out var v) ? v : (byte)0).ToArray();
			return new[] { new avs_net_mac_addr { mac_addr = b } };
		}

		// Keepalive paths: all of them lead to this machine, which answers each ping while the network is on.
		static readonly string[] s_Paths = { "router", "center", "server" };
		static readonly Dictionary<int, KEEPALIVE_STATUS> s_Keepalive = new Dictionary<int, KEEPALIVE_STATUS>();

		/// <summary>Handle (> 0) of the named path, or 0 when there is no such path.</summary>
		public static int KeepaliveFindByName(string name)
		{
			int i = Array.IndexOf(s_Paths, name);
			return i < 0 ? 0 : i + 1;
		}
		public static int KeepalivePing(int handle)
		{
			if (handle <= 0 || handle > s_Paths.Length) return -1;
			s_Keepalive.TryGetValue(handle, out var s);
			s.send_ctr++;
			bool on = PlatformSettings.IsOn("NETWORK");
			if (on) s.recv_ctr++;
			s.status = on ? 1 : 0;
			s_Keepalive[handle] = s;
			return 0;
		}
		public static int KeepaliveGetStatus(int handle, ref KEEPALIVE_STATUS status)
		{
			if (handle <= 0 || handle > s_Paths.Length) return -1;
			s_Keepalive.TryGetValue(handle, out status);
			return 0;
		}
	}
}
