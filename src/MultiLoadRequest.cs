/*
 * Loads all assets of type T stored under one address into a list and reports them to the callback
 * when CoLoad finishes, passing null when the load failed. CoLoad, Dispose and the finalizer share
 * the released flag. Disposal before loading skips the load entirely, and disposal during or after
 * loading still gets the handle released.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;

public class MultiLoadRequest<T> : LoadRequestBase where T : class
{
    /// <summary>
    /// Lets more listeners join the callback given to the constructor; Dispose clears all of them.
    /// </summary>
    public event Action<string,IList<T>> Callback
    {
        add
        {
            m_Callback += value;
        }
        remove
        {
            m_Callback -= value;
        }
    }

    private Action<string,IList<T>> m_Callback;

    private string m_Address;

    private AsyncOperationHandle<IList<T>> m_aop;

    public bool IsFinish { get { return m_aop.IsDone; } }

    private bool released = false;
    private bool req = false;

    private string stack;


    ~MultiLoadRequest()
    {
        if (m_aop.IsValid() && !released)
        {
            var text = string.Format("{0} foget release {1} released:{2} req:{3} \n{4}", this.GetType(), m_Address, released,req,stack);
            AssetLoader.DelegationRelease(m_aop, text, LogType.Error);
        }
    }

    public MultiLoadRequest(string address, bool exclusionMode, Action<string,IList<T>> callback)
    {
        // The base constructor has already run, so id here is the request's assigned id.
        Debug.Log(string.Format("MultiLoadRequest id:{0}  address:{1}",id,address));
        m_Address = address;
        m_Callback = callback;
        isExclusionMode = exclusionMode;
        released = false;
        req = false;

        stack = StackTraceUtility.ExtractStackTrace();

    }

    public override IEnumerator CoLoad()
    {
        if (released)
        {
            yield break;
        }

        req = true;
        m_aop = Addressables.LoadAssetsAsync<T>(m_Address, (T resultAsset) =>
        {
        });
        yield return m_aop;
        // A Dispose that ran while loading could not release an unfinished handle, so it is
        // released here and no callback runs.
        if (released)
        {
            try
            {
                if (m_aop.IsValid())
                {
                    Addressables.Release<IList<T>>(m_aop);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            yield break;
        }
        // Exceptions from listeners are logged rather than thrown, so they do not escape the
        // coroutine.
        try
        {
            IList<T> assets = null;
            if (m_aop.IsValid() && m_aop.Status == AsyncOperationStatus.Succeeded)
            {
                assets = m_aop.Result;
            }
            m_Callback.Invoke(m_Address, assets);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public override void Dispose()
    {
        released = true;
        m_Callback = null;

        if (m_aop.IsValid() && m_aop.IsDone)
        {
            Addressables.Release<IList<T>>(m_aop);
        }
    }
}
