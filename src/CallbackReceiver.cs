/*
 * Generic receivers that capture the arguments of a one- to four-argument callback, mark
 * themselves finished and raise a completion event. Each one implements IEnumerator so that a
 * coroutine can yield on it. MoveNext returns true until Callback runs, so the waiting coroutine
 * resumes only after the callback has been delivered. Current is always null, and Reset does
 * nothing, so a finished receiver stays finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One-argument variant: the result lands in result.
/// </summary>
public class CallbackReceiver<T> : IEnumerator
{
    /// <summary>
    /// Holds the default value of T until Callback stores the delivered argument.
    /// </summary>
    public T result;
    public bool isFinish { get; protected set; }
    public event Action<CallbackReceiver<T>> completed;
    public void Callback( T arg )
    {
        result = arg;

        // Set after the result is stored, so a coroutine that resumes on isFinish already sees the
        // value.
        isFinish = true;

        // Handlers run last and receive this receiver, so they can read the stored result.
        CallbackUtil.InvokeSafety( completed, this );
    }
    object IEnumerator.Current => null;
    bool IEnumerator.MoveNext()
    {
        // Returning true keeps a yielding coroutine suspended for another frame. Returning false
        // lets it continue.
        return !isFinish;
    }

    void IEnumerator.Reset() {}
}

public class CallbackReceiver<T1,T2> : IEnumerator
{
    public T1 result1;
    public T2 result2;
    public bool isFinish { get; protected set; }
    public event Action<CallbackReceiver<T1,T2>> completed;
    public void Callback( T1 arg1, T2 arg2 )
    {
        result1 = arg1;
        result2 = arg2;

        isFinish = true;

        CallbackUtil.InvokeSafety( completed, this );
    }
    object IEnumerator.Current => null;
    bool IEnumerator.MoveNext()
    {
        return !isFinish;
    }

    void IEnumerator.Reset() {}
}

public class CallbackReceiver<T1,T2,T3> : IEnumerator
{
    public T1 result1;
    public T2 result2;
    public T3 result3;
    public bool isFinish { get; protected set; }
    /// <summary>
    /// In the three- and four-argument forms the event is named complete, not completed.
    /// </summary>
    public event Action<CallbackReceiver<T1,T2,T3>> complete;
    public void Callback( T1 arg1, T2 arg2, T3 arg3 )
    {
        result1 = arg1;
        result2 = arg2;
        result3 = arg3;

        isFinish = true;

        CallbackUtil.InvokeSafety( complete, this );
    }
    object IEnumerator.Current => null;
    bool IEnumerator.MoveNext()
    {
        return !isFinish;
    }

    void IEnumerator.Reset() {}
}

public class CallbackReceiver<T1,T2,T3,T4> : IEnumerator
{
    public T1 result1;
    public T2 result2;
    public T3 result3;
    public T4 result4;
    public bool isFinish { get; protected set; }
    public event Action<CallbackReceiver<T1,T2,T3,T4>> complete;
    public void Callback( T1 arg1, T2 arg2, T3 arg3, T4 arg4 )
    {
        result1 = arg1;
        result2 = arg2;
        result3 = arg3;
        result4 = arg4;

        isFinish = true;

        CallbackUtil.InvokeSafety( complete, this );
    }
    object IEnumerator.Current => null;
    bool IEnumerator.MoveNext()
    {
        return !isFinish;
    }

    void IEnumerator.Reset() {}
}
