/*
 * This diagnostic item loads saved credits through UJKCreditSave, the component AcFrameRoot
 * attaches to the CreditManager object. ItemStart loads only when CynebexInstance.isActive and the
 * static processed flag is still false. ItemUpdate then reports OK and sets that flag, so later
 * runs skip the load.
 */
using CYNEBEX;
using UnityEngine;

[AcDiagnosticItem("CREDIT", 6)]
public class BootItemCredit : AcDiagnosticItemBase
{
    /// <summary>
    /// This flag is static, so it survives across instances of the item and the load happens once
    /// per process.
    /// </summary>
    private static bool processed;
    private UJKCreditSave creditSave;
    private bool result;
    protected override void ItemStart()
    {
        if(!CynebexInstance.isActive)
        {
            return;
        }
        if(processed)
        {
            return;
        }
        creditSave = UnityEngine.Object.FindObjectOfType<UJKCreditSave>();
        result = creditSave.Load();
    }

    protected override void ItemUpdate()
    {
        if(!CynebexInstance.isActive)
        {
            SetStatusSkip();
        }
        else
        {
            SetStatusOk();
            processed = true;
        }
    }

    protected override void ItemEnd()
    {
        creditSave = null;
    }

    private void OnErrorExit(AcFrameError.ExitReason reason, AcErrorModeData edata)
    {
        if(edata == null)
        {
            return;
        }
        if(edata.error_code.message_code != 2511 || edata.error_code.sub_code != 0)
        {
            return;
        }
        UnityEngine.Object.FindObjectOfType<UJKCreditSave>()?.Clear();
    }
}
