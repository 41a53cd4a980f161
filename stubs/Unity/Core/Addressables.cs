// Stand-in of the Unity Addressables and ResourceManagement packages: assets load from Assets/Addressables/<address>.json
// (an address with no file gives a blank asset of the asked type), scenes load through SceneManager; handles complete
// on the next frame, WaitForCompletion at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
	public enum AsyncOperationStatus { None, Succeeded, Failed }

	internal class HandleState
	{
		public object result;
		public bool done, valid = true;
		public AsyncOperationStatus status;
		public Func<object> run;
		public event Action completed;
		public Exception error;
		public void Finish()
		{
			if (done) return;
			try { result = run(); status = AsyncOperationStatus.Succeeded; }
			catch (Exception e) { error = e; status = AsyncOperationStatus.Failed; Debug.LogException(e); }
			done = true;
			completed?.Invoke();
		}
	}

	public partial struct AsyncOperationHandle<TObject> : IEnumerator
	{
		internal HandleState m_State;
		internal AsyncOperationHandle(HandleState s) { m_State = s; }
		public TObject Result => m_State != null && m_State.result is TObject r ? r : default;
		public bool IsDone => m_State != null && m_State.done;
		public AsyncOperationStatus Status => m_State?.status ?? AsyncOperationStatus.None;
		public bool IsValid() => m_State != null && m_State.valid;
		public TObject WaitForCompletion() { m_State?.Finish(); return Result; }
		/// <summary>
		/// Reading Task here finishes the operation at once and wraps its result, unlike
		/// Addressables, whose Task completes only when the operation itself does.
		/// </summary>
		public System.Threading.Tasks.Task<TObject> Task => System.Threading.Tasks.Task.FromResult(WaitForCompletion());
		public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) => new AsyncOperationHandle(h.m_State);
		object IEnumerator.Current => null;
		bool IEnumerator.MoveNext() => !IsDone;
		void IEnumerator.Reset() { }
	}
	public partial struct AsyncOperationHandle : IEnumerator
	{
		internal HandleState m_State;
		internal AsyncOperationHandle(HandleState s) { m_State = s; }
		public object Result => m_State?.result;
		public bool IsDone => m_State != null && m_State.done;
		public AsyncOperationStatus Status => m_State?.status ?? AsyncOperationStatus.None;
		public bool IsValid() => m_State != null && m_State.valid;
		public object WaitForCompletion() { m_State?.Finish(); return Result; }
		public AsyncOperationHandle<T> Convert<T>() => new AsyncOperationHandle<T>(m_State);
		object IEnumerator.Current => null;
		bool IEnumerator.MoveNext() => !IsDone;
		void IEnumerator.Reset() { }
	}
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
	public interface IResourceLocation
	{
		string PrimaryKey { get; }
		string InternalId { get; }
		Type ResourceType { get; }
	}
	internal class FileLocation : IResourceLocation
	{
		public string PrimaryKey { get; set; }
		public string InternalId { get; set; }
		public Type ResourceType { get; set; }
	}
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
	public partial struct SceneInstance
	{
		internal Scene m_Scene;
		public Scene Scene => m_Scene;
	}
}

namespace UnityEngine.AddressableAssets
{
	public interface IResourceLocator
	{
		IEnumerable<object> Keys { get; }
	}
	internal class FolderLocator : IResourceLocator
	{
		public IEnumerable<object> Keys
		{
			get
			{
				var dir = Path.Combine(Engine.AssetsRoot, "Addressables");
				if (!Directory.Exists(dir)) return new object[0];
				return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
					.Select(f => (object)Path.GetRelativePath(dir, f).Replace('\\', '/'))
					.Select(k => (object)(k.ToString().EndsWith(".json") ? k.ToString().Substring(0, k.ToString().Length - 5) : k)).ToList();
			}
		}
	}

	public static partial class Addressables
	{
		public static IEnumerable<IResourceLocator> ResourceLocators => new IResourceLocator[] { new FolderLocator() };

		static AsyncOperationHandle<T> Start<T>(Func<object> run)
		{
			var s = new HandleState { run = run };
			Engine.NextFrame(s.Finish);
			return new AsyncOperationHandle<T>(s);
		}
		static string Key(object key) => key is IResourceLocation l ? l.PrimaryKey : key?.ToString();

