// Cabinet I/O: keys through the start reach UJKIO and AcIO as their buttons; -io starts the hardware back end, whose
// absent serial port ends in the code's own error; the IO counters add up and clear; an LED wave lights its colours.
using System;
using System.Diagnostics;
using System.Linq;
using ChaseGame.System;
using TestModeSkeleton;
using UnityEngine;
using Xunit;

public class IoTests
{
	static bool IoStarted() => UJKIO.isInstanceExists && UJKIO.Instance.startupStatus == UJKIO.StartupStatus.Finish;

	[Fact]
	public void KeyThroughTheStartReachesUjkioAndAcIoAsItsButton()
	{
		var log = Run.Boot();
		Assert.True(Engine.RunUntil(() => IoStarted() && log.Has("diagnostic BootItemIO : Ok"), 2000));
		Assert.IsType<DebugIO>(UJKIO.GetMainBehaviour());
		var io = AcIO.GetIO();

		Engine.PressKey(KeyCode.F1);
		Engine.Step();
		Assert.True(UJKIO.IsTrigger(BooleanInputType.Test));
		Assert.False(UJKIO.GetBoolean(BooleanInputType.Service));
		Assert.True(io.GetDigital(AcIOKey.TEST).isTrigger);
		Assert.False(io.GetDigital(AcIOKey.SERVICE).isPress);
		Assert.True(log.Has("DebugIO: F1 -> Test"));

		Engine.Step();
		Assert.True(UJKIO.IsRelease(BooleanInputType.Test));
		Engine.SetKey(KeyCode.X, true);
		Engine.Step();
		Assert.True(UJKIO.GetBoolean(BooleanInputType.Skill) && UJKIO.IsDecideTrigger());
		Engine.SetKey(KeyCode.X, false);

		uint coins = io.GetCount(AcIOKey.COIN_THROW_COUNT).count;
		Engine.PressKey(KeyCode.F3);
		Engine.Step();
		Assert.Equal(coins + 1, io.GetCount(AcIOKey.COIN_THROW_COUNT).count);
	}

	[Fact]
	public void IoOptionStartsHardwareBackEndAndAbsentSerialPortEndsInItsError()
	{
		// As BootItemIO starts the IO, with "-io" on the command line.
		var log = Run.Scene("AcFrameEmpty");
		Engine.CommandLine = new[] { "Game", "-io" };
		AcError.Clear();
		UJKIO.Instance.Startup();
		Assert.IsType<UJKHardwareIO>(UJKIO.GetMainBehaviour());
		// The serial manager tries the port 11 times, 3 s apart, before it gives up.
		var clock = Stopwatch.StartNew();
		while (!IoStarted() && clock.Elapsed < TimeSpan.FromSeconds(90)) { Engine.Step(); System.Threading.Thread.Sleep(5); }
		Assert.True(UJKIO.IsError());
		Assert.Equal(1521, UJKIO.GetErrorCode().message_code);
		Assert.Equal(1, UJKIO.GetErrorCode().sub_code);
		Assert.True(log.Has("SerialPort.Open"));
		Engine.Step();
		Assert.True(AcError.HaveError());
		Assert.Equal(1521, AcError.Get().error_code.message_code);
	}

	[Fact]
	public void HeadlessServerStartsTheKeyboardIo()
	{
		// As BootItemIO starts the IO, with "-batchmode" (the headless server) on the command line.
		Run.Scene("AcFrameEmpty");
		Engine.CommandLine = new[] { "Game", "-batchmode" };
		UJKIO.Instance.Startup();
		Assert.True(Engine.RunUntil(IoStarted, 60));
		Assert.IsType<DebugIO>(UJKIO.GetMainBehaviour());
	}

	[Fact]
	public void IoCountsAddUpPerPlayAndClear()
	{
		// Behind the licence check, as AcFrameRoot joins them: the cabinet settings, the common prefab's counter, the IO.
		Run.Scene("AcFrameEmpty");
		CabinetManager.Startup();
		new GameObject("UJKIOCount").AddComponent<UJKIOCount>();
		UJKIO.Instance.Startup();
		Assert.True(Engine.RunUntil(() => IoStarted() && UJKIOCount.instance != null, 60));
		Engine.SetKey(KeyCode.RightArrow, true);
		Engine.RunFrames(5);
		Engine.SetKey(KeyCode.RightArrow, false);
		Engine.PressKey(KeyCode.Z);
		Engine.RunFrames(2);
		Assert.Equal(1u, UJKIOCount.instance.getIOCount(IOCounter.Kind.AnalogStick_Op_R));
		Assert.Equal(1u, UJKIOCount.instance.getIOCount(IOCounter.Kind.JoyStickButton_Op));
		Assert.Equal(0u, UJKIOCount.instance.getIOCount(IOCounter.Kind.AnalogStick_Op_L));

		UJKIOCount.instance.EndAndSave();
		var data = CabinetManager.IOCounter.Data;
		Assert.Equal(1ul, data.count);
		Assert.Equal(1ul, data.records[(int)IOCounter.Kind.AnalogStick_Op_R].sum);
		Assert.Equal(0u, data.records[(int)IOCounter.Kind.AnalogStick_Op_L].max);

		CabinetManager.IOCounter.SuperFactory();
		Assert.Equal(0ul, data.count);
		Assert.Equal(0ul, data.records[(int)IOCounter.Kind.AnalogStick_Op_R].sum);
	}

	[Fact]
	public void LedWavePatternLightsItsColours()
	{
		Run.Scene("AcFrameEmpty");
		UJKIO.Instance.Startup();
		var led = LedAnimationManager.Instance;
		Assert.True(Engine.RunUntil(() => led.IsLoadCompleted && IoStarted(), 300));

		// As the LED editor plays a named animation: "Title" lights the whole title bar red (AllLit), side bar untouched.
		led.PlayLedAnimation("Title");
		Assert.True(Engine.RunUntil(() => led.GetColorState(ByteArrayOutputType.TapeLED_TitlePanel)[0].r == 255, 10));
		var title = led.GetColorState(ByteArrayOutputType.TapeLED_TitlePanel);
		Assert.Equal(48, title.Length);
		Assert.All(title, c => Assert.Equal(new Color32(255, 0, 0, 255), c));
		Assert.All(led.GetColorState(ByteArrayOutputType.TapeLED_SidePanel), c => Assert.Equal(0, c.r + c.g + c.b));

		// It fades out and the bar goes dark again.
		Engine.RunFrames(20);
		Assert.True(led.IsFinishAnimation);
		Assert.All(led.GetColorState(ByteArrayOutputType.TapeLED_TitlePanel), c => Assert.Equal(0, c.r + c.g + c.b));
	}
}
