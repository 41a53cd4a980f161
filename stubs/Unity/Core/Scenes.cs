// Stand-in of the Unity engine: SceneManager and Scene. Scenes are not written: loading scene "N" creates one root
// GameObject "N" holding the program's MonoBehaviour named N, then applies Assets/Scenes/N.json when there is one.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }
	public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }
	public partial struct LoadSceneParameters
	{
		public LoadSceneMode loadSceneMode;
		public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; }
	}

	public partial struct Scene : IEquatable<Scene>
	{
		internal int m_Handle;
		internal Scene(int handle) { m_Handle = handle; }
		public int handle => m_Handle;
		SceneManager.SceneData Data => SceneManager.Get(m_Handle);
		public string name => Data?.name;
		public string path => Data != null ? "Assets/Scenes/" + Data.name + ".unity" : null;
		public bool isLoaded => Data != null && Data.loaded;
		public int buildIndex => Data != null ? Data.buildIndex : -1;
		public bool isDirty => false;
		public bool IsValid() => Data != null;
		public GameObject[] GetRootGameObjects() => Engine.RootsOf(this).ToArray();
		public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(GetRootGameObjects()); }
		public bool Equals(Scene other) => m_Handle == other.m_Handle;
		public override bool Equals(object o) => o is Scene s && Equals(s);
		public override int GetHashCode() => m_Handle;
		public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
		public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
	}

	public static partial class SceneManager
	{
		internal class SceneData { public int handle; public string name; public bool loaded; public int buildIndex = -1; }
		static readonly List<SceneData> s_Scenes = new List<SceneData>();
		static int s_NextHandle = 1;
		static int s_Active;
		static SceneData s_DontDestroy;
		static SceneData s_Unloading;	// the scene that sceneUnloaded reports keeps its name during the event

		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		internal static SceneData Get(int handle) => handle == 0 ? null : (s_DontDestroy?.handle == handle ? s_DontDestroy : s_Scenes.FirstOrDefault(s => s.handle == handle) ?? (s_Unloading?.handle == handle ? s_Unloading : null));
		internal static Scene DontDestroyScene
		{
			get
			{
				if (s_DontDestroy == null) s_DontDestroy = new SceneData { handle = s_NextHandle++, name = "DontDestroyOnLoad", loaded = true };
				return new Scene(s_DontDestroy.handle);
			}
		}
		internal static void Reset()
		{
			s_Scenes.Clear(); s_DontDestroy = null; s_Active = 0;
			// the engine always has one scene; a start-up scene stands here until the first load
			var first = new SceneData { handle = s_NextHandle++, name = "", loaded = true, buildIndex = 0 };
			s_Scenes.Add(first);
			s_Active = first.handle;
		}
		static SceneManager() { Reset(); }

		public static int sceneCount => s_Scenes.Count;
		public static Scene GetSceneAt(int index) => new Scene(s_Scenes[index].handle);
		public static Scene GetActiveScene() => new Scene(s_Active);
		public static bool SetActiveScene(Scene scene)
		{
			if (!scene.IsValid()) return false;
			var prev = GetActiveScene();
			s_Active = scene.handle;
			activeSceneChanged?.Invoke(prev, scene);
			return true;
		}
		public static Scene GetSceneByName(string name) => new Scene(s_Scenes.FirstOrDefault(s => s.name == name || s.name + ".unity" == name)?.handle ?? 0);
		public static Scene GetSceneByBuildIndex(int i) => new Scene(s_Scenes.FirstOrDefault(s => s.buildIndex == i)?.handle ?? 0);
		public static Scene CreateScene(string name)
		{
			var d = new SceneData { handle = s_NextHandle++, name = name, loaded = true };
			s_Scenes.Add(d);
			return new Scene(d.handle);
		}
		/// <summary>
		/// parameters are ignored, so no local physics scene is made, whereas Unity makes one for a
		/// LocalPhysicsMode other than None.
		/// </summary>
		public static Scene CreateScene(string name, CreateSceneParameters parameters) => CreateScene(name);
		public static void MoveGameObjectToScene(GameObject go, Scene scene)
		{
			// Only the parent is checked, so an invalid or unloaded target scene is accepted here,
			// where Unity throws.
			if (go.transform.parent != null) throw new ArgumentException("Gameobject is not a root in a scene");
			go.m_Scene = scene;
		}

		public static void LoadScene(string name) => LoadScene(name, LoadSceneMode.Single);
		public static void LoadScene(string name, LoadSceneMode mode) => DoLoad(name, mode);
		public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(name, LoadSceneMode.Single);
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode) => LoadSceneAsync(name, mode, null);
		public static AsyncOperation LoadSceneAsync(string name, LoadSceneParameters p) => LoadSceneAsync(name, p.loadSceneMode, null);
		internal static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode, Action<Scene> done)
		{
			var op = new AsyncOperation();
			// allowSceneActivation and priority are never read, so the load runs on the next frame
			// regardless. Unity holds activation back while allowSceneActivation is false.
			Engine.NextFrame(() =>
			{
				var s = DoLoad(name, mode);
				op.Complete();
				done?.Invoke(s);
			});
			return op;
		}

		/// <summary>Loads the scene by name: its root object with the MonoBehaviour of that name, then its Assets/ data.</summary>
		internal static Scene DoLoad(string name, LoadSceneMode mode)
		{
			// What was made before the first load (in BeforeSceneLoad) lands in the first scene, as in the engine.
			var startup = mode == LoadSceneMode.Single ? s_Scenes.FirstOrDefault(s => s.name == "") : null;
			var kept = startup != null ? Engine.RootsOf(new Scene(startup.handle)).ToList() : new List<GameObject>();
			foreach (var g in kept) g.m_Scene = default;
			if (mode == LoadSceneMode.Single)
				foreach (var old in s_Scenes.ToList()) DoUnload(old);
			// buildIndex is the scene's position in the loaded list, not its index in the build
			// settings as in Unity.
			var data = new SceneData { handle = s_NextHandle++, name = name, loaded = true, buildIndex = s_Scenes.Count };
			s_Scenes.Add(data);
			var scene = new Scene(data.handle);
			foreach (var g in kept) g.m_Scene = scene;
			if (mode == LoadSceneMode.Single) s_Active = data.handle;
			Debug.Log($"Scene loaded: {name} ({mode})");
			var roots = new List<GameObject>();
			Engine.Suspend();
			try
			{
				var root = new GameObject(name, false) { m_Scene = scene };
				Engine.Register(root);
				roots.Add(root);
				var type = Engine.FindType(name, typeof(MonoBehaviour));
				Component c = null;
				if (type != null && typeof(MonoBehaviour).IsAssignableFrom(type) && !type.IsAbstract)
					c = root.AddComponent(type);
				roots.AddRange(AssetData.ApplyScene(name, scene, root));
				if (c != null) Engine.FillPlaceholders(c, 3);
			}
			finally { Engine.Resume(); }
			foreach (var r in roots.Distinct()) Engine.WakeTree(r);
			sceneLoaded?.Invoke(scene, mode);
			return scene;
		}

		public static AsyncOperation UnloadSceneAsync(string name) => UnloadSceneAsync(GetSceneByName(name));
		public static AsyncOperation UnloadSceneAsync(int buildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(buildIndex));
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			var d = Get(scene.handle);
			if (d == null || d == s_DontDestroy || !s_Scenes.Contains(d)) return null;
			if (s_Scenes.Count <= 1)
			{
				Debug.LogWarning("Unloading the last loaded scene is not supported.");
				return null;
			}
			var op = new AsyncOperation();
			Engine.NextFrame(() => { DoUnload(d); op.Complete(); });
			return op;
		}
		public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);
		static void DoUnload(SceneData d)
		{
			if (!s_Scenes.Contains(d)) return;
			var scene = new Scene(d.handle);
			Engine.DestroyScene(scene);
			s_Scenes.Remove(d);
			d.loaded = false;
			if (s_Active == d.handle) s_Active = s_Scenes.Count > 0 ? s_Scenes[0].handle : 0;
			Debug.Log($"Scene unloaded: {d.name}");
			s_Unloading = d;
			try { sceneUnloaded?.Invoke(scene); }
			finally { s_Unloading = null; }
		}
	}

	public partial struct CreateSceneParameters
	{
		public LocalPhysicsMode localPhysicsMode;
		public CreateSceneParameters(LocalPhysicsMode physicsMode) { localPhysicsMode = physicsMode; }
	}
	public enum LocalPhysicsMode { None, Physics2D, Physics3D }
}