		public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key) =>
			Start<TObject>(() => AssetData.LoadAsset("Addressables/" + Key(key), typeof(TObject)) ?? throw new InvalidKeyException(key));

		public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
		{
			return Start<IList<TObject>>(() =>
			{
				var keys = key is IEnumerable<IResourceLocation> locs ? locs.Select(l => l.PrimaryKey).ToList() : KeysUnder(Key(key));
				var list = new List<TObject>();
				foreach (var k in keys)
				{
					var a = (TObject)AssetData.LoadAsset("Addressables/" + k, typeof(TObject));
					if (a == null) continue;
					callback?.Invoke(a);
					list.Add(a);
				}
				return list;
			});
		}
		public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(IList<IResourceLocation> locations, Action<TObject> callback) => LoadAssetsAsync<TObject>((object)locations, callback);

		public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null) =>
			Start<IList<IResourceLocation>>(() => KeysUnder(Key(key)).Select(k => (IResourceLocation)new FileLocation { PrimaryKey = k, InternalId = k, ResourceType = type }).ToList());

		/// <summary>The addresses a label or folder stands for: the files in the folder of that name, else the address itself.</summary>
		static List<string> KeysUnder(string label)
		{
			var dir = Path.Combine(Engine.AssetsRoot, "Addressables", label);
			if (Directory.Exists(dir))
				return Directory.GetFiles(dir).Select(f => label + "/" + (f.EndsWith(".json") ? Path.GetFileNameWithoutExtension(f) : Path.GetFileName(f))).OrderBy(x => x, StringComparer.Ordinal).ToList();
			return AssetData.FindFile("Addressables/" + label) != null ? new List<string> { label } : new List<string>();
		}

		/// <summary>
		/// In this stub activateOnLoad and priority are ignored, unlike Addressables, where
		/// activateOnLoad set to false leaves the loaded scene inactive until its SceneInstance is
		/// activated.
		/// </summary>
		public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
		{
			var name = Path.GetFileNameWithoutExtension(Key(key));
			var s = new HandleState();
			s.run = () => new SceneInstance { m_Scene = SceneManager.GetSceneByName(name) };
			SceneManager.LoadSceneAsync(name, loadMode, _ => s.Finish());
			return new AsyncOperationHandle<SceneInstance>(s);
		}
		/// <summary>
		/// In this stub autoReleaseHandle is ignored, unlike Addressables, which releases the
		/// handle once unloading ends.
		/// </summary>
		public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene, bool autoReleaseHandle = true)
		{
			var s = new HandleState { run = () => scene };
			var op = SceneManager.UnloadSceneAsync(scene.Scene);
			if (op == null) s.Finish(); else op.completed += _ => s.Finish();
			return new AsyncOperationHandle<SceneInstance>(s);
		}
		public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null)
		{
			var h = LoadAssetAsync<GameObject>(key);
			var s = new HandleState { run = () => Object.Instantiate(h.WaitForCompletion(), parent) };
			Engine.NextFrame(s.Finish);
			return new AsyncOperationHandle<GameObject>(s);
		}
		/// <summary>
		/// In this stub the object is ignored, unlike Addressables, which lowers the reference
		/// count of the asset it was loaded through and can unload it.
		/// </summary>
		public static void Release<TObject>(TObject obj) { }
		public static void Release<TObject>(AsyncOperationHandle<TObject> handle) { if (handle.m_State != null) handle.m_State.valid = false; }
		public static void Release(AsyncOperationHandle handle) { if (handle.m_State != null) handle.m_State.valid = false; }
		/// <summary>
		/// This stub destroys any GameObject and returns true, unlike Addressables, which returns
		/// false and leaves the object alone when it was not made by InstantiateAsync.
		/// </summary>
		public static bool ReleaseInstance(GameObject instance) { Object.Destroy(instance); return true; }
	}

	public partial class InvalidKeyException : Exception
	{
		public object Key { get; }
		public InvalidKeyException(object key) : base($"No asset for the key {key}") { Key = key; }
	}
}
