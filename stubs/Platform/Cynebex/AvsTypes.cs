// Stand-in for the arcade platform's shared type set (CYNEBEX AvsTypes): clocks, card types, file flags, network structs, ea3 status enums.
using System;
using System.Linq;

namespace CYNEBEX
{
	public static partial class AvsTypes
	{
		/// <summary>Clocks: the machine's clock (UTC), the adjusted clock, Japan time, the operator's display clock, time since start.</summary>
		public enum AVS_CLOCK
		{
			STBCLOCK = 0,
			ADJUST = 1,
			AVS_CLOCK_JST = 2,
			AVS_CLOCK_DISPLAY = 3,
			CLOCK_MONOTONIC = 4,
		}

		public enum CardType
		{
			aime = 0,
			FELICA = 1,
			NFC = 2,
		}

		[Flags]
		public enum FS_FLAG
		{
			FS_O_RDONLY = 0x0,
			FS_O_WRONLY = 0x1,
			FS_O_RDWR = 0x2,
			FS_O_CREAT = 0x100,
			FS_O_TRUNC = 0x200,
		}

		public enum EA3_BOOT_STATUS
		{
			EA3_BOOT_STATUS_BOOTING = 0,
			EA3_BOOT_STATUS_RUNNING = 1,
			EA3_BOOT_STATUS_ERROR = 2,
		}

		public enum EA3_BOOT_CODE : ushort
		{
			EA3BOOT_NONE = 0,
			EA3BOOT_NOT_USE_BY_SETTING = 1,
		}

		public enum EA3_STATUS
		{
			EA3_STATUS_NONE = 0,
			ONLINE_MODE = 1,
		}

		public enum EA3_EACOIN_STATUS
		{
			EA3_EACOIN_STATUS_OK = 0,
			EA3_EACOIN_STATUS_NOT_AVAILABLE = 1,
		}

		public enum EA3_PP_STATUS
		{
			EA3_PP_STATUS_DISABLE = 0,
			EA3_PP_STATUS_NOT_AVAILABLE = 1,
			EA3_PP_STATUS_AVAILABLE = 2,
		}

		/// <summary>An IPv4 address, four bytes in network order.</summary>
		public partial struct avs_net_in4_addr
		{
			public byte[] addr8;
			public avs_net_in4_addr(byte a, byte b, byte c, byte d) { addr8 = new[] { a, b, c, d }; }
			public static avs_net_in4_addr Parse(string s)
			{
				var p = (s ?? "").Split('.');
				var r = new avs_net_in4_addr { addr8 = new byte[4] };
				if (p.Length == 4) for (int i = 0; i < 4; i++) byte.TryParse(p[i], out r.addr8[i]);
				return r;
			}
			public override string ToString() => string.Join(".", (addr8 ?? new byte[4]).Select(b => b.ToString()));
		}

		public partial struct avs_net_mac_addr
		{
			public byte[] mac_addr;
		}

		/// <summary>State of one keepalive path: status 0 is not connected; counters of pings sent and answered.</summary>
		public partial struct KEEPALIVE_STATUS
		{
			public int status;
			public uint send_ctr;
			public uint recv_ctr;
		}
	}
}
