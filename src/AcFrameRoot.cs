/*
 * A persistent singleton runs the top-level mode machine. Start keeps the object across scene
 * loads, hooks its own handlers to the static mode events and runs CoMainInit. CoMainInit loads
 * and instantiates the common prefab, requests Diagnostic mode and then starts CoMain. The static
 * request methods only record a pending mode in requestSceneMode, and CoMain polls it every frame
 * to do the actual switch: it raises modePreChange, empties the loaded scenes, loads the mode's
 * scene and raises modeChanged. ChangeMode replaces any pending request, but once Error is
 * pending, ChangeMainMode and the two argument-taking ChangeErrorMode overloads leave it in place.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.ResourceProviders;
using System.Collections;
using CYNEBEX;

public class AcFrameRoot : SingletonBehaviour<AcFrameRoot>
{
	private ContentsAssetLoadOperator<GameObject> commonAop;

	public static event System.Action<AcSceneMode, AcSceneMode> modePreChange;
	public static event System.Action<AcSceneMode, AcSceneMode> modeChanged;
	
	/// <summary>
	/// Set to true in Awake and never reset in this class, so it is false only while no root object
	/// has woken.
	/// </summary>
	public static bool bootFromRoot { get; protected set; }


	public static  AcSceneMode sceneMode { get; protected set; }
	/// <summary>
	/// Holds the pending mode, where Initial means nothing is pending. CoMain resets it to Initial
	/// as soon as it takes a request.
	/// </summary>
	private static AcSceneMode requestSceneMode { get; set; }
	public static AcSceneMode prevSceneMode { get; protected set; }
	/// <summary>
	/// True from the moment CoMain takes a request until after modeChanged has been raised for it.
	/// </summary>
	public static bool IsModeChanging { get; protected set; }

	private void Awake()
	{
		base.Awake();
		bootFromRoot = true;
	}

	// Unityのオブジェクトをスタートする機能です。
	void Start() 
	{
		// シーン遷移ではオブジェクトを消さない
		DontDestroyOnLoad( this );

		// These handlers are attached to static events, so OnDestroy must remove them or the
		// events would keep calling a destroyed instance.
		modePreChange += ModePreChangeEvent;
		modeChanged += ModeChangeEvent;
		StartCoroutine( CoMainInit() );
	}

	private void OnDestroy()
	{
		modePreChange -= ModePreChangeEvent;
		modeChanged -= ModeChangeEvent;
		base.OnDestroy();
	}

	private IEnumerator CoMainInit()
	{
		if (CynebexInstance.isActive)
		{
			TestModeSkeleton.CabinetManager.Startup();
		}

		// The prefab must finish loading before it is instantiated. The CreditManager found among
		// the clone's children gets UJKCreditSave only when CynebexInstance.isActive.
		commonAop = ContentsAssetLoader.LoadSystemAsset<GameObject>("common.prefab");
		yield return commonAop;
		Debug.Log("common.prefab loaded");
		var common = GameObject.Instantiate( this.commonAop.resource );
		if (CynebexInstance.isActive)
		{
			common.GetComponentInChildren<CreditManager>().gameObject.AddComponent<UJKCreditSave>();
		}

		// The first request is always Diagnostic. CoMain, started right after, picks it up on its
		// first pass.
		ChangeMode(AcSceneMode.Diagnostic);
		StartCoroutine( CoMain() );
	}

	// Unityのオブジェクトをアップデートする機能です。
	private IEnumerator CoMain() 
	{
		for (;;)
		{
			// Example: if Game is requested while sceneMode is already Game, nothing happens and
			// the loop waits one frame.
			if( requestSceneMode == AcSceneMode.Initial || requestSceneMode == sceneMode )
			{
				yield return null;
				continue;
			}

			IsModeChanging = true;

			prevSceneMode = sceneMode;
			sceneMode     = requestSceneMode;
			// The request is cleared before any yield, so a request made while the load runs stays
			// pending and is handled on the next pass.
			requestSceneMode = AcSceneMode.Initial;
			if( modePreChange != null ) modePreChange(prevSceneMode, sceneMode);

			//シーン切替処理
			yield return CoWaitForSceneAllLoaded();
			// A mode with no case here, such as Initial, loads no scene but still raises
			// modeChanged.
			switch( sceneMode )
			{
			case AcSceneMode.Diagnostic:	yield return CoLoadModeScene( "AcFrameDiagnostic" );	break;
			case AcSceneMode.Game:			yield return CoLoadModeScene( "AcFrameGame" );			break;
			case AcSceneMode.Qc:			yield return CoLoadModeScene( "AcFrameQc" );			break;
			case AcSceneMode.Test:			yield return CoLoadModeScene( "AcFrameTest" );			break;
			case AcSceneMode.Error:			yield return CoLoadModeScene( "AcFrameError" );			break;
			}

			//シーン切替完了後に何かしたいのでここでイベント送信
			if( modeChanged != null ) modeChanged(prevSceneMode, sceneMode);
			IsModeChanging = false;

			// Unused assets are released after every transition before polling resumes.
			yield return Resources.UnloadUnusedAssets();
		}
	}


	private IEnumerator CoLoadModeScene( string sceneName )
	{
		var aop = SceneLoader.LoadSceneAsync( sceneName, LoadSceneMode.Single );
		yield return aop;
	}

	private IEnumerator CoLoadScene( string sceneName, LoadSceneMode mode )
	{
		var aop = SceneLoader.LoadSceneAsync( sceneName, mode );
		yield return aop;
	}

	/// <summary>
	/// Loads the scene, then checks once per frame and returns only when no valid scene by that
	/// name remains.
	/// </summary>
	private IEnumerator CoExecScene( string sceneName, LoadSceneMode mode )
	{
		var aop = SceneLoader.LoadSceneAsync( sceneName, mode );
		yield return aop;
		for( ; ; )
		{
			yield return null;
			var scene = SceneManager.GetSceneByName(sceneName);
			if( !scene.IsValid() )break;
		}
	}


	/// <summary>
	/// Asking again for the mode already pending does nothing. Any other mode replaces the pending
	/// request, including a pending Error.
	/// </summary>
	public static void ChangeMode( AcSceneMode mode )
	{
		if( requestSceneMode == mode )
			return;
		Debug.Log( $"AcFrameRoot.ChangeMode request mode : {mode}" );
		requestSceneMode = mode;
	}

	public static void ChangeErrorMode( AcErrorCode ecode )
	{
		if(requestSceneMode == AcSceneMode.Error)
		{
			Debug.LogWarning("すでにエラーモードのリクエスト済み");
			return;
		}
		AcError.Set(AcErrorProgramCode.ApplicationClient, ecode);
		requestSceneMode = AcSceneMode.Error;
	}
	public static void ChangeErrorMode( AcErrorModeData edata )
	{
		if(requestSceneMode == AcSceneMode.Error)
		{
			Debug.LogWarning("すでにエラーモードのリクエスト済み");
			return;
		}
		AcError.Set( edata );
		requestSceneMode = AcSceneMode.Error;
	}
	/// <summary>
	/// Unlike the other overloads, this one requests Error even when Error is already pending. It
	/// only logs when AcError has no error set.
	/// </summary>
	public static void ChangeErrorMode()
	{
		if(!AcError.HaveError())
		{
			Debug.LogError("エラーが設定されていない");
		}
		requestSceneMode = AcSceneMode.Error;
	}
	/// <summary>
	/// Refuses to run while Error is pending, so that request is not lost. Otherwise it clears the
	/// error and picks Diagnostic if diagnostics are unfinished, Qc if they are finished and the
	/// cabinet is in QC mode, and Game in all other cases.
	/// </summary>
	public static void ChangeMainMode()
	{
		if(requestSceneMode == AcSceneMode.Error)
		{
			Debug.LogWarning($"すでにリクエスト済み {requestSceneMode}");
			return;
		}
		AcError.Clear();
		if( AcFrameDiagnostic.diagnosticFinish )
		{
			if (TestModeSkeleton.CabinetManager.IsQCMode)
			{
				requestSceneMode = AcSceneMode.Qc;
			}
			else
			{
				requestSceneMode = AcSceneMode.Game;
			}
		}
		else
		{
			requestSceneMode = AcSceneMode.Diagnostic;
		}
	}

	private void ModePreChangeEvent(AcSceneMode prev, AcSceneMode now)
	{
	}

	private void ModeChangeEvent(AcSceneMode prev, AcSceneMode now)
	{
		Debug.Log($"chage mode {prev} -> {now}");
	}
	
	// シーンが破棄され、アセットがメモリ解放されるまで待つ
	IEnumerator CoWaitForSceneAllLoaded()
	{
		// Each pass waits for AssetLoader to go idle and then loads the empty scene in Single
		// mode. It repeats until exactly one scene remains, then waits half a second.
		for(;;)
		{
			yield return new WaitWhile(() => AssetLoader.instance.IsBusy);
			yield return CoLoadModeScene("AcFrameEmpty");
			if( SceneManager.sceneCount == 1 )
				break;
		}
		yield return new WaitForSeconds(0.5f);
	}
	
}
