// Stand-in for the arcade platform's boot library (CYNEBEX Bootstrap): the security key (a licence check) always reports no key/no licence, and the file check always fails.
namespace CYNEBEX
{
	public static partial class Bootstrap
	{
		public partial struct IKeyStatusItem
		{
			public int nr_token;
			public bool available;
		}
		public partial struct IKeyStatus
		{
			public IKeyStatusItem license;
			public IKeyStatusItem account;
		}

		/// <summary>No security key is inserted: neither the licence nor the account entry holds a token or is available.</summary>
		public static int GetIkeyStatus(out IKeyStatus status)
		{
			status = default;
			return -1;
		}

		public enum BT_FCHECK_MODE
		{
			BT_FCHECK_CHECK = 0,
			BT_FCHECK_FORCED = 1,
			BT_FCHECK_MODE_EXHAUSTIVE = 2,
		}
		public enum BT_FCHECK
		{
			BT_FCHECK_STAT_INPROGRESS = 0,
			BT_FCHECK_STAT_SUCCEEDED = 1,
			BT_FCHECK_STAT_ERROR = -1,
		}
		public partial struct bt_fcheck_stat
		{
			public ulong total_size, checked_size;
			public int total_files, checked_files, broken_files;
			public string filename;
		}

		static bool s_Started;
		public static int FcheckInit(int threads, BT_FCHECK_MODE mode) { s_Started = true; return 0; }
		/// <summary>There is no signed file list to check against, so the check ends at once in error.</summary>
		public static BT_FCHECK FcheckMain(ref bt_fcheck_stat stat)
		{
			stat = new bt_fcheck_stat { filename = "" };
			return BT_FCHECK.BT_FCHECK_STAT_ERROR;
		}
		public static int FcheckFinish() { bool was = s_Started; s_Started = false; return was ? 0 : -1; }
	}
}
