// Stand-in for the arcade platform's e-money library (CYNEBEX AvsEa3Coin, AvsEa3CoinTypes): it answers unpaid — no balance, consumes fail; only a test's own call (SetBalanceForTest) gives a balance.
using System;
using System.Collections.Generic;
using static CYNEBEX.AvsEa3CoinTypes;
using static CYNEBEX.AvsTypes;

namespace CYNEBEX
{
	public static partial class AvsEa3CoinTypes
	{
		/// <summary>0 success, positive states, negative errors (-6 is a wrong password).</summary>
		public enum EA3_EACOIN_ERROR
		{
			EA3_EACOIN_ERROR_NONE = 0,
			EA3_EACOIN_ERROR_BUSY = 1,
			EA3_EACOIN_ERROR_AUTH_NEED = 2,
			AVSEA3COIN_NOT_OPE = 3,
			AVSEA3COIN_NOT_NEED = 4,
			EA3_EACOIN_ERROR_FAILED = -1,
			EA3_EACOIN_ERROR_PARAMETER = -2,
			EA3_EACOIN_ERROR_TIMEOUT = -3,
			EA3_EACOIN_ERROR_EA_MAINT = -4,
			EA3_EACOIN_ERROR_OTHER_GAME = -5,
			EA3_EACOIN_ERROR_AUTH_ERROR = -6,
			EA3_EACOIN_ERROR_OTHER = -7,
			EA3_EACOIN_ERROR_OVERBALANCE = -8,
			EA3_EACOIN_ERROR_NOASSET = -9,
			EA3_EACOIN_ERROR_PLAYLOCK = -10,
			EA3_EACOIN_ERROR_USERLOCK_PASSWORD = -11,
			EA3_EACOIN_ERROR_USERLOCK_MEMBERFEE = -12,
			EA3_EACOIN_ERROR_USERLOCK_USED = -13,
			EA3_EACOIN_ERROR_FALIER_ISOLATION = -14,
			EA3_EACOIN_ERR_AUTH = -15,
			EA3_EACOIN_ERR_MAINTENANCE = -16,
			EA3_EACOIN_ERR_NO_CREDIT = -17,
			ERR_NO_AVAILABLE = -18,
			ERR_SERVICE_UNAVAILABLE = -19,
			AVSEA3COIN_ERR_NODATA = -20,
			AVSEA3COIN_ERR_EXP = -21,
			AVSEA3COIN_ERR_NOTNEW = -22,
			AVSEA3COIN_ERR_MAX = -23,
			AVSEA3COIN_ERR_STARTUP_FUG = -24,
			AVSEA3COIN_ERR_AUTH_ACCOUNT = -25,
			AVSEA3COIN_UNREGISTERED_CARD = -26,
			AVSEA3COIN_DOUBLECHARGE_ERR = -27,
			AVSEA3COIN_WITHDRAWALLIMIT_ERR = -28,
			AVSEA3COIN_CHARGELIMIT_ERR = -29,
			AVSEA3COIN_UPDATALIMIT_ERR = -30,
			AVSEA3COIN_CARCHGCNT_ERROR = -31,
			AVSEA3COIN_EXCEPDOUBLECHARGE_ERR = -32,
			AVSEA3COIN_CONTINUOUSCOMERR_ERR = -33,
			AVSEA3COIN_FORCEDWITHDRAWALLIMIT_ERR = -34,
			AVSEA3COIN_READ_LOGINNG = -35,
			AVSEA3COIN_CARD_NG = -36,
		}

		public enum REPORT_TYPE
		{
			REPORT_TYPE_COIN = 0,
			EA3_EACOIN_REPORT_SYSTEM = 1,
		}

		/// <summary>A period's income: summary values per day/week/hour, -1 where no data; processing != 0 while the server still counts.</summary>
		public partial struct ea3_eacoin_log_sum
		{
			public int today, average, total;
			public int[] summary;
			public string sumfrom, sumto;
			public int processing;
		}
		public partial struct ea3_eacoin_log_month
		{
			public int year, month, mdays;
			public int[] summary;
		}
		public partial struct ea3_eacoin_log_months
		{
			public ea3_eacoin_log_month[] monthly;
			public int monthly_len;
			public string sumfrom, sumto;
			public int processing;
		}
		public partial struct ea3_eacoin_log_detail_item
		{
			public string date, cardno;
			public int consume, service;
		}
		public partial struct ea3_eacoin_log_detail
		{
			public ea3_eacoin_log_detail_item[] detail;
			public int detail_len;
			public string sumdate;
			public int balance;
			public int processing;
		}
		public partial struct ea3_eacoin_logs
		{
			public ea3_eacoin_log_sum last7days, last52weeks, eachday, eachhour;
			public ea3_eacoin_log_months lastmonths;
			public ea3_eacoin_log_detail detail;
		}
	}

