/*
 * This diagnostic item polls the network boot status from AvsEa3 on every update. It is skipped
 * unless isEa3Boot is true and the process is not a headless server.
 */
using UnityEngine;
using CYNEBEX;
[AcDiagnosticItem( "NETWORK", 5 )]
public class BootItemEamusement : AcDiagnosticItemBase
{
	private enum Step
	{
		BootCheck,
		WaitConfirm,
		Finish
	}

	private static bool s_ResumeErrored;

	protected override void ItemStart()
	{
	}
	protected override void ItemUpdate()
	{
		if (!CynebexInstance.isEa3Boot)
		{
			SetStatusSkip();
			return;
		}
		if (NetworkingsCommandLineArgs.IsHeadlessServer)
		{
			SetStatusSkip();
			return;
		}
		var code = new AvsTypes.EA3_BOOT_CODE();
		int sub = 0;
		var status = AvsEa3.Ea3GetBootStatus(ref code, ref sub);
		if (status == AvsTypes.EA3_BOOT_STATUS.EA3_BOOT_STATUS_RUNNING)
		{
			SetStatusOk();
			return;
		}
		// A code meaning the network is turned off by setting asks for confirmation instead. Any
		// other error is NG once per process, using the boot code and sub code. The static
		// s_ResumeErrored makes later runs report OK instead.
		if (status == AvsTypes.EA3_BOOT_STATUS.EA3_BOOT_STATUS_ERROR)
		{
			if (code == AvsTypes.EA3_BOOT_CODE.EA3BOOT_NOT_USE_BY_SETTING)
			{
				SetEa3Confirm();
				return;
			}
			if (!s_ResumeErrored)
			{
				Debug.Log($"{code}-{sub}");
				SetStatusNg(new AcErrorCode((ushort)code, (ushort)sub));
				s_ResumeErrored = true;
				return;
			}
			SetStatusOk();
			return;
		}
		// Any other non-zero status is NG. A zero status sets nothing in this update, so polling
		// continues.
		if (status != 0)
		{
			Debug.Log($"{code}-{sub}");
			SetStatusNg(new AcErrorCode((ushort)code, (ushort)sub));
		}
	}
	
	protected override void ItemEnd()
	{
	}
}
