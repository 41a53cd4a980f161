// Stand-in of the Unity engine's asset side: Resources, TextAsset and the Assets/ data that a scene, prefab or asset
// would hold, shipped as JSON (Assets/Scenes/<scene>.json, Assets/Resources/<path>.json, Assets/Addressables/<address>.json).
// A GameObject file: {"objects":[{"name":..,"parent":..,"active":..,"tag":..,"layer":..,"components":[{"type":..,"fields":{..}}]}]};
// a field of an object type may name another object of the file (or of the loaded scenes) as "@name" or "@a/b".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public partial class TextAsset : Object
	{
		readonly string m_Text = "";
		public TextAsset() { }
		public TextAsset(string text) { m_Text = text ?? ""; }
		public string text => m_Text;
		public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(m_Text);
		public override string ToString() => m_Text;
	}

	public static partial class Resources
	{
		static readonly Dictionary<(string, Type), object> s_Cache = new Dictionary<(string, Type), object>();
		internal static void Reset() => s_Cache.Clear();

		public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
		public static Object Load(string path) => Load(path, typeof(Object));
		public static Object Load(string path, Type type)
		{
			if (s_Cache.TryGetValue((path, type), out var o) && !(o is Object uo && uo == null)) return (Object)o;
			var r = (Object)AssetData.LoadAsset("Resources/" + path, type == typeof(Object) ? typeof(GameObject) : type);
			s_Cache[(path, type)] = r;
			return r;
		}
		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			var req = new ResourceRequest();
			Engine.NextFrame(() => { req.asset = Load<T>(path); req.Complete(); });
			return req;
		}
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			Engine.NextFrame(op.Complete);
			return op;
		}
	}
	public partial class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

	/// <summary>Reads the Assets/ data files.</summary>
	public static partial class AssetData
	{
		static readonly string[] s_Ext = { "", ".json", ".txt", ".bytes", ".xml", ".csv" };
		/// <summary>The file of Assets/ for a key such as "Resources/error_list_jp" or "Addressables/common.prefab"; null when none.</summary>
		public static string FindFile(string key)
		{
			foreach (var ext in s_Ext)
			{
				var p = Path.Combine(Engine.AssetsRoot, key + ext);
				if (File.Exists(p)) return p;
			}
			return null;
		}

		/// <summary>Loads an asset of the asked type; a GameObject or ScriptableObject with no file is blank, a TextAsset with no file is null.</summary>
		public static object LoadAsset(string key, Type type)
		{
			var file = FindFile(key);
			var name = Path.GetFileNameWithoutExtension(key);
			if (type == typeof(Object) && file != null) type = TypeOfFile(file);
			if (type == typeof(TextAsset))
				return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = name };
			if (type == typeof(string))
				return file == null ? null : File.ReadAllText(file);
			if (type == typeof(GameObject))
				return LoadPrefab(name, file);
			if (typeof(Component).IsAssignableFrom(type))
				return LoadPrefab(name, file)?.GetComponent(type);
			if (typeof(Object).IsAssignableFrom(type))
			{
				if (type.IsAbstract) return null;
				return Engine.BlankAsset(type, name, file != null ? File.ReadAllText(file) : null);
			}
			if (file == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			return JsonUtility.FromJson(File.ReadAllText(file), type);
		}

		/// <summary>The asset type of a file loaded as any Object: a .json file names it in "$type" (else a prefab), any other file is a TextAsset.</summary>
		static Type TypeOfFile(string file)
		{
			if (!file.EndsWith(".json")) return typeof(TextAsset);
			using var doc = JsonDocument.Parse(File.ReadAllText(file));
			return doc.RootElement.TryGetProperty("$type", out var t) ? Engine.FindType(t.GetString(), typeof(Object)) ?? typeof(Object) : typeof(GameObject);
		}

		/// <summary>A prefab: a GameObject tree outside every scene, built from the file (or blank).</summary>
		public static GameObject LoadPrefab(string name, string file)
		{
			var root = new GameObject(name, false);
			if (file == null) return root;
			Engine.Suspend();
			try { Apply(File.ReadAllText(file), root, default, false); }
			finally { Engine.Resume(); }
			return root;
		}

		internal static IEnumerable<GameObject> ApplyScene(string sceneName, Scene scene, GameObject root)
		{
			var file = FindFile("Scenes/" + sceneName);
			if (file == null) return new GameObject[0];
			return Apply(File.ReadAllText(file), root, scene, true);
		}

		/// <summary>Builds the objects of a data file under or beside root and sets their components' fields.</summary>
		static List<GameObject> Apply(string json, GameObject root, Scene scene, bool live)
		{
			using var doc = JsonDocument.Parse(json);
			var made = new List<GameObject> { root };
			var byPath = new Dictionary<string, GameObject> { [root.name] = root };
			var entries = doc.RootElement.TryGetProperty("objects", out var objs) ? objs.EnumerateArray().ToList() : new List<JsonElement>();
			var pending = new List<(Component c, JsonElement fields)>();
			var created = new List<Component>();
			foreach (var e in entries)
			{
				var name = e.GetProperty("name").GetString();
				var parentPath = e.TryGetProperty("parent", out var pp) ? pp.GetString() : null;
				GameObject go;
				string path = string.IsNullOrEmpty(parentPath) ? name : parentPath + "/" + name;
				if (!byPath.TryGetValue(path, out go))
				{
					bool ui = e.TryGetProperty("rect", out var rect) && rect.GetBoolean();
					go = new GameObject(name, ui);
					if (live) { go.m_Scene = scene; Engine.Register(go); }
					Transform parent = string.IsNullOrEmpty(parentPath) ? (live ? null : root.transform) : byPath.TryGetValue(parentPath, out var pg) ? pg.transform : null;
					if (parent != null) { go.transform.m_Parent = parent; parent.m_Children.Add(go.transform); }
					byPath[path] = go;
					if (!byPath.ContainsKey(name)) byPath[name] = go;
					made.Add(go);
				}
				if (e.TryGetProperty("active", out var act)) go.m_ActiveSelf = act.GetBoolean();
				if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
				if (e.TryGetProperty("layer", out var layer)) go.layer = layer.ValueKind == JsonValueKind.Number ? layer.GetInt32() : LayerMask.NameToLayer(layer.GetString());
				if (!e.TryGetProperty("components", out var comps)) continue;
				foreach (var ce in comps.EnumerateArray())
				{
					var tn = ce.GetProperty("type").GetString();
					var t = Engine.FindType(tn, typeof(Component)) ?? throw new Exception($"Assets data: no component type {tn}");
					var c = go.GetComponent(t);
					if (c == null || c.GetType() != t || created.Contains(c)) { c = go.AddComponent(t); created.Add(c); }
					if (ce.TryGetProperty("enabled", out var en) && c is Behaviour b) b.enabled = en.GetBoolean();
					if (ce.TryGetProperty("fields", out var f)) pending.Add((c, f.Clone()));
				}
			}
			object Resolve(Type t, string s)
			{
				if (!s.StartsWith("@")) return null;
				var key = s.Substring(1);
				var go = byPath.TryGetValue(key, out var g) ? g : GameObject.Find(key);
				if (go == null) return null;
				if (t == typeof(GameObject) || t == typeof(Object)) return go;
				return go.GetComponent(t);
			}
			foreach (var (c, fields) in pending) JsonUtility.ReadObject(c, c.GetType(), fields, Resolve);
			foreach (var c in created) Engine.FillPlaceholders(c, 3);
			return live ? made.Where(g => g.transform.parent == null).ToList() : made;
		}
	}
}
