/*
 * This diagnostic item starts UJKIO and polls until its startup finishes, then reports OK or NG
 * with UJKIO's error code.
 */
using CYNEBEX;
using System.IO;

[AcDiagnosticItem( "I/O", 0 )]
public class BootItemIO : AcDiagnosticItemBase
{
    private static bool processed;
    protected override void ItemStart()
    {
        if(CynebexInstance.isActive)
        {
            // When the system is active, it creates, or empties, a "bootio" file in the raw path
            // and closes it at once, before I/O startup.
            var file = File.Create(Path.Combine(CYNEBEX.Utility.GetRawPath(), "bootio"));
            file.Close();
        }
        UJKIO.Instance.Startup();
    }

    protected override void ItemUpdate()
    {
        // Until startup reaches Finish, no status is set and the check repeats on the next update.
        if(UJKIO.Instance.startupStatus == UJKIO.StartupStatus.Finish)
        {
            if (UJKIO.IsError())
            {
                SetStatusNg(UJKIO.GetErrorCode());
            }
            else
            {
                SetStatusOk();
            }
        }
    }
    
    protected override void ItemEnd()
    {
    }
}
