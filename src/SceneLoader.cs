/// <summary>
/// Loads a scene through Addressables as a request queued on AssetLoader, and SceneLoader builds
/// these requests from scene names. LoadSceneAsync turns the name into an address, creates an
/// exclusive request, forwards its finish event into the returned operator's callback and hands the
/// request to the AssetLoader singleton, which runs CoLoad. CoLoad checks the disposed flag before
/// and after the load. If Dispose ran in between, the finished handle is released and no callback
/// fires; otherwise finish receives the key and the scene instance, or a default instance when the
/// load did not succeed.
/// </summary>
public class SceneLoadRequest : LoadRequestBase
{
    private object m_Key;
    private UnityEngine.SceneManagement.LoadSceneMode m_Mode;
    private UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<UnityEngine.ResourceManagement.ResourceProviders.SceneInstance> m_aop;
    private bool disposed = false;
    public event System.Action<object , UnityEngine.ResourceManagement.ResourceProviders.SceneInstance> finish;
    private bool load = false;
    private bool callRelease = false;

    /// <summary>読み込み済みデータ取得</summary>
    public UnityEngine.ResourceManagement.ResourceProviders.SceneInstance Result
    {
        get
        {
            if (this.m_aop.IsValid())
            {
                return this.m_aop.Result;
            }
            // Before CoLoad has started, the handle is default and invalid, so callers get a
            // default SceneInstance plus an error log showing the state flags.
            UnityEngine.Debug.LogError($"{this.GetType()}.Result m_aop is invalid. key:{this.m_Key} disposed:{this.disposed} load:{this.load} callRelease:{this.callRelease}");
            return default;
        }
    }

    public SceneLoadRequest(object key, UnityEngine.SceneManagement.LoadSceneMode mode, bool exclusionMode)
    {
        this.Set(key, mode, exclusionMode);
    }
    /// <summary>
    /// Resets every state flag, so the object starts out unloaded and undisposed for the given key.
    /// </summary>
    public void Set(object key, UnityEngine.SceneManagement.LoadSceneMode mode, bool exclusionMode)
    {
        UnityEngine.Debug.Log($"{this.GetType()} id:{this.id} key:{key}");

        this.m_Key = key;
        this.m_Mode = mode;
        this.disposed = false;
        this.load = false;
        this.callRelease = false;
        this.isExclusionMode = exclusionMode;
    }

    public override System.Collections.IEnumerator CoLoad()
    {
        if (this.disposed)
        {
            yield break;
        }
        this.load = true;
        this.m_aop = UnityEngine.AddressableAssets.Addressables.LoadSceneAsync(this.m_Key, this.m_Mode);
        // Yielding the handle suspends the coroutine until Addressables finishes the load.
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
            UnityEngine.ResourceManagement.ResourceProviders.SceneInstance result = default;
            if (this.m_aop.IsValid() && this.m_aop.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
            {
                result = this.m_aop.Result;
            }
            // Any exception reaching this point is logged by the catch below instead of escaping
            // the coroutine that drives the request.
            CallbackUtil.InvokeSafety(this.finish, m_Key, result);
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }
    public override void Dispose()
    {
        this.disposed = true;
        // Clearing finish drops all subscribers, so a load still in flight notifies no one.
        this.finish = null;
        if (this.m_aop.IsValid() && this.m_aop.IsDone)
        {
            this.callRelease = true;
        }
    }
}


public static class SceneLoader
{
    public static string GetAddressBySceneName(string sceneName)
    {
        // For example, "Title" becomes "scene/Title".
        return $@"scene/{sceneName}";
    }

    public static ContentsAssetLoadOperator<UnityEngine.ResourceManagement.ResourceProviders.SceneInstance> LoadSceneAsync(string sceneName, UnityEngine.SceneManagement.LoadSceneMode loadMode = UnityEngine.SceneManagement.LoadSceneMode.Single)
    {
        var address = SceneLoader.GetAddressBySceneName(sceneName);

        var aop = new ContentsAssetLoadOperator<UnityEngine.ResourceManagement.ResourceProviders.SceneInstance>();
        SceneLoadRequest request = new SceneLoadRequest(address, loadMode, true);

        // Requestにコールバック仕込む
        aop.request = request;
        // The lambda captures aop, so the operator's callback completes whenever the request
        // raises finish.
        request.finish += (_key, _instance) =>
        {
            aop.callback.Callback(_key, _instance);
        };


        SingletonBehaviour<AssetLoader>.Instance.AddRequest(request);

        return aop;
    }

    public static System.Collections.IEnumerator ExecuteScene(string sceneName, UnityEngine.SceneManagement.LoadSceneMode loadMode = UnityEngine.SceneManagement.LoadSceneMode.Single)
    {
        yield return SceneLoader.LoadSceneAsync(sceneName, loadMode);
        yield return new UnityEngine.WaitWhile(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneName).IsValid());
    }

    public static UnityEngine.AsyncOperation UnloadSceneAsync(UnityEngine.SceneManagement.Scene scene)
    {
        return UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(scene);
    }
}
