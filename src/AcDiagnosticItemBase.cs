/*
 * Base for one boot diagnostic step that AcFrameDiagnostic drives: Start once, Update every frame
 * while the status is Wait or Progress, then End once. Subclasses implement the three hooks and
 * report through the protected setters. Exceptions from the hooks are logged and swallowed, which
 * leaves the status as it was, so the runner keeps calling Update until a hook sets a final
 * status.
 */
using UnityEngine;

/// <summary>
/// ブート時の診断項目の基底クラス
/// </summary>
public abstract class AcDiagnosticItemBase
{
    public AcDiagnosticStatus status { get; private set; } = AcDiagnosticStatus.Wait;
    /// <summary>
    /// A value of -1 means "no figure", which makes the UI row show animated dots instead of a
    /// percentage.
    /// </summary>
    public float progress { get; private set; } = -1f;

    public AcErrorCode ecode { get; private set; }
    public AcErrorModeData edata { get; private set; }

    protected abstract void ItemStart();

    protected abstract void ItemUpdate();

    protected abstract void ItemEnd();

    public void Start()
    {
        // Progress is set before ItemStart runs, so an ItemStart that calls a setter immediately
        // overrides it and the runner never calls Update.
        this.status = AcDiagnosticStatus.Progress;

        try
        {
            ItemStart();
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void Update()
    {
        try
        {
            ItemUpdate();
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void End()
    {
        try
        {
            ItemEnd();
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
    }

    protected void SetStatusOk()
    {
        this.status = AcDiagnosticStatus.Ok;
    }

    protected void SetStatusSkip()
    {
        if (NetworkingsCommandLineArgs.IsHeadlessServer)
        {
            this.status = AcDiagnosticStatus.Skip;
            return;
        }

        this.status = AcDiagnosticStatus.Skip;
    }

    protected void SetProgress(float progress)
    {
        this.progress = progress;
    }

    protected void SetStatusNg(AcErrorCode ecode)
    {
        // When ecode has a nonzero message code, the runner uses it; otherwise it passes edata to
        // error mode.
        this.status = AcDiagnosticStatus.Ng;
        this.ecode = ecode;
    }

    protected void SetStatusNg(AcErrorModeData edata)
    {
        this.status = AcDiagnosticStatus.Ng;
        this.edata = edata;
    }

    /// <summary>
    /// This status makes the runner open the license agreement scene and then rerun this same item.
    /// </summary>
    protected void SetEa3Confirm()
    {
        this.status = AcDiagnosticStatus.Ea3Confirm;
    }
}
