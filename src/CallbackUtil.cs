using System;

/// <summary>
/// Null-safe delegate calls: an unset callback or an event with no subscribers is skipped.
/// </summary>
public static class CallbackUtil
{
    public static void InvokeSafety(this Action action)
    {
        if (action != null) action();
    }

    public static void InvokeSafety<T>(this Action<T> action, T arg)
    {
        if (action != null) action(arg);
    }

    public static void InvokeSafety<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
    {
        if (action != null) action(arg1, arg2);
    }

    public static void InvokeSafety<T1, T2, T3>(this Action<T1, T2, T3> action, T1 arg1, T2 arg2, T3 arg3)
    {
        if (action != null) action(arg1, arg2, arg3);
    }

    public static bool IsSafeDelegate(this Delegate callback)
    {
        return callback != null;
    }
}
