using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The network licence screen of the boot check, shown when the network service is switched off
/// in the settings. TEST leads to the test menu; SERVICE checks the network again.
/// </summary>
public class EaLicenseAgree : MonoBehaviour
{
	public enum Result
	{
		Invalid,
		Test,
		Retry,
	}

	const string SceneName = nameof(EaLicenseAgree);

	public static Result result { get; private set; }

	private static Action<Result> s_Callback;

	[SerializeField] private Text m_TextMessage;

	/// <summary>
	/// Loads the screen; callback gets the operator's choice.
	/// </summary>
	public static void StartScene( Action<Result> callback )
	{
		result = Result.Invalid;
		s_Callback = callback;
		SceneManager.LoadSceneAsync( SceneName, LoadSceneMode.Additive );
	}

	/// <summary>
	/// Unloads the screen. toTestMode: the mode change that follows unloads it anyway.
	/// </summary>
	public static IEnumerator EndScene( bool toTestMode )
	{
		s_Callback = null;
		if( !toTestMode && SceneManager.GetSceneByName( SceneName ).isLoaded )
		{
			yield return SceneManager.UnloadSceneAsync( SceneName );
		}
	}

	private void Start()
	{
		if( m_TextMessage != null )
		{
			m_TextMessage.text = "ネットワークサービスが設定によりOFFになっています。\nTESTボタン：テストモード\nSERVICEボタン：再確認";
		}
	}

	private void Update()
	{
		var io = AcIO.GetIO();
		if( result != Result.Invalid || io == null ) return;
		if( io.GetDigital( AcIOKey.TEST ).isTrigger ) Decide( Result.Test );
		else if( io.GetDigital( AcIOKey.SERVICE ).isTrigger ) Decide( Result.Retry );
	}

	private static void Decide( Result r )
	{
		result = r;
		CallbackUtil.InvokeSafety( s_Callback, r );
	}
}
