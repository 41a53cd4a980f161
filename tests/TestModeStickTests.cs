// The test menu's analog stick check: the 3-step calibration from keys, stored in the settings and read on the next start.
using System.IO;
using TestModeSkeleton;
using UnityEngine;
using Xunit;
using static TestModeTests;

public class TestModeStickTests
{
	static void Hold(KeyCode key, bool down, int frames) { Engine.SetKey(key, down); Engine.RunFrames(frames); }

	[Fact]
	public void CalibrationIsSavedAndReadOnTheNextStart()
	{
		Menu();
		var d = CabinetManager.AStick.Data;
		d.Default();
		Open("TestModeMain", "IOCheckMain");
		Open("IOCheckMain", "AnalogStickCheck");
		Engine.RunFrames(55);
		// Left and Right together start the calibration. Step 1: the centre is where the stick stands (held up).
		Assert.True(Program.Keys("LeftArrow+RightArrow:3"));	// as an input line of the start presses them
		Engine.RunFrames(6);
		Hold(KeyCode.UpArrow, true, 40);
		Press(KeyCode.Return, 1);
		// Step 2: the range, 1000 either side of the centred stick, widened downwards.
		Hold(KeyCode.UpArrow, false, 3);
		Hold(KeyCode.DownArrow, true, 40);
		Hold(KeyCode.DownArrow, false, 3);
		Press(KeyCode.Return, 40);
		// Step 3: the dead zone, raised by Right.
		for (int i = 0; i < 3; i++) Press(KeyCode.RightArrow, 3);
		Press(KeyCode.Return, 200);
		// Leaving asks whether to save: Yes.
		Press(KeyCode.Return, 10);
		Press(KeyCode.RightArrow);
		Press(KeyCode.Return);
		Assert.True(Engine.RunUntil(() => Page("AnalogStickCheck") == null, 400));

		var saved = (d.X.Center, d.X.Min, d.X.Max, d.Y.Center, d.Y.Min, d.Y.Max, d.IgnorePercent, d.Initialized);
		Assert.Equal((0x8000, 0x8000 - 1000, 0x8000 + 1000, 0xFFFF, 0, 0x8000 + 1000, 13, true), saved);
		Assert.True(File.Exists(Path.Combine(Engine.RunFolder, "dev/nvram/cb_astick.xml")));

		d.Default();
		RestartCabinet();
		d = CabinetManager.AStick.Data;
		Assert.Equal(saved, (d.X.Center, d.X.Min, d.X.Max, d.Y.Center, d.Y.Min, d.Y.Max, d.IgnorePercent, d.Initialized));
		d.Default();	// the settings are static: later tests start from the defaults
	}
}
