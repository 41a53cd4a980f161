// The test menu's virtual-coin pages: price pattern and schedule saved and read back; with an e-money account the test opens,
// the income log, player's log and supply pages do their job and return to VirtualCoinMain.
using System.IO;
using System.Linq;
using System.Reflection;
using CYNEBEX;
using TestModeSkeleton;
using TestModeSkeleton.CabinetDef;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestModeTests;

public class TestModeVirtualCoinTests
{
	static string Notice() => ((Text)typeof(TestModeNotice).GetField("messageText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameObject.Find("TestModeMain").GetComponent<TestModeNotice>())).text;
	static string SubSubTitle() => GameObject.Find("TestModeMain/Canvas/Title/SubSub/Text").GetComponent<Text>().text;
	static void Type(string digits) { foreach (var c in digits) Press(KeyCode.Keypad0 + (c - '0'), 2); }
	static void Closed(string page, string hub) => Assert.True(Engine.RunUntil(() => Page(page) == null && Selected(Page(hub)) != null, 600), page + " stuck");

	/// <summary>The cabinet I/O as the test menu reads cards through it, with one card on the reader.</summary>
	public class CardIO : DispatchProxy
	{
		public IOBehaviour Inner; public CardUid Card;
		protected override object Invoke(MethodInfo m, object[] a) => m.Name == nameof(IOBehaviour.GetCardUid) ? Card : m.Invoke(Inner, a);
	}

	[Fact]
	public void PatternAndScheduleChangesAreSavedAndReadBack()
	{
		Menu();
		Open("TestModeMain", "VirtualCoinMain");
		Open("VirtualCoinMain", "OperationSettings");
		// The second Pattern element edits pattern 2: rate 99.9 %, applied to every content.
		Select("OperationSettings", "Pattern");
		Press(KeyCode.DownArrow);
		Open("OperationSettings", "Pattern");
		Assert.Equal(VirtualCoinDef.Patterns.P2, Pattern.CurrentPattern);
		Select("Pattern", "BasicRate");
		Press(KeyCode.LeftArrow);
		Select("Pattern", "BalanceOfCredit");
		Press(KeyCode.RightArrow); Press(KeyCode.RightArrow);
		SaveAndExit("Pattern");
		Closed("Pattern", "OperationSettings");
		// Today (the business day starts at 05:00) takes pattern 2.
		var t = CabinetManager.Clock.GetTime();
		if (t.Hour < 5) t = t.AddDays(-1);
		var day = CabinetManager.Clock.IsHoliday(t) ? 7 : (int)t.DayOfWeek;
		Open("OperationSettings", "Schedule");
		Select("Schedule", new[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Holiday" }[day]);
		Press(KeyCode.RightArrow);
		SaveAndExit("Schedule");
		Closed("Schedule", "OperationSettings");

		var prices = File.ReadAllText(Path.Combine(Engine.RunFolder, "dev/nvram/eacoin.xml"));
		Assert.Contains("<start __type=\"u16\">99</start>", prices);
		Assert.Contains("<dress_gacha5 __type=\"u16\">499</dress_gacha5>", prices);
		CabinetManager.VirtualCoin.Data.Default();
		RestartCabinet();
		Assert.Equal(CabinetSerializer.Result.Ok, CabinetManager.LoadResult[CabinetManager.VirtualCoin.ToString()]);
		var p = CabinetManager.VirtualCoin.Data.Patterns[1];
		Assert.Equal((999, VirtualCoinDef.BalanceOfCredit.MoreImbalance), (p.BasicRate, p.BalanceOfCredit));
		Assert.Equal(VirtualCoinDef.Patterns.P2, CabinetManager.VirtualCoin.Data.Schedules[day]);
		Assert.Equal(VirtualCoinDef.Patterns.P1, CabinetManager.VirtualCoin.Data.Schedules[(day + 1) % 8]);
	}

	[Fact]
	public void WithAnAccountTheLogAndSupplyPagesDoTheirJobAndReturn()
	{
		Menu();
		CabinetManager.Lang.Data.TestModeLanguage = LanguageOptionsDef.TestMode.English;	// the texts below as the English menu shows them
		AvsEa3Coin.SetBalanceForTest(700);
		try
		{
			File.WriteAllText(PlatformSettings.PathOf, "{\"SUPPLY_LIMIT\":\"1000\"}");
			PlatformSettings.Reload();
			Open("TestModeMain", "VirtualCoinMain");

			// Income log: LEFT+RIGHT changes the operator password (factory 0000), the old one is then refused, the new one shows the logs.
			Open("VirtualCoinMain", "IncomeLog");
			Engine.SetKey(KeyCode.LeftArrow, true); Engine.SetKey(KeyCode.RightArrow, true); Engine.RunFrames(3);
			Engine.SetKey(KeyCode.LeftArrow, false); Engine.SetKey(KeyCode.RightArrow, false); Engine.RunFrames(3);
			Type("0000"); Type("1234"); Type("1234");
			Assert.True(Engine.RunUntil(() => Notice() == "PASSWORD RESET", 10), Notice());
			Closed("IncomeLog", "VirtualCoinMain");
			Open("VirtualCoinMain", "IncomeLog");
			Type("0000");
			Assert.True(Engine.RunUntil(() => Notice() == "INCORRECT PASSWORD", 10), Notice());
			Closed("IncomeLog", "VirtualCoinMain");
			Open("VirtualCoinMain", "IncomeLog");
			Type("1234");
			Assert.True(Engine.RunUntil(() => SubSubTitle() == "COIN DATA OF LAST 7 DAYS", 300));
			Press(KeyCode.RightArrow);
			Assert.Equal("COIN DATA OF LAST 2 MONTHS", SubSubTitle());
			Press(KeyCode.Return);
			Closed("IncomeLog", "VirtualCoinMain");

			// Player's log: the card on the reader, then its password; the log shows the account's balance.
			var io = DispatchProxy.Create<IOBehaviour, CardIO>();
			((CardIO)(object)io).Inner = (IOBehaviour)typeof(UJKIO).GetField("m_Current", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UJKIO.Instance);
			UJKIO.ReplaceBehaviour(io);
			Open("VirtualCoinMain", "PlayersLog");
			((CardIO)(object)io).Card = new CardUid(AvsTypes.CardType.FELICA, "E004010000000001");
			Engine.RunFrames(3);
			Type("5678");
			var info = (Text)typeof(PlayersLog).GetField("logInfoText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Page("PlayersLog"));
			Assert.True(Engine.RunUntil(() => info.text.EndsWith(" 700"), 300), info.text);
			Press(KeyCode.Return);
			Closed("PlayersLog", "VirtualCoinMain");

			// Supply: two steps up, saved for the player slot.
			var before = AvsEa3Coin.Ea3EacoinQueryExtra("/opt/eacoin/slot1/player");
			Open("VirtualCoinMain", "Supply");
			Select("Supply", "ExtraPaseli");
			Press(KeyCode.RightArrow); Press(KeyCode.RightArrow);
			SaveAndExit("Supply");
			Closed("Supply", "VirtualCoinMain");
			Assert.Equal(before + 2, AvsEa3Coin.Ea3EacoinQueryExtra("/opt/eacoin/slot1/player"));
		}
		finally
		{
			UJKIO.ReplaceBehaviour(null);
		}
	}
}
