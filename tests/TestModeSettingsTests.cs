// The operator menu's settings pages (clock, coin, sound, factory resets): what they change is saved and reaches its readers.
using System;
using System.IO;
using System.Linq;
using TestModeSkeleton;
using TestModeSkeleton.CabinetDef;
using UnityEngine;
using USnd;
using Xunit;
using static TestModeTests;

public class TestModeSettingsTests
{
	static void Open(string page) => TestModeTests.Open("TestModeMain", page);

	static string Nvram(string file) => Path.Combine(Engine.RunFolder, "dev/nvram", file);

	[Fact]
	public void ClockOffsetAndCoinOptionAreSavedAndUsedOnTheNextStart()
	{
		Menu();
		var offset = CabinetManager.Clock.Data.OffsetTime;
		Open("Clock");
		Select("Clock", "SetTime");
		Press(KeyCode.RightArrow);	// cursor on the hours
		Press(KeyCode.UpArrow);		// +1 h
		for (int i = 0; i < 3; i++) Press(KeyCode.RightArrow);	// minutes, seconds, back to the menu
		SaveAndExit("Clock");
		Assert.Equal(offset + 3600, CabinetManager.Clock.Data.OffsetTime);

		Open("CoinOptions");
		Select("CoinOptions", "CoinSlot");
		// Held Right steps up: once on the press, then on each repeat (two within 28 frames).
		Engine.SetKey(KeyCode.RightArrow, true);
		Engine.RunFrames(28);
		Engine.SetKey(KeyCode.RightArrow, false);
		Engine.RunFrames(2);
		SaveAndExit("CoinOptions");
		Assert.Equal(CoinOptionsDef.CoinSlot.Coin02Credit1, CabinetManager.Coin.Data.CoinSlot);
		var price = File.ReadAllText(Nvram("coin.xml"));
		Assert.Contains("<coin_credit __type=\"u8\">8</coin_credit>", price);

		CabinetManager.Clock.Data.Default();
		CabinetManager.Coin.Data.Default();
		RestartCabinet();
		Assert.Equal(CabinetSerializer.Result.Ok, CabinetManager.LoadResult[CabinetManager.Clock.ToString()]);
		Assert.Equal(offset + 3600, CabinetManager.Clock.Data.OffsetTime);
		Assert.True(CabinetManager.Clock.Data.Initialized);
		Assert.Equal(CoinOptionsDef.CoinSlot.Coin02Credit1, CabinetManager.Coin.Data.CoinSlot);
		var diff = (CabinetManager.Clock.GetTime() - DateTime.UtcNow).TotalSeconds;
		Assert.InRange(diff, offset + 3600 - 2, offset + 3600 + 2);
	}

	[Fact]
	public void VolumesSetOnTheSoundPageReachTheAudioAndAreSaved()
	{
		Menu();
		UJKAudio.Instance.Initialize();
		CabinetManager.Sound.Data.Default();
		Open("SoundOptions");
		Select("SoundOptions", "Volume");
		Press(KeyCode.RightArrow);
		var coin = AudioManager.GetCategoryVolume("COIN");
		Assert.Equal((Math.Pow(10, 21 / 30.0) - 1) / 9, coin, 4);
		Assert.Equal(coin, AudioManager.GetCategoryVolume("BGM"), 4);
		Select("SoundOptions", "Attract");
		Press(KeyCode.LeftArrow);
		var bgm = AudioManager.GetCategoryVolume("BGM");
		Assert.Equal((Math.Pow(10, 21 * 0.9 / 30.0) - 1) / 9, bgm, 4);
		Assert.Equal(coin, AudioManager.GetCategoryVolume("COIN"), 4);
		// The speaker tests play the page's own sounds: the scale, then the phase pair.
		Select("SoundOptions", "ScaleCheck");
		Assert.True(Engine.RunUntil(() => AudioManager.Playing.Any(i => i.label.name.StartsWith("SFX_SCALE")), 300));
		Select("SoundOptions", "PhaseCheck");
		Assert.True(Engine.RunUntil(() => AudioManager.Playing.Any(i => i.label.name == "SFX_PHASE_NORMAL"), 60));
		SaveAndExit("SoundOptions");

		CabinetManager.Sound.Data.Default();
		RestartCabinet();
		Assert.Equal((21, 90), (CabinetManager.Sound.Data.SoundVolume, CabinetManager.Sound.Data.SoundVolumeInAttractMode));
		AudioManager.SetCategoryVolume("BGM", 1f);
		UJKAudio.SetVolumeViaTestModeValue(true);
		Assert.Equal(bgm, AudioManager.GetCategoryVolume("BGM"), 4);
	}

	[Fact]
	public void FactoryElementAndAllFactoryResetAndSave()
	{
		Menu();
		// The page's factory element puts the options back to their defaults, which the save keeps.
		Open("CoinOptions");
		Select("CoinOptions", "Start");
		Press(KeyCode.RightArrow);
		Select("CoinOptions", "", TestModeMenuElement.EventMode.FactorySettings);
		Press(KeyCode.Return);
		SaveAndExit("CoinOptions");
		Assert.Equal(CoinOptionsDef.Start.Credit01, CabinetManager.Coin.Data.Start);
		Assert.Contains("<start __type=\"u8\">1</start>", File.ReadAllText(Nvram("coin.xml")));

		// ALL FACTORY SETTINGS: yes, sure -> every setting but the clock back to defaults and saved.
		CabinetManager.Sound.Data.SoundVolume = 5;
		CabinetManager.Clock.Data.OffsetTime = 600;
		Open("AllFactorySettings");
		for (int i = 0; i < 2; i++) { Press(KeyCode.LeftArrow); Press(KeyCode.Return, 10); }
		Assert.True(Engine.RunUntil(() => File.Exists(Nvram("cb_sound.xml")), 300));
		Assert.Equal(SoundOptionsDef.SoundVolumeSetting.Default, CabinetManager.Sound.Data.SoundVolume);
		Assert.Equal(600, CabinetManager.Clock.Data.OffsetTime);
		Assert.False(File.Exists(Path.Combine(Engine.RunFolder, "dev/raw/delconf")));
		Engine.RunFrames(150);
		Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => Page("AllFactorySettings") == null, 300));

		// The hidden command (three TEST presses, the third held) turns it into the super reset: the clock too, and delconf.
		Open("AllFactorySettings");
		SecretCommand();
		Press(KeyCode.LeftArrow);	// the three presses left the cursor on YES; back to NO, then YES
		for (int i = 0; i < 2; i++) { Press(KeyCode.LeftArrow); Press(KeyCode.Return, 10); }
		Assert.True(Engine.RunUntil(() => File.Exists(Path.Combine(Engine.RunFolder, "dev/raw/delconf")), 300));
		Assert.Equal(ClockDef.OffsetTimeSetting.Default, CabinetManager.Clock.Data.OffsetTime);
	}
}
