// The operator's test menu: reaching its pages, the cabinet settings store and QC mode.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TestModeSkeleton;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class TestModeTests
{
	/// <summary>Behind the licence check: the frame's test scene with the cabinet I/O started, until the main menu takes keys.</summary>
	internal static List<string> Menu()
	{
		AcError.Clear();
		var log = Run.Scene("AcFrameEmpty");
		UJKIO.Instance.Startup();
		typeof(CabinetManager).GetProperty("IsStartup").SetValue(null, false);
		Assert.True(Engine.RunUntil(() => UJKIO.Instance.startupStatus == UJKIO.StartupStatus.Finish, 300));
		SceneManager.LoadScene("AcFrameTest");
		Assert.True(Engine.RunUntil(() => Page("TestModeMain") != null && Selected(Page("TestModeMain")) != null && log.Has("SetAllLamps"), 600));
		Engine.RunFrames(5);
		return log;
	}

	internal static TestModeBase Page(string scene)
	{
		var s = SceneManager.GetSceneByName(scene);
		return s.IsValid() ? s.GetRootGameObjects().Select(g => g.GetComponent<TestModeBase>()).FirstOrDefault(c => c != null) : null;
	}

	internal static List<TestModeMenuElement> Elements(TestModeBase page) =>
		(List<TestModeMenuElement>)typeof(TestModeBase).GetField("menuElements", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(page);

	internal static TestModeMenuElement Selected(TestModeBase page) => page == null ? null : Elements(page).FirstOrDefault(e => e.State == TestModeMenuElement.TextState.Selecting);

	/// <summary>Moves the cursor down (the arrow key) to the element of that event and mode.</summary>
	internal static void Select(string scene, string ev, TestModeMenuElement.EventMode? mode = null)
	{
		Engine.RunUntil(() => Selected(Page(scene)) != null, 600);
		var page = Page(scene);
		Assert.True(page != null, scene + " missing; scenes: " + string.Join(",", Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name + "[" + string.Join("|", SceneManager.GetSceneAt(i).GetRootGameObjects().Select(g => g.name)) + "]")));
		for (int i = 0; i < 40 && !(Selected(page)?.Event == ev && (mode == null || Selected(page).Mode == mode)); i++) { Engine.PressKey(KeyCode.DownArrow); Engine.RunFrames(2); }
		Assert.True(ev == Selected(page)?.Event, scene + ": " + string.Join(",", Elements(page).Select(e => e.Event + "/" + e.State)));
	}

	internal static void Press(KeyCode key, int frames = 3) { Engine.PressKey(key); Engine.RunFrames(frames); }

	/// <summary>Opens a page from its hub and waits until it is loaded.</summary>
	internal static void Open(string hub, string page) { Select(hub, page); Press(KeyCode.Return, 10); Assert.True(Engine.RunUntil(() => Page(page) != null, 600), page); Engine.RunFrames(5); }

	/// <summary>Leaves a page through its save-and-exit element.</summary>
	internal static void SaveAndExit(string page)
	{
		Select(page, "", TestModeMenuElement.EventMode.SaveAndExit);
		Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => Page(page) == null, 400), page + " stuck");
	}

	/// <summary>The secret command: after a quiet spell, three TEST presses within a second, the third held over two seconds.</summary>
	internal static void SecretCommand()
	{
		Engine.RunFrames(200);
		for (int i = 0; i < 2; i++) Press(KeyCode.F1, 4);
		Assert.True(Program.Keys("F1:150"));	// held, as an input line of the start holds it
		Engine.RunFrames(153);
	}

	/// <summary>Opens a page from its hub and leaves it again: its Exit element, else SERVICE or the Return key.</summary>
	internal static string Visit(List<string> log, string hub, string page)
	{
		Select(hub, page, TestModeMenuElement.EventMode.NextScene);
		Press(KeyCode.Return, 10);
		if (!Engine.RunUntil(() => Page(page) != null, 600)) return page + ": not loaded";
		Engine.RunFrames(60);
		var els = Elements(Page(page));
		if (Selected(Page(page)) != null && els.Any(e => e.Mode == TestModeMenuElement.EventMode.Exit && e.IsSelectable))
		{
			Select(page, "", TestModeMenuElement.EventMode.Exit);
			Press(KeyCode.Return, 10);
		}
		foreach (var k in new[] { KeyCode.F2, KeyCode.Return, KeyCode.F1 })
		{
			if (Engine.RunUntil(() => Page(page) == null, 200)) break;
			if (k == KeyCode.F1) { Engine.SetKey(KeyCode.F1, true); Engine.RunFrames(3); Press(KeyCode.F2); Engine.SetKey(KeyCode.F1, false); }
			else Press(k, 5);
			log.Add("pressed " + k);
		}
		return page + ": " + (Engine.RunUntil(() => Page(page) == null, 200) ? "back" : "stuck");
	}

	/// <summary>The settings store as the next start finds it: CabinetManager started again over the run folder.</summary>
	internal static void RestartCabinet()
	{
		typeof(CabinetManager).GetProperty("IsStartup").SetValue(null, false);
		CabinetManager.Startup();
		Engine.Step();
	}

	[Fact]
	public void EveryPageIsReachedThroughItsHubAndBack()
	{
		var log = Menu();
		var res = new List<string>();
		foreach (var (hub, p) in new[] { ("IOCheckMain", "InputCheck"), ("IOCheckMain", "AnalogStickCheck"), ("IOCheckMain", "LampCheck"), ("IOCheckMain", "MechanismCheck"),
			("IOCheckMain", "ICCardCheck"), ("IOCheckMain", "TouchPanelCheck"), ("IOCheckMain", "TrackballCheck"), ("IOCheckMain", "IOCount"),
			("NetworkOptions", "NetworkCheck"), ("OperationSettings", "Pattern"), ("OperationSettings", "Schedule") })
		{
			if (hub == "OperationSettings" && Page("VirtualCoinMain") == null) { Select("TestModeMain", "VirtualCoinMain"); Press(KeyCode.Return, 10); }
			if (Page(hub) == null) { Select(hub == "OperationSettings" ? "VirtualCoinMain" : "TestModeMain", hub); Press(KeyCode.Return, 10); }
			res.Add(Visit(log, hub, p));
			Assert.True(res.Last().EndsWith(": back"), res.Last());
			if (p == "IOCount" || p == "NetworkCheck" || p == "Schedule")
			{
				Select(hub, "", TestModeMenuElement.EventMode.Exit);
				Press(KeyCode.Return);
				res.Add(hub + ": " + (Engine.RunUntil(() => Page(hub) == null, 300) ? "back" : "stuck"));
			}
		}
		// The e-money stand-in reports the service unavailable, so its log and supply pages stay closed.
		Assert.All(Elements(Page("VirtualCoinMain")).Where(e => e.Event == "IncomeLog" || e.Event == "PlayersLog" || e.Event == "Supply"), e => Assert.False(e.IsSelectable));
		Select("VirtualCoinMain", "", TestModeMenuElement.EventMode.Exit);
		Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => Page("VirtualCoinMain") == null, 300));
		foreach (var p in new[] { "ScreenCheck", "ColorCheck", "SoundOptions", "GameOptions", "CoinOptions", "BookKeeping",
		   "Clock", "LanguageOptions", "SystemInformation", "RomCheck", "ServiceButtonLog", "AllFactorySettings" })
			res.Add(Visit(log, "TestModeMain", p));
		Assert.All(res, r => Assert.EndsWith(": back", r));
		Assert.False(log.Has("[Exception]"), string.Join("\n", log.Where(l => l.StartsWith("[Exception]"))));

		// The menu's own exit unloads it, and the frame goes back to its main mode.
		Select("TestModeMain", "", TestModeMenuElement.EventMode.Exit);
		Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => Page("TestModeMain") == null, 300));
		Assert.False(CabinetManager.IsQCMode);
	}

	[Fact]
	public void SettingChangedOnAPageIsSavedAndReadOnTheNextStart()
	{
		Menu();
		CabinetManager.Lang.Data.Default();
		var before = CabinetManager.Lang.Data.TestModeLanguage;
		var title = GameObject.Find("TestModeMain/Canvas/Title/Main/Text").GetComponent<UnityEngine.UI.Text>();
		Assert.Equal("メインメニュー", title.text);
		Open("TestModeMain", "LanguageOptions");
		Select("LanguageOptions", "TestMode");
		Press(KeyCode.RightArrow);
		SaveAndExit("LanguageOptions");
		var changed = CabinetManager.Lang.Data.TestModeLanguage;
		Assert.NotEqual(before, changed);
		Assert.Equal("MAIN MENU", title.text);	// the menu shows its text in the language just set
		var file = Path.Combine(Engine.RunFolder, "dev/nvram/cb_lang.xml");
		Assert.True(File.Exists(file));

		// The next start from the same run folder reads it.
		CabinetManager.Lang.Data.Default();
		var boot = Run.BootIn(Engine.RunFolder);
		Assert.True(Engine.RunUntil(() => boot.Has("common.prefab loaded"), 300));
		Assert.Equal(CabinetSerializer.Result.Ok, CabinetManager.LoadResult[CabinetManager.Lang.ToString()]);
		Assert.Equal(changed, CabinetManager.Lang.Data.TestModeLanguage);

		// A damaged file fails its MD5 check and the defaults stay.
		var bytes = File.ReadAllBytes(file);
		int at = System.Text.Encoding.ASCII.GetString(bytes).IndexOf("TestModeLanguage>") + 17;
		bytes[at] ^= 1;
		File.WriteAllBytes(file, bytes);
		CabinetManager.Lang.Data.Default();
		RestartCabinet();
		Assert.Equal(CabinetSerializer.Result.FileHashError, CabinetManager.LoadResult[CabinetManager.Lang.ToString()]);
		Assert.Equal(before, CabinetManager.Lang.Data.TestModeLanguage);
	}

	[Fact]
	public void TestFromACheckSettingsErrorLeadsThroughTheSecretCommandToQcMode()
	{
		var log = Run.Boot();
		Assert.True(Engine.RunUntil(() => log.Has("chage mode Diagnostic -> Error"), 900));
		try
		{
			// Behind the licence check: the diagnostics count as finished, the game runs and raises a CheckSettings error.
			Engine.RunFrames(60);
			AcError.Clear();
			AcFrameRoot.ChangeMode(AcSceneMode.Initial);
			typeof(AcFrameDiagnostic).GetProperty("diagnosticFinish").SetValue(null, true);
			AcFrameRoot.ChangeMainMode();
			Assert.True(Engine.RunUntil(() => AcFrameRoot.sceneMode == AcSceneMode.Game && !AcFrameRoot.IsModeChanging, 300));
			AcFrameRoot.ChangeErrorMode(new AcErrorCode(1504, 0));
			Assert.True(Engine.RunUntil(() => AcFrameRoot.sceneMode == AcSceneMode.Error && !AcFrameRoot.IsModeChanging, 300));
			Engine.RunFrames(30);
			Press(KeyCode.F1);
			Assert.True(Engine.RunUntil(() => Selected(Page("TestModeMain")) != null, 900));
			Assert.False(Elements(Page("TestModeMain")).Single(e => e.Event == "QCMode").IsSelectable);

			SecretCommand();
			Assert.Equal("QCMode", Selected(Page("TestModeMain"))?.Event);
			Press(KeyCode.Return);
			Assert.True(Engine.RunUntil(() => AcFrameRoot.sceneMode == AcSceneMode.Qc && SceneManager.GetSceneByName("QC").IsValid(), 900));
			Assert.True(CabinetManager.IsQCMode);
			Assert.IsType<UJKQCIO>(typeof(UJKIO).GetField("m_Current", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(UJKIO.Instance));
		}
		finally
		{
			typeof(AcFrameDiagnostic).GetProperty("diagnosticFinish").SetValue(null, false);
			CabinetManager.IsQCMode = false;
		}
	}
}
