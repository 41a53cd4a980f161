/*
 * Wraps one load request and a CallbackReceiver so a coroutine can yield on it. MoveNext returns
 * true until callback.isFinish, so each yield waits a frame until the load is done. Address and
 * resource read the receiver's two results.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//--------------------------------------------------------------------

/// <summary>
/// AssetLoaderへのロードオペレーションクラス
/// </summary>
/// <typeparam name="T"></typeparam>
public class ContentsAssetLoadOperator<T> : System.Collections.IEnumerator, IAssetRelease
{
    /// <summary>
    /// CallbackReceiverの完了イベントを実装
    /// </summary>
    public event System.Action<CallbackReceiver<object, T>> completed
    {
        // Subscribers are forwarded to the receiver, so they fire on its completion.
        add { callback.completed += value; }
        remove { callback.completed -= value; }
    }

    /// <summary>
    /// オペレーション中断フラグ
    /// </summary>
    public bool isAbort { get; protected set; }

    /// <summary>
    /// リクエストInstanse
    /// </summary>
    public LoadRequestBase request;

    /// <summary>
    /// アドレス取得
    /// </summary>
    public object address { get { return callback.result1; } }

    /// <summary>
    /// リソース取得
    /// </summary>
    public T resource { get { return callback.result2; } }

    public void Release()
    {
        if (request != null)
        {
            // Request is set to null after Dispose, so calling Release again does nothing.
            request.Dispose();
            request = null;
        }
    }

    public void Abort()
    {
        // Reads request.id, so Abort must come before Release has cleared request.
        AssetLoader.AbortRequest(request.id);
        isAbort = true;
    }

    object IEnumerator.Current { get { return null; } }

    bool IEnumerator.MoveNext() { return !callback.isFinish; }
    void IEnumerator.Reset() { }


    #region PUBLIC_VARIABLE
    public CallbackReceiver<object, T> callback = new CallbackReceiver<object, T>();
    #endregion
}
