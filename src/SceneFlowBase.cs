/*
 * Base component for additively loaded scenes: each scene's instance carries a UserData pair for
 * an argument passed in and a result passed out, and records when it was created. The static
 * co_scene coroutine refuses duplicates, registers one-shot sceneLoaded/sceneUnloaded handlers
 * (one of which pushes sceneArg into the first SceneFlowBase found in the new scene), requests the
 * load through SceneLoader and then returns at once, after loading, or after the scene is unloaded
 * again, depending on CoSceneOption. Exit and ExitWithWipe unload the component's own scene, the
 * latter only after a WipeManager wipe-in has finished. Two helpers unload every scene not in a
 * whitelist, in load order or in reverse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

/// <summary>
/// Sceneの基底クラス
/// </summary>
public class SceneFlowBase : MonoBehaviour
{
    /// <summary>
    /// ロード終了以外のオプション
    /// </summary>
    public enum CoSceneOption
    {
        /// <summary>
        /// co_scene returns right after the load request, without waiting for the operation.
        /// </summary>
        LoadRequest,
        LoadEnd,
        SceneEnd,
    }

    /// <summary>
    /// 重複ロードを許可するシーン名
    /// </summary>
    protected static readonly List<string> DUPLICATION_PERMIT_SCENE = new List<string>(); 

    /// <summary>
    /// self/member caller/callee data
    /// </summary>
    public class UserData
    {
        /// <summary>
        /// Input from caller.
        /// </summary>
        public object sceneArg = null;

        /// <summary>
        /// Output to caller.
        /// </summary>
        public object sceneReturn = null;

    }

    /// <summary>
    /// sceneArg is filled by co_scene's load handler; sceneReturn is not written anywhere in this
    /// class.
    /// </summary>
    public UserData userData => m_userData;

    /// <summary>
    /// Returns the absolute Time.realtimeSinceStartup captured in Awake, not the time elapsed
    /// since; subtract it from the current value to get an age.
    /// </summary>
    public float timestampSinceCreate => timestampCreate;

    private float timestampCreate;
    private UserData m_userData = new UserData();


    /// <summary>
    /// 初期化
    /// </summary>
    protected void Awake()
    {
        this.timestampCreate = Time.realtimeSinceStartup;
    }

    protected virtual void Update()
    {
    }

    /// <summary>
    /// シーン破棄
    /// </summary>
    protected void OnDestroy()
    {

    }

    /// <summary>
    /// 離脱
    /// </summary>
    public virtual void Exit()
    {
        StartCoroutine(this.CoExit());
    }

    /// <summary>
    /// 破棄コルーチン
    /// </summary>
    /// <returns></returns>
    public virtual IEnumerator CoExit()
    {
        Debug.Log("exit scene : " + this.gameObject.scene.name);

        // The subclass hook runs to completion while the scene is still loaded, before any of its
        // objects are destroyed.
        yield return OnBeforeUnload();
        yield return SceneLoader.UnloadSceneAsync(this.gameObject.scene);
    }

    /// <summary>
    /// 破棄コルーチン内でアンロード直前に呼ばれるコールバック
    /// </summary>
    /// <returns></returns>
    protected virtual IEnumerator OnBeforeUnload()
    {
        yield break;
    }

    /// <summary>
    /// ワイプして離脱
    /// CoExitWithWipe()を使用して実装
    /// </summary>
    /// <param name="type">ワイプアウトタイプ</param>
    /// <param name="flag">スクリーンの指定</param>
    public virtual void ExitWithWipe(WipeType type = WipeType.White, WipeManager.ScreenFlag flag = WipeManager.ScreenAll)
    {
        StartCoroutine(CoExitWithWipe(type, flag));
    }

    /// <summary>
    /// ワイプして離脱
    /// </summary>
    /// <param name="type">ワイプアウトタイプ</param>
    /// <param name="flag">スクリーンの指定</param>
    public IEnumerator CoExitWithWipe(WipeType type = WipeType.White, WipeManager.ScreenFlag flag = WipeManager.ScreenAll)
    {
        WipeManager.Instance.WipeIn(type, flag);
        // Waits on ScreenAll; per WipeManager.IsEnd a screen with no current wipe counts as
        // finished, so it does not block.
        yield return new WaitWhile(() => !WipeManager.Instance.IsEnd(WipeManager.ScreenAll));

        // ワイプアニメ再生へ行かせる
        yield return new WaitForEndOfFrame();

        // ここでエンドワイプが入る
        this.Exit();

        // Exit started a separate coroutine, so this returns without waiting for the unload.
        yield return null;
    }


    #region シーン遷移

    /// <summary>
    /// シーン遷移コルーチン
    /// </summary>
    /// <param name="option">シーン遷移オプション</param>
    /// <param name="scene_name">遷移先のシーン名</param>
    /// <param name="funcSceneLoaded">シーン遷移後にSceneManager.sceneLoadedを呼びたいとき</param>
    /// <param name="funcSceneUnloaded">シーン遷移後にSceneManager.sceneUnloadedを呼びたいとき</param>
    /// <param name="sceneArg">このシーンのUserDataにセットしたい任意の参照</param>
    public static IEnumerator co_scene(
        string scene_name,
        CoSceneOption option = CoSceneOption.SceneEnd,
        UnityAction<Scene, LoadSceneMode> funcSceneLoaded = null,
        UnityAction<Scene> funcSceneUnloaded = null,
        object sceneArg = null)
    {
        // 重複判定.
        var scene = SceneManager.GetSceneByName(scene_name);
        if (scene.IsValid())
        {
            if (!DUPLICATION_PERMIT_SCENE.Contains(scene.name))
            {
                Debug.LogWarning("already load scene : " + scene_name);
                // Returns before any handler is registered or load started, so a refused request
                // leaves only the warning.
                yield break;
            }
        }

        // Handlers are registered before the load request so the event for this load cannot be
        // missed.
        if (funcSceneLoaded != null)
        {
            // 遷移後コールバック登録.
            new SceneLoadedCallback(scene_name, funcSceneLoaded);
        }

        if (funcSceneUnloaded != null)
        {
            // 遷移後コールバック登録.
            new SceneUnloadedCallback(scene_name, funcSceneUnloaded);
        }

        // Receiverのあるシーンでの初期化コードを書かなくて済むように、
        // 遷移時にセットしておく便利コードの登録.
        if(sceneArg != null)
        {
            // 遷移後コールバック登録.
            new SceneLoadedCallback(scene_name, (Scene _scene, LoadSceneMode _funcSceneLoaded) =>
            {
                // Roots are searched in order; GetComponentInChildren checks the root itself and
                // its active descendants, and only the first SceneFlowBase found receives
                // sceneArg.
                foreach (GameObject go in _scene.GetRootGameObjects())
                {
                    var sceneFlow = go.GetComponentInChildren<SceneFlowBase>();
                    if (sceneFlow)
                    {
                        sceneFlow.userData.sceneArg = sceneArg;
                        return;
                    }
                }
            });
        }

        Debug.Log("load scene : " + scene_name);
        ContentsAssetLoadOperator<SceneInstance> op = SceneLoader.LoadSceneAsync(scene_name, LoadSceneMode.Additive);

        if (option == CoSceneOption.LoadRequest) yield break;   // ロード要求だけしたら無条件で帰る

        yield return op;  // 最後に新規ロードしたシーンのロードが終わるまで待つ

        Debug.Log("loaded scene : " + scene_name);

        if (option == CoSceneOption.LoadEnd) yield break;  // ロード終了まで待つ

        // Re-queried each frame; once unloaded, GetSceneByName yields an invalid scene whose
        // isLoaded is false, ending the wait.
        yield return new WaitWhile(() => SceneManager.GetSceneByName(scene_name).isLoaded);  // シーン終了まで待つ

        Debug.Log("unloaded scene : " + scene_name);
    }


    /// <summary>
    /// whiteList にないシーンを読み込み順にアンロードする
    /// </summary>
    public static IEnumerator CoUnloadScenesAsc(List<string> whiteList)
    {
        // Names are collected first because each unload changes sceneCount and shifts GetSceneAt
        // indices.
        List<string> unloadList = new List<string>();

        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            var scene = SceneManager.GetSceneAt(i);
            // string.Compare without options is case-sensitive and culture-aware; 0 means the
            // whitelist has the name. Example: loaded Title, Menu, Game with whiteList [Title]
            // queues Menu then Game.
            if (whiteList.FindIndex((name) => string.Compare(name, scene.name) == 0) < 0)
            {
                unloadList.Add(scene.name);
            }
        }

        foreach (var name in unloadList)
        {
            Debug.LogFormat("Unload scene : {0}", name);
            yield return SceneManager.UnloadSceneAsync(name);
        }
    }

    /// <summary>
    /// whiteList にないシーンを最後に読み込んだものからアンロードする
    /// </summary>
    public static IEnumerator CoUnloadScenesDesc(List<string> whiteList)
    {
        List<string> unloadList = new List<string>();

        // Walks indices downward, so the same example queues Game then Menu.
        for (int i = SceneManager.sceneCount - 1; i >= 0; i--)
        {
            var scene = SceneManager.GetSceneAt(i);
            if (whiteList.FindIndex((name) => string.Compare(name, scene.name) == 0) < 0)
            {
                unloadList.Add(scene.name);
            }
        }

        foreach (var name in unloadList)
        {
            Debug.LogFormat("Unload scene : {0}", name);
            yield return SceneManager.UnloadSceneAsync(name);
        }
    }

    /// <summary>
    /// One-shot sceneLoaded subscription; the static event's delegate keeps the instance reachable,
    /// so co_scene need not store it.
    /// </summary>
    private class SceneLoadedCallback
    {
        private UnityAction<Scene, LoadSceneMode> m_Func;
        private string m_Name;

        public SceneLoadedCallback(string name, UnityAction<Scene, LoadSceneMode> func)
        {
            m_Name = name;
            m_Func = func;

            SceneManager.sceneLoaded += Callback;
        }

        public void Callback(Scene scene, LoadSceneMode mode)
        {
            // Matches by name; loads of other scenes leave it subscribed, and it unsubscribes
            // after the first match.
            if (scene.name.CompareTo(m_Name) == 0)
            {
                m_Func.Invoke(scene, mode);
                SceneManager.sceneLoaded -= Callback;
            }
        }
    }


    private class SceneUnloadedCallback
    {
        private UnityAction<Scene> m_Func;
        private string m_Name;

        public SceneUnloadedCallback(string name, UnityAction<Scene> func)
        {
            m_Name = name;
            m_Func = func;

            SceneManager.sceneUnloaded += Callback;
        }

        public void Callback(Scene scene)
        {
            if (scene.name.CompareTo(m_Name) == 0)
            {
                m_Func.Invoke(scene);
                SceneManager.sceneUnloaded -= Callback;
            }
        }
    }
    #endregion
}
