using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CYNEBEX;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.Events;
using Logger = CYNEBEX.Logger;

namespace TestModeSkeleton {
	/// <summary>
	/// シンプルなシーン流れを処理するためのベース
	/// </summary>
	public class SceneFlowBase : MonoBehaviour {

		//!	ユーザーデータ
		public UserData userData { get { return m_userData; } }
		//! このスクリプトが生成されてからの時間
		public float timestampSinceCreate { get { return timestampCreate; } }

		//! ２重ロードを許可するシーン
		protected static readonly List<string> DUPLICATION_PERMIT_SCENE = new List<string>();

		UserData m_userData = new UserData();
		float timestampCreate;

		//! ユーザーデータ
		public class UserData {

			public object sceneArg;
			public object sceneReturn;
		}

		protected void Awake() {
			// This uses real time, so the timestamp is not affected by Time.timeScale.
			timestampCreate = Time.realtimeSinceStartup;
		}

		protected virtual void Update() {
		}

		protected void OnDestroy() {
		}

		/// <summary>
		/// 終了処理
		/// </summary>
		/// <remarks>表シーンを抜けて裏シーンへという処理</remarks>
		public virtual void Exit() {
			StartCoroutine( CoExit() );
		}

		public virtual IEnumerator CoExit() {
			Logger.Log( "exit scene : " + gameObject.scene.name );

			// The hook finishes before the unload starts, so overrides can still use the objects
			// in the scene.
			yield return OnBeforeUnload();

			// This unloads the scene that owns this object, not the active scene.
			yield return SceneLoader.UnloadSceneAsync( gameObject.scene );
		}

		protected virtual IEnumerator OnBeforeUnload() {

			yield break;
		}

		/// <summary>
		/// This is a one-shot listener. It unsubscribes only after a scene with a matching name
		/// loads, so if that scene never loads it stays registered. The instance is kept alive by
		/// the event subscription.
		/// </summary>
		class SceneLoadedCallback {
			UnityAction<Scene, LoadSceneMode> m_Func;
			string m_Name;

			public SceneLoadedCallback( string name, UnityAction<Scene, LoadSceneMode> func ) {
				m_Name = name;
				m_Func = func;
				SceneManager.sceneLoaded += Callback;
			}

			public void Callback( Scene scene, LoadSceneMode mode ) {
				if ( scene.name.CompareTo( m_Name ) == 0 ) {
					m_Func( scene, mode );
					SceneManager.sceneLoaded -= Callback;
				}
			}
		}

		/// <summary>
		/// This is the same one-shot pattern for unloading.
		/// </summary>
		class SceneUnloadedCallback {
			UnityAction<Scene> m_Func;
			string m_Name;

			public SceneUnloadedCallback( string name, UnityAction<Scene> func ) {
				m_Name = name;
				m_Func = func;
				SceneManager.sceneUnloaded += Callback;
			}

			public void Callback( Scene scene ) {
				if ( scene.name.CompareTo( m_Name ) == 0 ) {
					m_Func( scene );
					SceneManager.sceneUnloaded -= Callback;
				}
			}
		}

		public enum CoSceneOption {
			//! 直ぐにシーンロードを発行して完了
			LoadRequest = 0,
			//! シーンロードまで待つ
			LoadEnd,
			//! シーンアンロードまで待つ
			SceneEnd,
		}

		/// <summary>
		/// シーンの押さえ遷移
		/// </summary>
		/// <remarks>表シーンではなく、指定したシーンへ遷移</remarks>
		public static IEnumerator co_scene( string scene_name, CoSceneOption option = CoSceneOption.SceneEnd, UnityAction<Scene, LoadSceneMode> funcSceneLoaded = null, UnityAction<Scene> funcSceneUnloaded = null, object sceneArg = null ) {

			// A scene that is already loaded is skipped unless it is listed in
			// DUPLICATION_PERMIT_SCENE.
			var sceneLoad = SceneManager.GetSceneByName(scene_name);

			if ( sceneLoad.IsValid() ) {
				if ( !DUPLICATION_PERMIT_SCENE.Contains( sceneLoad.name ) ) {
					Logger.LogWarning( "already load scene : " + scene_name );
					yield break;
				}
			}

			// The callbacks are registered before the load request, so they cannot miss the load
			// event.
			if ( funcSceneLoaded != null ) {
				new SceneLoadedCallback( scene_name, funcSceneLoaded );
			}

			if ( funcSceneUnloaded != null ) {
				new SceneUnloadedCallback( scene_name, funcSceneUnloaded );
			}

			if ( sceneArg != null ) {
				// Only the first root object with a SceneFlowBase (including in its children)
				// receives the argument.
				new SceneLoadedCallback( scene_name, ( _scene, _funcSceneLoaded ) => {
					foreach ( var obj in _scene.GetRootGameObjects() ) {
						var sceneFlow = obj.GetComponentInChildren<SceneFlowBase>();
						if ( sceneFlow ) {
							sceneFlow.userData.sceneArg = sceneArg;
							break;
						}
					}
				} );
			}

			Logger.Log( "load scene : " + scene_name );

			var opeSceneLoad = SceneLoader.LoadSceneAsync( scene_name, LoadSceneMode.Additive );

			// With LoadRequest the coroutine ends right away, even though the load may not have
			// finished.
			if ( option == CoSceneOption.LoadRequest )
				yield break;

			// The coroutine waits for the load operation to complete.
			yield return opeSceneLoad;
			Logger.Log( "loaded scene : " + scene_name );

			if ( option == CoSceneOption.LoadEnd )
				yield break;

			// アンロードまで待つ
			yield return new WaitWhile( () => { return SceneManager.GetSceneByName( scene_name ).isLoaded; } );
			Logger.Log( "unloaded scene : " + scene_name );
		}

		public static IEnumerator CoUnloadScenesAsc( List<string> whiteList ) {

			List<string> unloadList = new List<string>();

			// The names are collected first, because unloading while indexing would change
			// sceneCount.
			for ( int i = 0; i < SceneManager.sceneCount; i++ ) {
				var scene = SceneManager.GetSceneAt( i );
				if ( whiteList.FindIndex( ( name ) => { return ( string.Compare( name, scene.name ) == 0 ); } ) < 0 ) {
					unloadList.Add( scene.name );
				}
			}

			foreach ( var name in unloadList ) {
				Logger.LogFormat( "Unload scene : {0}", name );
				yield return SceneManager.UnloadSceneAsync( name );
			}
		}

		public static IEnumerator CoUnloadScenesDesc( List<string> whiteList ) {

			List<string> unloadList = new List<string>();

			// This is the same as the ascending version, except it unloads from the last loaded
			// scene first.
			for ( int i = SceneManager.sceneCount - 1; i >= 0; i-- ) {
				var scene = SceneManager.GetSceneAt( i );
				if ( whiteList.FindIndex( ( name ) => { return ( string.Compare( name, scene.name ) == 0 ); } ) < 0 ) {
					unloadList.Add( scene.name );
				}
			}

			foreach ( var name in unloadList ) {
				Logger.LogFormat( "Unload scene : {0}", name );
				yield return SceneManager.UnloadSceneAsync( name );
			}
		}
	}
}
