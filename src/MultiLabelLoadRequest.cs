/*
 * Loads every asset of type T carrying a label. CoLoad resolves the label to locations and loads
 * them all into one list handle. It then passes the label and the list, or null if loading failed,
 * to the callback. Dispose, the post-wait check in CoLoad and the finalizer handle release; the
 * finalizer hands an unreleased handle to AssetLoader.DelegationRelease with an error message.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceLocations;

public class MultiLabelLoadRequest<T> : LoadRequestBase where T : class
{

    private Action<string,IList<T>> m_Callback;

    private string m_Label;

    private AsyncOperationHandle<IList<T>> m_aop;

    private bool released = false;

    private bool req = false;

    private string stack;

    ~MultiLabelLoadRequest()
    {
        if (m_aop.IsValid() && !released)
        {
            var text = string.Format("{0} foget release {1} released:{2} req:{3} \n{4}", this.GetType(), m_Label, released, req, stack);
            AssetLoader.DelegationRelease(m_aop,text, LogType.Error);
        }
    }
    public MultiLabelLoadRequest(string label, bool exclusionMode, Action<string,IList<T>> callback)
    {
        m_Label = label;
        m_Callback = callback;
        isExclusionMode = exclusionMode;
        released = false;
        req = false;
        // Captured at construction so a leaked request's finalizer message shows where it was
        // created.
        stack = StackTraceUtility.ExtractStackTrace();
    }
    public override IEnumerator CoLoad()
    {
        if (released)
        {
            yield break;
        }
        req = true;

        var handle = Addressables.LoadResourceLocationsAsync(m_Label, typeof(T));
        yield return handle;

        // The per-asset callback does nothing; results are read from m_aop.Result once the whole
        // list completes.
        m_aop = Addressables.LoadAssetsAsync<T>(handle.Result, (T resultAsset) =>
        {
        });

        // opの処理が終わるのを待つ
        yield return m_aop;
        // Dispose releases only finished handles. A Dispose that came during the wait is completed
        // here by releasing the handle instead of invoking the cleared callback.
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
        try
        {
            IList<T> assets = null;
            if (m_aop.IsValid() && m_aop.Status == AsyncOperationStatus.Succeeded)
            {
                assets = m_aop.Result;
            }
            m_Callback.Invoke(m_Label, assets);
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
