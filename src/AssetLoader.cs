/*
 * Queues asset load requests and runs them on eight coroutines started in Start; every frame each
 * idle coroutine takes the head of the shared list and waits on its CoLoad. Each coroutine owns
 * one bit in two masks: m_LoadBusyFlag marks coroutines that are loading, and m_ExclusionFlag
 * marks coroutines waiting for or running an exclusive load. Exclusive loads wait until no other
 * load runs, and normal loads wait while any exclusion bit is set. A request's id stays in the
 * dictionary until its load ends, which is what WaitForEndRequest waits on. Separately,
 * DelegationRelease queues Addressables handles under a lock, and Update releases one per frame.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;



/// <summary>
/// ロードリクエストクエスのインスタンスを作るとロードしてくれる仕組み
/// ロードリクエストを一元管理しロード要求時にバラけないように数珠繋ぎでロードしていく
/// </summary>
public class AssetLoader : SingletonBehaviour<AssetLoader>
{
    /// <summary>
    /// Count of load coroutines; each one gets bit (1 &lt;&lt; index) in the uint masks, so values
    /// above 32 would reuse bits.
    /// </summary>
    private const int numTask = 8;
    /// <summary>
    /// Bit i is set while coroutine i runs a load; zero means nothing is loading, which exclusive
    /// requests wait for.
    /// </summary>
    private uint m_LoadBusyFlag = 0;
    /// <summary>
    /// Bit i is set from the moment coroutine i takes an exclusive request until it finishes; any
    /// set bit stops normal requests from starting.
    /// </summary>
    private uint m_ExclusionFlag = 0;

    /// <summary>
    /// Pending requests in arrival order; coroutines always take index 0 and remove it before
    /// loading, so no request is picked twice.
    /// </summary>
    private List<LoadRequestBase> m_LoadQueue = new List<LoadRequestBase>();
    /// <summary>
    /// Holds each request from AddRequest until its load ends or it is removed; a duplicate id
    /// makes Add throw.
    /// </summary>
    private Dictionary<long, LoadRequestBase> m_LoadRequestId = new Dictionary<long, LoadRequestBase>();

    //同じシーンでもAssetLoadが同時実行されると上手く動かないので、
    //同時実行しない用ににして間に待ちを挟むようにする
    public float ExclusionWaitTime = 0.5f; //待つ時間


    //--------------------------------------------------------------------
    /// <summary>
    /// 初期化時に起動させる
    /// </summary>
    //--------------------------------------------------------------------
    void Start()
    {

        for (int i = 0; i < numTask; i++)
            StartCoroutine(CoLoadTask(i));

        // Keeps the loader, its coroutines and its queues alive across scene loads.
        DontDestroyOnLoad(this);
    }
    


    /// <summary>
    /// Guards m_List, because DelegationRelease takes the lock and may be called off the main
    /// thread.
    /// </summary>
    object m_Mutex = new object(); // 別スレッド用ロックオブジェクト
    Queue<ReleaseAssetInfo> m_List = new Queue<ReleaseAssetInfo>();    // リリースするリスト
    class ReleaseAssetInfo
    {
        public UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle aop;    // 対象のアセット
        public string message;      // デバッグログ
        public LogType type;
    }


    //--------------------------------------------------------------------
    /// <summary>
    /// アセットの解放。
    /// この「DelegationRelase」を呼び出してリリースすると次のフレームの時にリリースされる。
    /// 同じフレームでアセットをアンロードすると稀にクラッシュするようです。。。
    /// その回避策です。
    /// </summary>
    /// <param name="aop">対象のアセット</param>
    /// <param name="message">デバッグログ</param>
    /// <param name="type">デバッグログの種類</param>
    //--------------------------------------------------------------------
    public static void DelegationRelease(AsyncOperationHandle aop, string message, LogType type = LogType.Error)
    {
        lock (Instance.m_Mutex)
            Instance.m_List.Enqueue(new ReleaseAssetInfo() { aop = aop, message = message, type = type });
    }

    //--------------------------------------------------------------------
    /// <summary>
    /// リリース処理はこのUpdate時に行われる
    /// </summary>
    //--------------------------------------------------------------------
    void Update()
    {
        lock (m_Mutex)
        {
            if (m_List.Count > 0)
            {
                var asset = m_List.Dequeue();
                Addressables.Release(asset.aop);
                if (!string.IsNullOrEmpty(asset.message))
                {
                    if (asset.type == LogType.Error)
                        Debug.LogError(asset.message);
                    else if (asset.type == LogType.Warning)
                        Debug.LogWarning(asset.message);
                    else
                        Debug.Log(asset.message);
                }
                // Only one handle is released per frame, so a backlog of three entries takes three
                // frames to clear.
                return;
            }
        }
    }

    

    //--------------------------------------------------------------------
    /// <summary>
    /// 新しいローリクエストを追加する
    /// </summary>
    /// <param name="req"></param>
    //--------------------------------------------------------------------
    public void AddRequest(LoadRequestBase req)
    {
        m_LoadQueue.Add(req);
        // The list add runs first, so on a duplicate id the request is still queued even though
        // this line throws.
        m_LoadRequestId.Add(req.id, req);
    }

    //--------------------------------------------------------------------
    /// <summary>
    /// ロード時に指定したIDでローリクエストを削除する
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    //--------------------------------------------------------------------
    public static bool RemoveRequest(long id)
    {
        // With no singleton there is nothing to remove, so this reports failure without touching
        // Instance.
        if (instance == null)
            return false;

        return Instance.removeRequest(id);
    }

    //--------------------------------------------------------------------
    //--------------------------------------------------------------------
    private bool removeRequest(long id)
    {
        // A request already taken by a coroutine is no longer in the list, so i is -1 and false is
        // returned. Its id is still dropped from the dictionary, so WaitForEndRequest can end
        // while that load is still running.
        int i = m_LoadQueue.FindIndex(item => item.id == id);
        if (i >= 0)
        {
            m_LoadQueue.RemoveAt(i);
        }
        m_LoadRequestId.Remove(id);

        return i >= 0;
    }

    //--------------------------------------------------------------------
    //--------------------------------------------------------------------
    public static bool AbortRequest(long id)
    {
        // Abort only dequeues; a load already running is not stopped.
        return RemoveRequest(id);
    }

    //--------------------------------------------------------------------
    //--------------------------------------------------------------------
    public IEnumerator WaitForEndRequest(long id)
    {
        // Resumes once the id has left the dictionary, either at the end of its load or through
        // RemoveRequest.
        yield return new WaitWhile(() => m_LoadRequestId.ContainsKey(id));
    }

    //--------------------------------------------------------------------
    //--------------------------------------------------------------------
    public bool IsBusy
    {
        get
        {
            // Busy while any coroutine is loading or any request is still waiting.
            if (m_LoadBusyFlag != 0) {
                return true;
            } else if (m_LoadQueue.Count != 0) {
                return true;
            }
            return false;
        }
    }

    //--------------------------------------------------------------------
    //--------------------------------------------------------------------
    IEnumerator CoLoadTask(int id)
    {
        // For id 3, loadingFlag is 0x08 and loadEndFlag is 0xFFFFFFF7, so ANDing with loadEndFlag
        // clears only this coroutine's bit.
        uint loadingFlag = 0x01u << id;
        uint loadEndFlag = ~loadingFlag;

        float ewt = ExclusionWaitTime;
        // A null yield waits only one frame, so a zero wait time adds no delay.
        YieldInstruction sleep = ewt == 0 ? null : new WaitForSeconds(ewt);

        while (true)
        {
            // Each coroutine polls once per frame, so several coroutines can each take a request
            // in the same frame.
            yield return null;

            if (m_LoadQueue.Count == 0) {
                continue;
            }

            //リクエスト取得
            var req = m_LoadQueue[0];
            m_LoadQueue.RemoveAt(0);

            //排他制御の有無
            if (req.isExclusionMode)
            {
                //最優先で排他モードをこの処理に移行させる為、全ての処理で先にフラグを立てる
                m_ExclusionFlag |= loadingFlag;

                //ここなら最優先で立ててあるので上のフラグが降りてくることはない
                while (m_LoadBusyFlag != 0)
                {
                    // The exclusion bit is already set, so no new normal load starts while the
                    // running ones finish.
                    yield return null;
                }

                //自身のビットを立て、他のタスクの進行をブロックする
                m_LoadBusyFlag |= loadingFlag;

                //指定時間ウェイトを掛ける
                if (ewt != ExclusionWaitTime) {
                    //更新あり
                    ewt = ExclusionWaitTime;
                    // The WaitForSeconds is rebuilt only when the public time has changed since
                    // the last exclusive load.
                    sleep = ewt == 0 ? null : new WaitForSeconds(ewt);
                }
                // The wait runs after the busy bit is set, so no other load starts during the
                // pause.
                yield return sleep;

                //ロード
                yield return req.CoLoad();

                //ローディングリクエストから削除
                m_LoadRequestId.Remove(req.id);

                //フラグ解除
                m_LoadBusyFlag &= loadEndFlag;
                // Clearing both bits lets waiting normal and exclusive coroutines continue on
                // later frames.
                m_ExclusionFlag &= loadEndFlag;

            } else {

                //ロード中未処理タスクはここで待機
                while (m_ExclusionFlag != 0)
                {
                    // This waits after the request has left the list, so a normal request taken
                    // just before an exclusive one is held until all exclusion bits clear.
                    yield return null;
                }

                //自身のビットを立て、他のタスクの進行をブロックする
                m_LoadBusyFlag |= loadingFlag;

                //ロード
                yield return req.CoLoad();

                //ローディングリクエストから削除
                m_LoadRequestId.Remove(req.id);

                //フラグ解除
                m_LoadBusyFlag &= loadEndFlag;

            }
        }
    }

    //---------------------------------------------------------------------------
    // 破棄
    //---------------------------------------------------------------------------
    void OnDestroy()
    {
        // Pending requests are dropped without being loaded.
        m_LoadQueue.Clear();
        m_LoadQueue = null;
        m_LoadRequestId.Clear();
        m_LoadRequestId = null;
        base.OnDestroy();
    }
}
