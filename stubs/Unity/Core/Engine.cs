// Stand-in of the Unity engine's player loop: object registry, life cycle by reflection, coroutines,
// fixed-step time (the physics step after FixedUpdate), animators evaluated before LateUpdate, destruction at the end of the
// frame and cloning; an await in the frame resumes on a later frame after the coroutines, as the engine's synchronization
// context does. The start (host/) and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static partial class Engine
	{
		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
		static readonly List<(int frame, Action action)> s_NextFrame = new List<(int, Action)>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
		internal static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, int> s_Pressed = new Dictionary<KeyCode, int>();
		static readonly List<Assembly> s_GameAssemblies = new List<Assembly>();
		static int s_Suspend;
		static bool s_InFixed;
		/// <summary>The main thread's synchronization context: continuations posted to it run in a later frame's Step.</summary>
		sealed class FrameContext : System.Threading.SynchronizationContext
		{
			internal readonly System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback d, object s)> Queue = new();
			public override void Post(System.Threading.SendOrPostCallback d, object state) => Queue.Enqueue((d, state));
		}
		static FrameContext s_Context = new FrameContext();

		/// <summary>Folder holding Assets/ data (scenes, Resources, Addressables) as JSON.</summary>
		public static string AssetsRoot = Path.Combine(AppContext.BaseDirectory, "Assets");
		/// <summary>The run folder: dataPath, persistentDataPath and the platform's raw paths lie under it.</summary>
		public static string RunFolder = Path.Combine(Environment.CurrentDirectory, "run");
		public static bool QuitRequested { get; internal set; }
		public static string[] CommandLine = new[] { "Game" };
		public static Action<string> Output = Console.WriteLine;

		internal static bool InFixed => s_InFixed;

		/// <summary>Clears every object, scene and time value so that a new run starts from nothing.</summary>
		public static void Reset()
		{
			foreach (var go in s_Objects.ToArray()) DestroyNow(go, false);
			s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_DestroyQueue.Clear(); s_NextFrame.Clear();
			s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Pressed.Clear();
			SceneManager.Reset();
			Time.Reset();
			QuitRequested = false;
			CommandLine = new[] { "Game" };
			Resources.Reset();
			Physics.Reset();
			s_Context = new FrameContext();
		}

		/// <summary>Runs the [RuntimeInitializeOnLoadMethod] methods of an assembly for one load type.</summary>
		public static void RunInitializeMethods(Assembly asm, RuntimeInitializeLoadType when)
		{
			if (!s_GameAssemblies.Contains(asm)) s_GameAssemblies.Add(asm);
			foreach (var t in SafeTypes(asm))
				foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var a = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
					if (a == null) continue;
					var lt = a.loadType;
					bool match = when == RuntimeInitializeLoadType.AfterSceneLoad ? lt == RuntimeInitializeLoadType.AfterSceneLoad : lt != RuntimeInitializeLoadType.AfterSceneLoad;
					if (match) m.Invoke(null, null);
				}
		}
		public static void AddGameAssembly(Assembly asm) { if (!s_GameAssemblies.Contains(asm)) s_GameAssemblies.Add(asm); }

		static IEnumerable<Type> SafeTypes(Assembly a)
		{
			try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
		}

		/// <summary>Finds a type of the program by its simple or full name.</summary>
		public static Type FindType(string name, Type baseType = null)
		{
			var asms = s_GameAssemblies.Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct();
			bool Fits(Type t) => t != null && (baseType == null || baseType.IsAssignableFrom(t));
			foreach (var a in asms)
			{
				var t = a.GetType(name, false);
				if (Fits(t)) return t;
			}
			foreach (var a in asms.Where(a => !a.FullName.StartsWith("System") && !a.FullName.StartsWith("Microsoft")))
				foreach (var t in SafeTypes(a))
					if (t.Name == name && !t.IsGenericTypeDefinition && Fits(t)) return t;
			return null;
		}

		// ---------- frames ----------
		/// <summary>Holds a key down (true) or lets it go (false) until changed again.</summary>
		public static void SetKey(KeyCode key, bool down) { if (down) s_Held.Add(key); else s_Held.Remove(key); }
		/// <summary>Presses a key for the next frame, or holds it for the next n frames.</summary>
		public static void PressKey(KeyCode key, int frames = 1) => s_Pressed[key] = Math.Max(frames, s_Pressed.GetValueOrDefault(key));

		static readonly HashSet<KeyCode> s_Prev = new HashSet<KeyCode>();
		static void UpdateInput()
		{
			var now = new HashSet<KeyCode>(s_Held);
			now.UnionWith(s_Pressed.Keys);
			foreach (var k in s_Pressed.Keys.ToList()) if (--s_Pressed[k] <= 0) s_Pressed.Remove(k);
			s_Down.Clear(); s_Up.Clear();
			foreach (var k in now) if (!s_Prev.Contains(k)) s_Down.Add(k);
			foreach (var k in s_Prev) if (!now.Contains(k)) s_Up.Add(k);
			s_Prev.Clear(); s_Prev.UnionWith(now);
			Input.s_Current = now;
		}

		public static void RunFrames(int n) { for (int i = 0; i < n && !QuitRequested; i++) Step(); }
		/// <summary>Plays frames until the condition holds; false when maxFrames pass first.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 6000)
		{
			for (int i = 0; i < maxFrames && !QuitRequested; i++)
			{
				if (condition()) return true;
				Step();
			}
			return condition();
		}

		/// <summary>Plays one frame: input, fixed steps, Start, Update, coroutines, LateUpdate, end of frame, destruction.</summary>
		public static void Step()
		{
			var old = System.Threading.SynchronizationContext.Current;
			System.Threading.SynchronizationContext.SetSynchronizationContext(s_Context);
			try { StepInContext(); }
			finally { System.Threading.SynchronizationContext.SetSynchronizationContext(old); }
		}
		static void StepInContext()
		{
			UpdateInput();
			Time.Advance();
			RunNextFrameActions();
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				s_InFixed = true;
				// FixedUpdate is sent here to every live behaviour, including ones whose Start has
				// not run yet (for example, a behaviour added during the previous frame's Update),
				// whereas Unity runs Start before a behaviour's first FixedUpdate.
				foreach (var mb in Live()) Call(mb, "FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				ResumeCoroutines(c => c.m_Wait is WaitForFixedUpdate);
				s_InFixed = false;
			}
			foreach (var mb in Live()) if (!mb.m_Started) StartBehaviour(mb);
			foreach (var mb in Live()) if (mb.m_Started) Call(mb, "Update");
			ResumeCoroutines(Ready);
			for (int n = s_Context.Queue.Count; n > 0 && s_Context.Queue.TryDequeue(out var t); n--)
			{
				try { t.d(t.s); } catch (Exception e) { Debug.LogException(e); }
			}
			foreach (var a in Components<Animator>()) if (a.enabled) a.Tick();
			foreach (var mb in Live()) if (mb.m_Started) Call(mb, "LateUpdate");
			ResumeCoroutines(c => c.m_Wait is WaitForEndOfFrame);
			ProcessDestroyQueue();
		}

		static void RunNextFrameActions()
		{
			var due = s_NextFrame.Where(x => x.frame <= Time.frameCount).ToList();
			s_NextFrame.RemoveAll(x => x.frame <= Time.frameCount);
			foreach (var d in due)
			{
				try { d.action(); } catch (Exception e) { Debug.LogException(e); }
			}
		}
		/// <summary>Runs an action at the start of the next frame (asynchronous loads complete this way).</summary>
		public static void NextFrame(Action action) => s_NextFrame.Add((Time.frameCount + 1, action));

		static IEnumerable<MonoBehaviour> Live()
		{
			var list = s_Behaviours.Where(mb => !mb.m_Destroyed && mb.m_Awoken && mb.enabled && mb.gameObject.activeInHierarchy).ToList();
			list.Sort((a, b) => Order(a.GetType()).CompareTo(Order(b.GetType())));
			return list;
		}
		static readonly Dictionary<Type, int> s_Order = new Dictionary<Type, int>();
		static int Order(Type t)
		{
			if (!s_Order.TryGetValue(t, out var o))
				s_Order[t] = o = t.GetCustomAttribute<DefaultExecutionOrder>(true)?.order ?? 0;
			return o;
		}

		static void StartBehaviour(MonoBehaviour mb)
		{
			mb.m_Started = true;
			var m = FindMethod(mb.GetType(), "Start");
			if (m == null) return;
			try
			{
				var r = m.Invoke(mb, null);
				if (r is IEnumerator e) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static MethodInfo FindMethod(Type t, string name, Type arg = null)
		{
			if (s_Methods.TryGetValue((t, name + arg), out var m)) return m;
			for (var x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(ScriptableObject); x = x.BaseType)
			{
				m = x.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, arg == null ? Type.EmptyTypes : new[] { arg }, null);
				if (m != null) break;
			}
			return s_Methods[(t, name + arg)] = m;
		}
		/// <summary>Calls the life-cycle or message method of that name (taking one argument of type argType when given).</summary>
		internal static void Call(Object target, string name, object arg = null, Type argType = null)
		{
			var m = FindMethod(target.GetType(), name, argType);
			if (m == null) return;
			try { m.Invoke(target, argType == null ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		// ---------- registry and life cycle ----------
		internal static void Register(GameObject go) { if (!s_Objects.Contains(go)) s_Objects.Add(go); }
		internal static IEnumerable<GameObject> AllObjects() => s_Objects.Where(g => !g.m_Destroyed).ToList();
		/// <summary>The components of a type on the active objects.</summary>
		internal static List<T> Components<T>() where T : Component
		{
			var list = new List<T>();
			foreach (var go in s_Objects)
				if (!go.m_Destroyed && go.activeInHierarchy)
					foreach (var c in go.m_Components) if (c is T t && !c.m_Destroyed) list.Add(t);
			return list;
		}
		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			foreach (var go in s_Objects.ToList())
			{
				if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.m_Components.ToList())
					if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void ComponentAdded(Component c)
		{
			if (!(c is MonoBehaviour mb)) return;
			s_Behaviours.Add(mb);
			if (s_Suspend > 0 || !s_Objects.Contains(c.gameObject)) return;
			if (mb.gameObject.activeInHierarchy) Wake(mb);
		}
		static void Wake(MonoBehaviour mb)
		{
			if (mb.m_Destroyed) return;
			if (!mb.m_Awoken) { mb.m_Awoken = true; Call(mb, "Awake"); }
			if (mb.enabled && !mb.m_OnEnabled && mb.gameObject.activeInHierarchy && !mb.m_Destroyed) { mb.m_OnEnabled = true; Call(mb, "OnEnable"); }
		}
		static void Sleep(MonoBehaviour mb)
		{
			if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Call(mb, "OnDisable"); }
		}
		internal static void ActiveChanged(GameObject go, bool active)
		{
			if (!s_Objects.Contains(go) || s_Suspend > 0) return;
			foreach (var g in go.Walk(true).ToList())
			{
				if (active && !g.activeInHierarchy) continue;
				foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToList())
				{
					if (active) Wake(mb);
					else { Sleep(mb); StopAllCoroutines(mb); }
				}
			}
		}
		internal static void EnabledChanged(MonoBehaviour mb, bool enabled)
		{
			if (!mb.m_Awoken || !mb.gameObject.activeInHierarchy || s_Suspend > 0) return;
			if (enabled) Wake(mb); else Sleep(mb);
		}
		/// <summary>Wakes every component of a tree that was built with the life cycle held back.</summary>
		internal static void WakeTree(GameObject root)
		{
			foreach (var g in root.Walk(false).ToList())
				foreach (var mb in g.m_Components.OfType<MonoBehaviour>().ToList())
					if (g.activeInHierarchy) Wake(mb);
		}
		internal static void Suspend() => s_Suspend++;
		internal static void Resume() => s_Suspend--;

		internal static void DontDestroyOnLoad(Object target)
		{
			var go = target is Component c ? c.gameObject : target as GameObject;
			if (go == null) return;
			go.transform.root.gameObject.m_Scene = SceneManager.DontDestroyScene;
		}

		// ---------- destruction ----------
		internal static void Destroy(Object obj, float t)
		{
			if (obj is null) return;
			s_DestroyQueue.Add((obj, Time.time + t));
		}
		static void ProcessDestroyQueue()
		{
			var due = s_DestroyQueue.Where(x => x.time <= Time.time + 1e-5f).ToList();
			s_DestroyQueue.RemoveAll(x => x.time <= Time.time + 1e-5f);
			foreach (var d in due) DestroyNow(d.obj);
		}
		internal static void DestroyNow(Object obj) => DestroyNow(obj, true);
		/// <summary>
		/// A Transform passed here on its own is left in place without any message, whereas Unity
		/// refuses to destroy a Transform component and logs an error.
		/// </summary>
		static void DestroyNow(Object obj, bool callbacks)
		{
			if (obj is null || obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				foreach (var child in go.transform.m_Children.ToList()) DestroyNow(child.gameObject, callbacks);
				foreach (var c in go.m_Components.ToList()) DestroyComponent(c, callbacks);
				go.transform.m_Parent?.m_Children.Remove(go.transform);
				go.m_Destroyed = true;
				go.transform.m_Destroyed = true;
				s_Objects.Remove(go);
			}
			else if (obj is Transform) { }
			else if (obj is Component comp) { DestroyComponent(comp, callbacks); comp.gameObject?.m_Components.Remove(comp); }
			else obj.m_Destroyed = true;
		}
		static void DestroyComponent(Component c, bool callbacks)
		{
			if (c is Transform) return;
			if (c is MonoBehaviour mb)
			{
				StopAllCoroutines(mb);
				if (callbacks)
				{
					Sleep(mb);
					if (mb.m_Awoken) Call(mb, "OnDestroy");
				}
				s_Behaviours.Remove(mb);
			}
			c.m_Destroyed = true;
		}

		/// <summary>Destroys the objects of a scene (on unload).</summary>
		internal static void DestroyScene(Scene scene)
		{
			foreach (var go in s_Objects.Where(g => g.transform.parent == null && g.m_Scene.handle == scene.handle).ToList())
				DestroyNow(go);
		}
		internal static IEnumerable<GameObject> RootsOf(Scene scene) => s_Objects.Where(g => !g.m_Destroyed && g.transform.parent == null && g.m_Scene.handle == scene.handle).ToList();

		// ---------- coroutines ----------
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = owner, m_Root = routine, m_Name = routine.GetType().Name };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Resume(co);
			return co;
		}
		internal static void StopCoroutine(MonoBehaviour owner, Coroutine co) { if (co != null) Finish(co); }
		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (var co in s_Coroutines.Where(c => c.m_Owner == owner && c.m_Root == routine).ToList()) Finish(co);
		}
		internal static void StopCoroutine(MonoBehaviour owner, string name)
		{
			foreach (var co in s_Coroutines.Where(c => c.m_Owner == owner && c.m_Name != null && (c.m_Name.Contains("<" + name + ">") || c.m_Name == name)).ToList()) Finish(co);
		}
		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (var co in s_Coroutines.Where(c => c.m_Owner == owner).ToList()) Finish(co);
		}
		static void Finish(Coroutine co) { co.m_Done = true; s_Coroutines.Remove(co); }

		static bool Ready(Coroutine c)
		{
			switch (c.m_Wait)
			{
				case int frame: return Time.frameCount > frame;
				case float until: return Time.time >= until - 1e-5f;
				case Coroutine other: return other.m_Done;
				case AsyncOperation op: return op.isDone;
				case WaitForEndOfFrame _: return false;
				case WaitForFixedUpdate _: return false;
				default: return true;
			}
		}
		static void ResumeCoroutines(Func<Coroutine, bool> ready)
		{
			foreach (var co in s_Coroutines.ToList())
				if (!co.m_Done && s_Coroutines.Contains(co) && ready(co)) Resume(co);
		}
		static void Resume(Coroutine co)
		{
			try
			{
				while (!co.m_Done)
				{
					var top = co.m_Stack.Peek();
					if (!top.MoveNext())
					{
						co.m_Stack.Pop();
						if (co.m_Stack.Count == 0) { Finish(co); return; }
						continue;
					}
					var cur = top.Current;
					switch (cur)
					{
						case null: co.m_Wait = Time.frameCount; return;
						case WaitForSeconds w: co.m_Wait = Time.time + w.m_Seconds; return;
						case Coroutine other: co.m_Wait = other; if (other.m_Done) continue; return;
						case AsyncOperation op: co.m_Wait = op; if (op.isDone) continue; return;
						case WaitForEndOfFrame _: case WaitForFixedUpdate _: co.m_Wait = cur; return;
						case IEnumerator nested: co.m_Stack.Push(nested); continue;
						default: co.m_Wait = Time.frameCount; return;
					}
				}
			}
			catch (Exception e)
			{
				Finish(co);
				Debug.LogException(e);
			}
		}

		// ---------- cloning ----------
		internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation)
		{
			if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is Component comp)
			{
				var cloneGo = (GameObject)Clone(comp.gameObject, parent, position, rotation);
				int idx = comp.gameObject.m_Components.IndexOf(comp);
				return cloneGo.m_Components[idx];
			}
			if (!(original is GameObject src))
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				// Every instance field except the engine's internal ones is copied, serialized or
				// not. Referenced lists, arrays and class instances are shared with the original
				// rather than duplicated, whereas Unity's Instantiate of such an asset copies only
				// its serialized data.
				CopyFields(original, copy, new Dictionary<Object, Object>(), true);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			Suspend();
			GameObject root;
			try
			{
				root = CloneTree(src, map);
				foreach (var kv in map.ToList())
					if (kv.Key is Component sc && !(sc is Transform)) CopyFields(sc, kv.Value, map, false);
				root.name = src.name + "(Clone)";
				root.m_Scene = SceneManager.GetActiveScene();
				if (parent != null) root.transform.SetParent(parent, false);
				if (position.HasValue) root.transform.position = position.Value;
				if (rotation.HasValue) root.transform.rotation = rotation.Value;
			}
			finally { Resume(); }
			WakeTree(root);
			return root;
		}
		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, src.transform is RectTransform);
			go.m_ActiveSelf = src.m_ActiveSelf; go.tag = src.tag; go.layer = src.layer;
			Register(go);
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			if (src.transform is RectTransform srt && go.transform is RectTransform drt)
			{
				drt.anchoredPosition = srt.anchoredPosition; drt.sizeDelta = srt.sizeDelta; drt.anchorMin = srt.anchorMin;
				drt.anchorMax = srt.anchorMax; drt.pivot = srt.pivot; drt.offsetMin = srt.offsetMin; drt.offsetMax = srt.offsetMax;
			}
			foreach (var c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var nc = go.AddComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
				map[c] = nc;
			}
			foreach (var child in src.transform.m_Children)
			{
				var cc = CloneTree(child.gameObject, map);
				cc.transform.m_Parent = go.transform;
				go.transform.m_Children.Add(cc.transform);
			}
			return go;
		}

		static readonly string[] s_InternalFields = { "m_GameObject", "m_Destroyed", "m_Awoken", "m_Started", "m_OnEnabled", "m_Id", "m_Enabled" };
		internal static bool IsSerialized(FieldInfo f, bool engineType)
		{
			if (f.IsStatic || f.IsLiteral || f.IsInitOnly && !engineType || s_InternalFields.Contains(f.Name)) return false;
			if (f.IsDefined(typeof(NonSerializedAttribute))) return false;
			if (engineType) return true;
			return f.IsPublic || f.IsDefined(typeof(SerializeField)) || f.IsDefined(typeof(SerializeReference));
		}
		internal static IEnumerable<FieldInfo> Fields(Type t)
		{
			for (var x = t; x != null && x != typeof(object); x = x.BaseType)
				foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					yield return f;
		}
		static readonly string[] s_EngineNamespaces = { "UnityEngine", "TMPro", "Cinemachine", "Unity.", "AmazingAssets", "AOT" };
		internal static bool IsEngineType(Type t) => t.Assembly == typeof(Engine).Assembly && t.Namespace != null && s_EngineNamespaces.Any(n => t.Namespace.StartsWith(n));
		static void CopyFields(object from, object to, Dictionary<Object, Object> map, bool all)
		{
			foreach (var f in Fields(from.GetType()))
			{
				bool engine = IsEngineType(f.DeclaringType);
				if (!all && !IsSerialized(f, engine)) continue;
				if (all && (f.IsStatic || s_InternalFields.Contains(f.Name))) continue;
				f.SetValue(to, engine || all ? Remap(f.GetValue(from), map) : DeepCopy(f.GetValue(from), map, 0));
			}
		}
		static object Remap(object v, Dictionary<Object, Object> map) => v is Object o && map.TryGetValue(o, out var n) ? n : v;
		static object DeepCopy(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || depth > 10) return v;
			if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(DeepCopy(a.GetValue(i), map, depth + 1), i);
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) nl.Add(DeepCopy(e, map, depth + 1));
				return nl;
			}
			if (t.IsDefined(typeof(SerializableAttribute)) && !typeof(Delegate).IsAssignableFrom(t) && !IsEngineType(t) && t.Namespace?.StartsWith("System") != true)
			{
				object copy;
				try { copy = Activator.CreateInstance(t, true); } catch { return v; }
				foreach (var f in Fields(t))
					if (!f.IsStatic) f.SetValue(copy, DeepCopy(f.GetValue(v), map, depth + 1));
				return copy;
			}
			return v;
		}

		// ---------- placeholders for serialized references ----------
		/// <summary>Gives each null serialized reference of a component loaded from a scene or prefab a blank placeholder.</summary>
		internal static void FillPlaceholders(Component c, int depth)
		{
			// Null GameObject, Component and asset fields get a new child object or a blank asset
			// here, where Unity leaves an unassigned reference null. String, array, list and
			// serializable class fields get empty values, as in Unity.
			if (depth <= 0 || c is Transform || IsEngineType(c.GetType())) return;
			foreach (var f in Fields(c.GetType()))
			{
				if (!IsSerialized(f, false) || f.GetValue(c) != null) continue;
				var ft = f.FieldType;
				try
				{
					if (ft == typeof(string)) f.SetValue(c, "");
					else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
					else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(ft))
						f.SetValue(c, Activator.CreateInstance(ft, true));
					else if (ft == typeof(GameObject))
						f.SetValue(c, MakeChild(c, f.Name, null, depth));
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)
						f.SetValue(c, MakeChild(c, f.Name, ft, depth));
					else if (typeof(Object).IsAssignableFrom(ft) && !ft.IsAbstract && !typeof(Component).IsAssignableFrom(ft))
						f.SetValue(c, BlankAsset(ft, f.Name));
				}
				catch (Exception e) { Debug.LogWarning($"placeholder {c.GetType().Name}.{f.Name}: {e.Message}"); }
			}
		}
		static object MakeChild(Component owner, string name, Type type, int depth)
		{
			bool ui = owner.transform is RectTransform || (type != null && IsUiType(type));
			var go = new GameObject(name, ui);
			if (s_Objects.Contains(owner.gameObject)) Register(go);
			go.transform.m_Parent = owner.transform;
			owner.transform.m_Children.Add(go.transform);
			if (type == null) return go;
			var comp = go.AddComponent(type);
			FillPlaceholders(comp, depth - 1);
			return comp;
		}
		internal static bool IsUiType(Type t) => t == typeof(RectTransform) || (t.Namespace != null && (t.Namespace.StartsWith("UnityEngine.UI") || t.Namespace.StartsWith("TMPro")));
		/// <summary>A blank asset of the asked type.</summary>
		public static Object BlankAsset(Type t, string name, string json = null)
		{
			var o = (Object)Activator.CreateInstance(t, true);
			o.name = name;
			if (json != null) JsonUtility.FromJsonOverwrite(json, o);
			if (o is ScriptableObject) { Call(o, "Awake"); Call(o, "OnEnable"); }
			return o;
		}
	}
}