	public static partial class AvsEa3Coin
	{
		static int? s_Balance;                       // null: no e-money account (unpaid)
		static readonly Dictionary<string, string> s_CheckedIn = new Dictionary<string, string>(); // slot -> PIN given at check-in
		static readonly Dictionary<string, int> s_Extra = new Dictionary<string, int>();
		static EA3_EACOIN_ERROR s_Checkin = EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_FAILED;
		static EA3_EACOIN_ERROR s_Consume = EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_FAILED;
		static EA3_EACOIN_ERROR s_General = EA3_EACOIN_ERROR.ERR_SERVICE_UNAVAILABLE;
		static int s_TotalConsume, s_LastNotch;

		/// <summary>For a test only: gives the e-money account this balance (null removes it again, back to unpaid).</summary>
		public static void SetBalanceForTest(int? balance)
		{
			s_Balance = balance;
			if (balance == null) { s_CheckedIn.Clear(); s_Extra.Clear(); s_OperatorPass = FactoryOperatorPass; }
		}
		static bool Available => s_Balance != null;

		public static EA3_EACOIN_STATUS Ea3EacoinGetStatus() =>
			Available ? EA3_EACOIN_STATUS.EA3_EACOIN_STATUS_OK : EA3_EACOIN_STATUS.EA3_EACOIN_STATUS_NOT_AVAILABLE;
		public static bool Ea3EacoinQuerySessionIsOpen(string slot) => Available && s_CheckedIn.ContainsKey(slot);

		public static EA3_EACOIN_ERROR Ea3EacoinCheckin(string slot, CardType type, string uid, string password)
		{
			if (!Available || string.IsNullOrEmpty(uid)) { s_Checkin = EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_FAILED; return s_Checkin; }
			s_CheckedIn[slot] = password;
			s_Checkin = EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE;
			return EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE;
		}
		public static EA3_EACOIN_ERROR Ea3EacoinQueryCheckinStatus(string slot) => s_Checkin;
		public static EA3_EACOIN_ERROR Ea3EacoinCheckout(string slot)
		{
			s_CheckedIn.Remove(slot);
			return EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE;
		}
		public static EA3_EACOIN_ERROR Ea3EacoinQuertReauthNeed(string slot) => EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE;
		/// <summary>Re-authenticates the open session: the PIN must be the one given at check-in (AUTH_ERROR, -6, when not).</summary>
		public static EA3_EACOIN_ERROR Ea3EacoinReauth(string slot, string password) =>
			!Ea3EacoinQuerySessionIsOpen(slot) ? EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_FAILED
			: s_CheckedIn[slot] == password ? EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE : EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_AUTH_ERROR;

		/// <summary>Price of an article, from the settings file (PRICE).</summary>
		public static int Ea3EacoinQueryPrice(string articlePath) => (int)PlatformSettings.GetLong("PRICE");

		/// <summary>Pays the article from the checked-in account: fails without a session, NOASSET when the balance is short.</summary>
		public static EA3_EACOIN_ERROR Ea3EacoinConsume(string articlePath)
		{
			int price = Ea3EacoinQueryPrice(articlePath);
			if (!Available || s_CheckedIn.Count == 0) s_Consume = EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_FAILED;
			else if (s_Balance.Value < price) s_Consume = EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NOASSET;
			else
			{
				s_Balance -= price;
				s_TotalConsume += price;
				s_LastNotch = price;
				s_Consume = EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE;
			}
			return s_Consume;
		}
		public static EA3_EACOIN_ERROR Ea3EacoinQueryConsumeStatus(string articlePath) => s_Consume;
		public static int Ea3EacoinQueryBalance(string slot) => Ea3EacoinQuerySessionIsOpen(slot) ? s_Balance.Value : 0;
		public static uint Ea3EacoinQueryLastNotch(string slot) => (uint)s_LastNotch;
		public static uint Ea3EacoinQueryTotalConsume(string slot) => (uint)s_TotalConsume;
		public static EA3_EACOIN_ERROR Ea3EacoinQueryConsumeExcess(string slot) => EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE;

