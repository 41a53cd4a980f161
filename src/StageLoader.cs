/*
 * Singleton that lives in its own "StageLayer" scene and keeps at most one stage scene loaded
 * additively. Load starts a coroutine: if the same stage is already loaded it only invokes the
 * callback; otherwise it unloads the current stage, loads the new one, makes it the active scene
 * and then invokes the callback. stageName records the loaded stage, and empty means none.
 * DestroyInstance starts unloading both the stage and the StageLayer scene, then clears the
 * singleton.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.ResourceProviders;

public class StageLoader : SceneFlowBase
{
    private static StageLoader _instance = null;

    public static StageLoader CreateInstance()
    {
        // The first call creates the scene, the object and the component; later calls return the
        // same instance until DestroyInstance.
        if (_instance == null)
        {
            var layerStage = SceneManager.CreateScene("StageLayer");
            var stageLoaderObject = new GameObject("StageLoader");
            SceneManager.MoveGameObjectToScene(stageLoaderObject, layerStage);
            _instance = stageLoaderObject.AddComponent<StageLoader>();
        }
        return _instance;
    }

    public static void DestroyInstance()
    {
        if (_instance == null)
        {
            return;
        }

        // Destroy only starts the unload operations; they are not awaited here.
        _instance.Destroy();
        _instance = null;
    }

    private AsyncOperation Destroy()
    {
        Unload();
        return SceneLoader.UnloadSceneAsync(gameObject.scene);
    }

    private string stageName = "";

    public void Load(string stageName, System.Action callback)
    {
        StartCoroutine(CoLoadMain(stageName, callback));
    }

    public AsyncOperation Unload()
    {
        // With no stage loaded this returns null, and yielding null in CoLoadMain just waits one
        // frame.
        if (string.IsNullOrEmpty(stageName))
        {
            return null;
        }

        AsyncOperation ret = null;
        var unloadScene = SceneManager.GetSceneByName(stageName);
        if (unloadScene.IsValid())
        {
            ret = SceneLoader.UnloadSceneAsync(unloadScene);
        }

        // The name is cleared right away, even when the scene was not found or its unload has not
        // finished.
        this.stageName = "";
        return ret;
    }


    private IEnumerator CoLoadMain(string stageName, System.Action callback)
    {
        // Asking for the stage that is already loaded skips reloading and just runs the callback.
        if (this.stageName.CompareTo(stageName) == 0)
        {
            Debug.Log("CoLoadMain: CompareTo == 0 " + stageName);
            CallbackUtil.InvokeSafety(callback);
            yield break;
        }

        yield return Unload();

        Debug.Log("CoLoadMain: Load start " + stageName);
        var aop = SceneLoader.LoadSceneAsync(stageName, LoadSceneMode.Additive);
        yield return aop;

        Debug.Log("CoLoadMain: Loaded " + stageName);
        this.stageName = stageName;
        // Making the loaded stage the active scene means objects created later go into it rather
        // than into StageLayer.
        SceneManager.SetActiveScene(aop.resource.Scene);

        CallbackUtil.InvokeSafety(callback);
    }
}
