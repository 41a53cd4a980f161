/*
 * Base for queued load requests. Each instance takes the next id from a shared static counter,
 * which restarts at 1 after long.MaxValue. Subclasses implement the CoLoad coroutine and Dispose.
 */
using System.Collections;

public abstract class LoadRequestBase : System.IDisposable
{
    public long id { get; private set; }

    public bool isExclusionMode { get; protected set; }

    private static long s_id_counter = 0;

    public LoadRequestBase()
    {
        if(s_id_counter == long.MaxValue)
        {
            s_id_counter = 0;
        }

        ++s_id_counter;

        id = s_id_counter;
    }
    public abstract IEnumerator CoLoad();
    public abstract void Dispose();
}
