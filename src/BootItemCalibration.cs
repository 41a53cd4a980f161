/*
 * This diagnostic item rechecks the stick calibration state on every update and maps it to a
 * status.
 */
using UnityEngine;
using CYNEBEX;
[AcDiagnosticItem( "CALIBRATION", 3 )]
public class BootItemCalibration : AcDiagnosticItemBase
{
	protected override void ItemStart()
	{
	}
	protected override void ItemUpdate()
	{
		// Checks run in order: a headless server is OK, a stick that needs initializing is NG
		// 1504-0, an uninitialized stick is skipped, and anything else is OK.
		if (NetworkingsCommandLineArgs.IsHeadlessServer)
		{
			SetStatusOk();
		}
		else if (TestModeSkeleton.CabinetManager.AStick.Data.NeedInitialize)
		{
			SetStatusNg(new AcErrorCode(1504, 0));
		}
		else if (!TestModeSkeleton.CabinetManager.AStick.Data.Initialized)
		{
			SetStatusSkip();
		}
		else
		{
			SetStatusOk();
		}
	}
	
	protected override void ItemEnd()
	{
	}
}
