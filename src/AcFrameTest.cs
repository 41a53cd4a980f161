/*
 * The test-mode frame scene removes every other loaded scene, records entry into test mode and
 * runs TestModeMain additively. It then waits until that scene is gone before asking AcFrameRoot
 * for the main mode.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using CYNEBEX;
using TestModeSkeleton;

public class AcFrameTest : MonoBehaviour
{
	// I/O
	private AcIO m_IO;

	private IEnumerator Start()
	{
		// サーバー起動の場合はいきなり終わらせてしまう
		if (NetworkingsCommandLineArgs.IsHeadlessServer)
		{
			Application.Quit();
		}

		// シーンの始末が済むまで待つ
		yield return new WaitWhile(() =>
		{
			// 隔離してるシーンだけじゃなくアンロードされてない不純物シーンがあったら消しておく。
			for(var i=0;i<SceneManager.sceneCount;++i)
			{
				var scene = SceneManager.GetSceneAt(i);
				// Skips its own scene and scenes that are not loaded yet. The predicate runs again
				// every frame, so unloads keep being issued until only one scene is left.
				if( scene == gameObject.scene )	continue;
				if( !scene.isLoaded )			continue;
				SceneLoader.UnloadSceneAsync(scene);
			}
			// 結局１シーンだけになるまで待つ。
			return SceneManager.sceneCount != 1;
		} );

		m_IO = AcIO.GetIO();

		// メンテナンスメニューに入った記録を送信。
		AcPosev.Report(AcPosevType.TestIn);

		yield return SceneLoader.LoadSceneAsync("TestModeMain",LoadSceneMode.Additive);
		// The wait ends only when GetSceneByName no longer returns a valid TestModeMain scene.
		yield return new WaitWhile(() => SceneManager.GetSceneByName("TestModeMain").IsValid());
		AcFrameRoot.ChangeMainMode();
	}

	private void Update()
	{
	}

}
