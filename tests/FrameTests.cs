// The frame: boot from the start, the licence check's error, and the mode-switch rules.
using UnityEngine;
using Xunit;

public class FrameTests
{
	static void SetDiagnosticFinish(bool value) =>
		typeof(AcFrameDiagnostic).GetProperty("diagnosticFinish").SetValue(null, value);

	[Fact]
	public void BootStopsOnTheSecurityKeyWithError1501()
	{
		AcError.Clear();
		var log = Run.Boot();
		Assert.True(Engine.RunUntil(() => log.Has("chage mode Diagnostic -> Error"), 900));
		Assert.True(log.Has("common.prefab loaded"));
		Assert.True(log.Has("diagnostic BootItemIO : Ok"));
		Assert.True(log.Has("diagnostic BootItemSecurity : Ng"));
		Assert.Equal(1501, AcError.Get().error_code.message_code);
		Assert.Equal(AcErrorLevel.Halt, AcError.Get().level);
		Assert.False(AcFrameDiagnostic.diagnosticFinish);

		// Halt has no exit: TEST and SERVICE leave the error screen where it is.
		Engine.PressKey(KeyCode.F1);
		Engine.PressKey(KeyCode.F2);
		Engine.RunFrames(120);
		Assert.Equal(AcSceneMode.Error, AcFrameRoot.sceneMode);
	}

	[Fact]
	public void ModeRequestsFollowTheFrameRules()
	{
		AcError.Clear();
		var log = Run.Boot();
		Assert.True(Engine.RunUntil(() => log.Has("chage mode Diagnostic -> Error"), 900));
		AcError.Clear();

		// Before the diagnostics finish, the main mode is Diagnostic again.
		AcFrameRoot.ChangeMainMode();
		Assert.True(Engine.RunUntil(() => log.Has("chage mode Error -> Diagnostic"), 300));

		// A pending error request is never overwritten by a return to the main mode, and keeps its first cause.
		AcFrameRoot.ChangeErrorMode(new AcErrorCode(1504, 0));
		AcFrameRoot.ChangeErrorMode(new AcErrorCode(1503, 0));
		AcFrameRoot.ChangeMainMode();
		Assert.True(Engine.RunUntil(() => AcFrameRoot.sceneMode == AcSceneMode.Error && !AcFrameRoot.IsModeChanging, 300));
		Assert.Equal(1504, AcError.Get().error_code.message_code);

		// The Diagnostic scene's own 1501 request can still be pending here; it is withdrawn first.
		Engine.RunFrames(60);
		AcFrameRoot.ChangeMode(AcSceneMode.Initial);
		try
		{
			SetDiagnosticFinish(true);
			TestModeSkeleton.CabinetManager.IsQCMode = true;
			AcFrameRoot.ChangeMainMode();
			Assert.True(Engine.RunUntil(() => AcFrameRoot.sceneMode == AcSceneMode.Qc, 300));
			TestModeSkeleton.CabinetManager.IsQCMode = false;
			AcFrameRoot.ChangeMainMode();
			Assert.True(Engine.RunUntil(() => AcFrameRoot.sceneMode == AcSceneMode.Game, 300));
		}
		finally
		{
			SetDiagnosticFinish(false);
			TestModeSkeleton.CabinetManager.IsQCMode = false;
		}
	}
}
