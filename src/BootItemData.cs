/*
 * This diagnostic item runs a file integrity check through the Bootstrap Fcheck functions. It runs
 * only when the system is active, not a headless server, and in DRM mode. ItemStart reads a JSON
 * record at path holding the soft id code and timestamp of the last successful check. A missing or
 * empty record, or an id that differs from the current one, selects forced mode; otherwise the
 * plain check is used. ItemUpdate moves through Init, Checking and End, and ItemEnd finishes the
 * check only if one was started.
 */
using CYNEBEX;
using System.IO;
using CYNEBEX.IO;
using static CYNEBEX.Bootstrap;

[AcDiagnosticItem("DATA", 4)]
public class BootItemData : AcDiagnosticItemBase
{
    [System.Serializable]
    private class datacheck
    {
        public string lastCheckVer;
        public ulong lastCheckTimestamp;
    }
    private enum Step
    {
        Init,
        Checking,
        End,
    }

    /// <summary>
    /// Reset in ItemStart so each run starts the check from the beginning.
    /// </summary>
    private Step step = Step.Init;
    /// <summary>
    /// Holds whichever mode ItemStart chose. It is passed once to FcheckInit.
    /// </summary>
    private BT_FCHECK_MODE checkMode = BT_FCHECK_MODE.BT_FCHECK_CHECK;

    private const string path = "/dev/nvram/datacheck";

    private bool isDrm;

    private string softidcode;

    protected override void ItemStart()
    {
        step = Step.Init;
        if (CynebexInstance.isActive)
        {
            isDrm = Drm.IsDrmMode();
            if (!isDrm)
            {
                UnityEngine.Debug.Log("filepath.info not found");
            }
            if (isDrm)
            {
                try
                {
                    softidcode = CYNEBEX.Avs.GetSoftIdCode();
                    checkMode = BT_FCHECK_MODE.BT_FCHECK_CHECK;
                    using (var stream = new AvsFileStream(path, AvsTypes.FS_FLAG.FS_O_RDONLY))
                    {
                        if (stream.Length == 0) //かけてない場合は初めて起動したとき
                        {
                            UnityEngine.Debug.Log("datacheck not found.");
                            checkMode = BT_FCHECK_MODE.BT_FCHECK_FORCED;
                        }
                        else
                        {
                            using (var reader = new StreamReader(stream))
                            {
                                var json = UnityEngine.JsonUtility.FromJson<datacheck>(reader.ReadToEnd());
                                UnityEngine.Debug.Log($"Last check ver : {json.lastCheckVer} timestamp : {json.lastCheckTimestamp}");

                                // Example: a record holding id "A" while the current id is "B"
                                // forces a full check. Matching ids keep BT_FCHECK_CHECK.
                                if (json.lastCheckVer.CompareTo(softidcode) != 0)
                                {
                                    checkMode = BT_FCHECK_MODE.BT_FCHECK_FORCED;
                                }
                            }
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                    // A missing file is handled the same as an empty one and selects forced mode.
                    UnityEngine.Debug.Log("datacheck not found.");
                    checkMode = BT_FCHECK_MODE.BT_FCHECK_FORCED;
                }
                catch(System.Exception e)
                {
                    // Other errors are only logged. checkMode keeps the value it held when the
                    // exception was raised.
                    UnityEngine.Debug.LogException(e);
                }
            }
        }
    }

    protected override void ItemUpdate()
    {
        if(NetworkingsCommandLineArgs.IsHeadlessServer)
        {
            SetStatusSkip();
            return;
        }

        if(!CYNEBEX.CynebexInstance.isActive)
        {
            SetStatusSkip();
            return;
        }

        if(!isDrm)
        {
            SetStatusSkip();
            return;
        }
        switch(step)
        {
            case Step.Init:
                UnityEngine.Debug.Log($"checkmode:{checkMode}");
                // FcheckInit is called exactly once per run, and the item then moves to polling.
                FcheckInit(1, checkMode);
                step = Step.Checking;
                break;
            case Step.Checking:
                // CheckingStep returns true while the check is in progress. Returning false ends
                // polling whatever the outcome.
                if(!CheckingStep())
                {
                    step = Step.End;
                }
                break;
            case Step.End:
                break;
        }
    }
    private bool CheckingStep()
    {
        var fcheckStat = default(bt_fcheck_stat);
        var status = FcheckMain(ref fcheckStat);
        if (status == BT_FCHECK.BT_FCHECK_STAT_INPROGRESS)
        {
            float progress = 0;
            if (fcheckStat.total_size > 0)
            {
                // The division is done in double. For example, 250 of 1000 checked gives 0.25, and
                // a total_size of 0 leaves progress at 0 instead of dividing by zero.
                progress = (float)((double)fcheckStat.checked_size / (double)fcheckStat.total_size);
            }
            SetProgress(progress);
            return true;
        }
        if(status == BT_FCHECK.BT_FCHECK_STAT_SUCCEEDED)
        {
            // After a success, the record stores the current id and the JST time, so the next boot
            // with the same id runs the plain check.
            var json = new datacheck();
            json.lastCheckVer = softidcode;
            json.lastCheckTimestamp = CYNEBEX.Avs.TimeGet(CYNEBEX.AvsTypes.AVS_CLOCK.AVS_CLOCK_JST);

            try
            {
                using (var stream = new AvsFileStream(path, AvsTypes.FS_FLAG.FS_O_CREAT | AvsTypes.FS_FLAG.FS_O_RDWR))
                {
                    using (var writer = new StreamWriter(stream))
                    {
                        writer.Write(UnityEngine.JsonUtility.ToJson(json));
                    }
                }
            }
            catch(System.Exception e)
            {
                // A failed write is only logged, and the item still reports OK.
                UnityEngine.Debug.LogException(e);
            }
            SetStatusOk();
        }
        else
        {
            // Any status other than in-progress or succeeded is logged with its counters and
            // reported as a skip, not as NG.
            UnityEngine.Debug.LogError($"{GetType()} {status} total_size:{fcheckStat.total_size} checked_size:{fcheckStat.checked_size} total_files:{fcheckStat.total_files} checked_files:{fcheckStat.checked_files} broken_files:{fcheckStat.broken_files} filename:{fcheckStat.filename}");
            SetStatusSkip();
        }
        return false;
    }

    protected override void ItemEnd()
    {
        // FcheckFinish is called only when FcheckInit has run, which is exactly when step has left
        // Init.
        if (step != Step.Init)
        {
            FcheckFinish();
        }
    }
}
