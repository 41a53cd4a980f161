/// <summary>
/// Loads one Addressables asset of type T for a key as a request run by AssetLoader, then passes
/// the key and asset to the constructor's callback. CoLoad checks the disposed flag before and
/// after the load. A Dispose during loading releases the handle and suppresses the callback, and a
/// failed load delivers null. Dispose releases a completed handle directly. The finalizer catches
/// requests that loaded but were never released and hands their handle to
/// AssetLoader.DelegationRelease with an error message that includes the stack captured in Set.
/// </summary>
public class SimpleLoadRequest<T> : LoadRequestBase where T : class
{
    private System.Action<object, T> m_Callback;
    private object m_Key;
    private UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<T> m_aop;
    private bool disposed = false;
    private bool load = false;
    private bool callRelease = false;
    private string stack;

    /// <summary>読み込み済みデータ取得</summary>
    public T Result
    {
        get
        {
            if (this.m_aop.IsValid())
            {
                return this.m_aop.Result;
            }
            UnityEngine.Debug.LogError($"{this.GetType()}.Result m_aop is invalid. key:{this.m_Key} disposed:{this.disposed} load:{this.load} callRelease:{this.callRelease}");
            return default;
        }
    }

    ~SimpleLoadRequest()
    {
        // GCで開放したらError
        if (this.m_aop.IsValid() && this.load && !this.callRelease)
        {
            var message = $"{this.GetType()} foget release {this.m_Key} disposed:{this.disposed} load:{this.load} callRelease:{this.callRelease}\nstack:[{this.stack}]";
            AssetLoader.DelegationRelease(this.m_aop, message, UnityEngine.LogType.Error);

            this.callRelease = true;
        }

    }

    public SimpleLoadRequest(object key, bool exclusionMode, System.Action<object, T> callback)
    {
        this.Set(key, exclusionMode, callback);
    }
    /// <summary>
    /// Same as the other constructor with exclusionMode set to false.
    /// </summary>
    public SimpleLoadRequest(object key, System.Action<object, T> callback)
    {
        this.Set(key, false, callback);
    }
    public void Set(object key, bool exclusionMode, System.Action<object, T> callback)
    {
        UnityEngine.Debug.Log($"SimpleLoadRequest id:{this.id} key:{key}");

        this.m_Key = key;
        this.m_Callback = callback;
        this.disposed = false;
        this.load = false;
        this.callRelease = false;
        this.isExclusionMode = exclusionMode;
        // The stack is captured at creation so a leak reported by the finalizer points back to the
        // code that made the request.
        this.stack = UnityEngine.StackTraceUtility.ExtractStackTrace();
    }

    public override System.Collections.IEnumerator CoLoad()
    {
        if (this.disposed)
        {
            yield break;
        }
        this.load = true;
        this.m_aop = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<T>(this.m_Key);
        yield return this.m_aop;

        if (this.disposed)
        {
            // ロード中に破棄フラグ立ってるので阻害
            try
            {
                if (this.m_aop.IsValid())
                {
                    UnityEngine.AddressableAssets.Addressables.Release(this.m_aop);
                    this.callRelease = true;
                }
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }

            yield break;
        }

        // ロード完了・正常
        try
        {
            T result = null;
            if (this.m_aop.IsValid() && this.m_aop.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
            {
                result = this.m_aop.Result;
            }
            // A null callback passed to the constructor throws here and is only logged by the
            // catch below.
            this.m_Callback(this.m_Key, result);
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }
    public override void Dispose()
    {
        this.disposed = true;
        this.m_Callback = null;

        // A handle that is still loading is left alone here; CoLoad releases it after its yield
        // because disposed is now true.
        if (this.m_aop.IsValid() && this.m_aop.IsDone)
        {
            UnityEngine.AddressableAssets.Addressables.Release(this.m_aop);
            this.callRelease = true;
        }
    }
}
