using System;
using System.Collections;

/// <summary>
/// Coroutine-yieldable receiver with no result: yielding it waits until Callback has run once.
/// </summary>
public class CallbackReceiver : IEnumerator
{
    public bool isFinish { get; protected set; }
    public event Action<CallbackReceiver> completed;
    public void Callback()
    {
        isFinish = true;
        CallbackUtil.InvokeSafety( completed, this );
    }
    object IEnumerator.Current => null;
    bool IEnumerator.MoveNext() { return !isFinish; }
    void IEnumerator.Reset() {}
}