		public static EA3_EACOIN_ERROR Ea3EacoinAbort() { s_CheckedIn.Clear(); return EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE; }
		public static EA3_EACOIN_ERROR Ea3EacoinQueryAbortStatus() => EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE;

		/// <summary>Reports sent so far.</summary>
		public static readonly List<REPORT_TYPE> Reports = new List<REPORT_TYPE>();
		public static EA3_EACOIN_ERROR Ea3EacoinReport(REPORT_TYPE type) { Reports.Add(type); return EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE; }

		/// <summary>Limit of the operator's extra supply (SUPPLY_LIMIT in the settings file), and the extra set per slot.</summary>
		public static int Ea3EacoinQuerySupplyLimit() => (int)PlatformSettings.GetLong("SUPPLY_LIMIT");
		public static int Ea3EacoinQueryExtra(string slot) => s_Extra.TryGetValue(slot, out var v) ? v : 0;
		public static EA3_EACOIN_ERROR Ea3EacoinSupplyExtra(string slot, int value)
		{
			s_Extra[slot] = Math.Clamp(value, 0, Math.Max(Ea3EacoinQuerySupplyLimit(), 0));
			return EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE;
		}

		// Operator requests to the e-money server (password change, income log, player log): unavailable without an account;
		// with one, the operator password (factory "0000") is checked (ERR_AUTH when wrong), and a player's log needs a card.
		const string FactoryOperatorPass = "0000";
		static string s_OperatorPass = FactoryOperatorPass;
		public static readonly Func<string, string, EA3_EACOIN_ERROR> Ea3EacoinOpchpass = (oldPass, newPass) =>
		{
			if (Request(oldPass == s_OperatorPass) == EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE) s_OperatorPass = newPass;
			return s_General;
		};
		public static readonly Func<string, EA3_EACOIN_ERROR> Ea3EacoinIncomelog = pass => Request(pass == s_OperatorPass);
		public static readonly Func<CardType, string, string, EA3_EACOIN_ERROR> Ea3EacoinPlayerlog = (type, cardId, pass) =>
			!Available || !string.IsNullOrEmpty(cardId) ? Request(true) : s_General = EA3_EACOIN_ERROR.AVSEA3COIN_CARD_NG;
		public static readonly Func<EA3_EACOIN_ERROR> Ea3EacoinQuertGeneralStatus = () => s_General;
		static EA3_EACOIN_ERROR Request(bool authorised) => s_General =
			!Available ? EA3_EACOIN_ERROR.ERR_SERVICE_UNAVAILABLE : authorised ? EA3_EACOIN_ERROR.EA3_EACOIN_ERROR_NONE : EA3_EACOIN_ERROR.EA3_EACOIN_ERR_AUTH;

		public delegate int IncomelogGetFunc(ref ea3_eacoin_logs logs);
		public delegate int PlayerlogGetFunc(ref ea3_eacoin_log_detail log);
		/// <summary>No income has been collected: every value is -1 (no data), nothing is processing.</summary>
		public static readonly IncomelogGetFunc Ea3EacoinIncomelogGet = (ref ea3_eacoin_logs logs) =>
		{
			ea3_eacoin_log_sum Sum(int n) => new ea3_eacoin_log_sum { today = -1, average = -1, total = -1, summary = Fill(n), sumfrom = "", sumto = "" };
			var months = new ea3_eacoin_log_month[2];
			for (int i = 0; i < months.Length; i++) months[i] = new ea3_eacoin_log_month { summary = Fill(31) };
			logs = new ea3_eacoin_logs
			{
				last7days = Sum(7), last52weeks = Sum(52), eachday = Sum(7), eachhour = Sum(24),
				lastmonths = new ea3_eacoin_log_months { monthly = months, monthly_len = 0, sumfrom = "", sumto = "" },
				detail = EmptyDetail(),
			};
			return 0;
		};
		/// <summary>No play has been logged; the player's balance is the account's.</summary>
		public static readonly PlayerlogGetFunc Ea3EacoinPlayerlogGet = (ref ea3_eacoin_log_detail log) => { log = EmptyDetail(); log.balance = s_Balance ?? 0; return 0; };
		static int[] Fill(int n) { var a = new int[n]; Array.Fill(a, -1); return a; }
		static ea3_eacoin_log_detail EmptyDetail() => new ea3_eacoin_log_detail { detail = new ea3_eacoin_log_detail_item[0], sumdate = "" };
	}
}
