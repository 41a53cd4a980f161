/// <summary>
/// Wraps awaits in a try-catch that logs any exception to the Unity console and rethrows it, and
/// defines the objects awaited while a billing start is pending. BillingOperatorBase implements
/// IEnumerator so an instance can be yielded from a Unity coroutine. The coroutine keeps waiting
/// while MoveNext returns true, and each subclass ties that to whether its CallbackReceiver has
/// finished. The receivers are public fields that other code fills; the getters here only read
/// their results. BillingResult carries the outcome enum and billing type delivered to
/// BillingOperator.
/// </summary>
public static class ASyncExceptionCatch
{
    /// <summary>try-catch挟む</summary>
    public static async System.Threading.Tasks.Task Await(System.Threading.Tasks.Task task)
    {
        try
        {
            await task;

        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogException(e);
            throw e;
        }
    }

    /// <summary>try-catch挟む</summary>
    public static async System.Threading.Tasks.Task<T> Await<T>(System.Threading.Tasks.Task<T> task)
    {
        try
        {
            await task;
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogException(e);
            throw e;
        }
        // The task has already completed at this point, so Result returns without blocking; a
        // faulted task would have left through the catch above.
        return task.Result;
    }
}

/// <summary>課金開始待ちの Result設定用クラス</summary>
public class BillingResult
{
    public enum Result
    {
        /// <summary>無効値</summary>
        Invalid,
        /// <summary>成功</summary>
        Success,
        /// <summary>タイムアウト</summary>
        Timeout,
        /// <summary>ゲーム終了</summary>
        GameOver,
        /// <summary>ぱせりエラー</summary>
        PaseliError,
    }
    public Result result;
    private UJKConsumeType consumeType;
    public BillingType billingType;

    public BillingResult(UJKConsumeType consumeType)
    {
        this.consumeType = consumeType;
    }
}

/// <summary>課金判定開始でawaitで待つクラス</summary>
public abstract class BillingOperatorBase : System.Collections.IEnumerator
{
    public CallbackReceiver<BillingDialog> m_CallbackOpCreate = new CallbackReceiver<BillingDialog>();

    public BillingDialog dialog { get => this.m_CallbackOpCreate.result; }

    /// <summary>
    /// Only the dialog's GameObject is destroyed; while no dialog has been received, dialog is null
    /// and nothing happens.
    /// </summary>
    public void Destroy()
    {
        if (this.dialog != null)
        {
            UnityEngine.Object.Destroy(this.dialog.gameObject);
        }
    }

    /// <summary>強制実装</summary>
    public abstract bool MoveNext();
    #region 強制実装

    /// <summary>
    /// Current stays null, so a coroutine yielding this object simply waits another frame each time
    /// MoveNext returns true.
    /// </summary>
    object System.Collections.IEnumerator.Current { get => null; }
    void System.Collections.IEnumerator.Reset() { }
    #endregion
}

/// <summary>課金判定開始チェックイン完了でawaitで待つクラス</summary>
public class BillingCheckinOperator : BillingOperatorBase
{
    public CallbackReceiver<UJKPlaySession.Result, CYNEBEX.AvsEa3CoinTypes.EA3_EACOIN_ERROR> m_CallbackOpCheckin = new CallbackReceiver<UJKPlaySession.Result, CYNEBEX.AvsEa3CoinTypes.EA3_EACOIN_ERROR>();

    /// <summary>チェックイン成功したか</summary>
    public bool isChekinSuccess { get => this.m_CallbackOpCheckin.result1 == UJKPlaySession.Result.Success; }

    public CYNEBEX.AvsEa3CoinTypes.EA3_EACOIN_ERROR result { get => this.m_CallbackOpCheckin.result2; }

    public override bool MoveNext()
    {
        // For a coroutine, true means keep waiting, so the wait ends once the checkin receiver
        // reports it is finished.
        return !this.m_CallbackOpCheckin.isFinish;
    }
}

/// <summary>課金判定開始でawaitで待つクラス</summary>
public class BillingOperator : BillingOperatorBase
{
    public CallbackReceiver<BillingResult> m_CallbackOpResult = new CallbackReceiver<BillingResult>();

    public BillingResult result { get => this.m_CallbackOpResult.result; }

    public override bool MoveNext()
    {
        return !this.m_CallbackOpResult.isFinish;
    }
}
