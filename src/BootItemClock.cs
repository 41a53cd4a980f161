/*
 * This diagnostic item maps the cabinet clock state to a status on every update, in the same order
 * as the calibration item.
 */
using UnityEngine;
using CYNEBEX;
[AcDiagnosticItem( "CLOCK", 2 )]
public class BootItemClock : AcDiagnosticItemBase
{
	protected override void ItemStart()
	{
	}
	protected override void ItemUpdate()
	{
		if (NetworkingsCommandLineArgs.IsHeadlessServer)
		{
			SetStatusOk();
		}
		else if (TestModeSkeleton.CabinetManager.Clock.Data.NeedInitialize)
		{
			// When initialization is needed, the sub code separates the two cases: 1503-0 if the
			// clock is not initialized and 1503-1 if it is.
			if (!TestModeSkeleton.CabinetManager.Clock.Data.Initialized)
			{
				SetStatusNg(new AcErrorCode(1503, 0));
				return;
			}
			SetStatusNg(new AcErrorCode(1503, 1));
		}
		else if (!TestModeSkeleton.CabinetManager.Clock.Data.Initialized)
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
