// Stand-in of the Unity engine's animation side: Animator with real parameters, current state and normalized time (game time, evaluated
// each frame before LateUpdate), clips with their events, controllers with their exit-time transitions and state machine behaviours that hear their states' enter, update and exit.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

	[Serializable]
	public partial class AnimatorControllerParameter
	{
		public string name = "";
		public AnimatorControllerParameterType type = AnimatorControllerParameterType.Float;
		public float defaultFloat;
		public int defaultInt;
		public bool defaultBool;
		public int nameHash => Animator.StringToHash(name);
	}

	public partial struct AnimatorStateInfo
	{
		internal string m_Name, m_Layer;
		public int fullPathHash => Animator.StringToHash(m_Layer + "." + m_Name);
		public int shortNameHash => Animator.StringToHash(m_Name?.Substring(m_Name.LastIndexOf('.') + 1));
		public int nameHash => fullPathHash;
		public float normalizedTime { get; internal set; }
		public float length { get; internal set; }
		public float speed { get; internal set; }
		public float speedMultiplier { get; internal set; }
		public bool loop { get; internal set; }
		public bool IsName(string name) { int h = Animator.StringToHash(name); return m_Name != null && (h == fullPathHash || h == shortNameHash); }
	}
	public partial struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
		public float weight { get; internal set; }
	}

	public partial class Motion : Object { public bool isLooping { get; set; } }
	public partial class AnimationClip : Motion
	{
		public float length = 1f;
		public float frameRate = 60f;
		public bool loop;
		public WrapMode wrapMode { get; set; }
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
		public bool empty => length <= 0f;
		public void AddEvent(AnimationEvent evt) => events = events.Append(evt).ToArray();
	}
	/// <summary>A clip's event: at its time the animator calls functionName on the MonoBehaviours of its object (with the event, if the method takes a parameter).</summary>
	public partial class AnimationEvent
	{
		public float time { get; set; }
		public string functionName { get; set; }
	}

	/// <summary>An animator controller asset; its data (Assets/ JSON) may list the parameters, the states and the clips.</summary>
	public partial class RuntimeAnimatorController : Object
	{
		public AnimatorControllerParameter[] parameters = new AnimatorControllerParameter[0];
		/// <summary>State names of the base layer; the first is the default state. A trigger named as a state enters it.</summary>
		public string[] states = new string[0];
		public AnimationClip[] clips = new AnimationClip[0];
		/// <summary>State machine behaviours on states, as "State=TypeName" (one behaviour on each named state).</summary>
		public string[] behaviours = new string[0];
		/// <summary>The states' exit-time transitions, as "State=Next": at the end of its clip the state goes on to Next.</summary>
		public string[] exits = new string[0];
		public virtual AnimationClip[] animationClips => clips;
		internal AnimationClip FindClip(string state) => animationClips.FirstOrDefault(c => c != null && c.name == state);
	}
	public partial class AnimatorOverrideController : RuntimeAnimatorController
	{
		readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();
		public AnimatorOverrideController() { }
		public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public AnimationClip this[string name] { get => m_Overrides.TryGetValue(name, out var c) ? c : null; set => m_Overrides[name] = value; }
		public AnimationClip this[AnimationClip clip] { get => this[clip.name]; set => this[clip.name] = value; }
		public override AnimationClip[] animationClips => (runtimeAnimatorController?.animationClips ?? clips).Select(c => c != null && this[c.name] != null ? this[c.name] : c).ToArray();
	}

	public abstract partial class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public partial class Avatar : Object { public bool isValid => true; public bool isHuman { get; set; } }

	/// <summary>
	/// Animator: parameters by name hash; Play/CrossFade set the current state of a layer, whose normalized time advances with
	/// game time (unscaled time in UnscaledTime mode) times speed over the state's clip length (1 s without a clip).
	/// A trigger holds until reset, or until the controller names a state after it, which it then enters.
	/// </summary>
	public partial class Animator : Behaviour
	{
		static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
		static readonly uint[] s_Crc = Enumerable.Range(0, 256).Select(n => { uint c = (uint)n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; return c; }).ToArray();
		public static int StringToHash(string name)
		{
			name ??= "";
			uint crc = 0xFFFFFFFFu;
			foreach (var b in System.Text.Encoding.UTF8.GetBytes(name)) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
			int h = (int)~crc;
			lock (s_Names) s_Names[h] = name;
			return h;
		}
		static string NameOf(int hash) { lock (s_Names) return s_Names.TryGetValue(hash, out var n) ? n : null; }

		class Param { public string name; public AnimatorControllerParameterType type; public float f; public int i; public bool b; }
		class Layer { public string name; public float weight = 1f; public string state; public float time; public string next; }

		[NonSerialized] Dictionary<int, Param> m_Params;
		[NonSerialized] List<Layer> m_Layers;
		[NonSerialized] List<(string state, StateMachineBehaviour b)> m_Behaviours;
		[NonSerialized] float m_LastTime = float.NaN;
		RuntimeAnimatorController m_Controller;

		public RuntimeAnimatorController runtimeAnimatorController { get => m_Controller; set { m_Controller = value; m_Params = null; m_Layers = null; m_Behaviours = null; } }
		public Avatar avatar { get; set; }
		public float speed { get; set; } = 1f;
		public AnimatorUpdateMode updateMode { get; set; }
		public bool isInitialized => m_Controller != null;
		public bool isHuman => avatar != null && avatar.isHuman;
		/// <summary>
		/// deltaPosition is always zero in this stub, so there is no root motion, unlike Unity,
		/// which gives how far root motion moved the object in the last evaluated frame.
		/// </summary>
		public Vector3 deltaPosition => Vector3.zero;

		Dictionary<int, Param> Params
		{
			get
			{
				if (m_Params != null) return m_Params;
				m_Params = new Dictionary<int, Param>();
				foreach (var p in m_Controller?.parameters ?? new AnimatorControllerParameter[0])
					m_Params[StringToHash(p.name)] = new Param { name = p.name, type = p.type, f = p.defaultFloat, i = p.defaultInt, b = p.defaultBool };
				return m_Params;
			}
		}
		List<Layer> Layers => m_Layers ??= new List<Layer> { new Layer { name = "Base Layer", state = m_Controller?.states?.FirstOrDefault() } };

		public AnimatorControllerParameter[] parameters => Params.Values.Select(p => new AnimatorControllerParameter { name = p.name ?? "", type = p.type, defaultFloat = p.f, defaultInt = p.i, defaultBool = p.b }).ToArray();

		Param Get(int id, AnimatorControllerParameterType type)
		{
			// Setting a parameter that the controller does not define creates it here with the
			// requested type, unlike Unity, which logs that the parameter does not exist and
			// ignores the call.
			if (!Params.TryGetValue(id, out var p)) Params[id] = p = new Param { name = NameOf(id), type = type };
			return p;
		}
		public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
		public void SetFloat(string name, float value, float dampTime, float deltaTime) => SetFloat(StringToHash(name), value, dampTime, deltaTime);
		public void SetFloat(int id, float value) => Get(id, AnimatorControllerParameterType.Float).f = value;
		public void SetFloat(int id, float value, float dampTime, float deltaTime)
		{
			var p = Get(id, AnimatorControllerParameterType.Float);
			p.f = dampTime <= 0f ? value : Mathf.Lerp(p.f, value, Mathf.Clamp01(deltaTime / dampTime));
		}
		public float GetFloat(string name) => GetFloat(StringToHash(name));
		public float GetFloat(int id) => Params.TryGetValue(id, out var p) ? p.f : 0f;
		public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
		public void SetInteger(int id, int value) => Get(id, AnimatorControllerParameterType.Int).i = value;
		public int GetInteger(string name) => GetInteger(StringToHash(name));
		public int GetInteger(int id) => Params.TryGetValue(id, out var p) ? p.i : 0;
		public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
		public void SetBool(int id, bool value) => Get(id, AnimatorControllerParameterType.Bool).b = value;
		public bool GetBool(string name) => GetBool(StringToHash(name));
		public bool GetBool(int id) { Sync(); return Params.TryGetValue(id, out var p) && p.b; }
		public void SetTrigger(string name) => SetTrigger(StringToHash(name));
		public void SetTrigger(int id) => Get(id, AnimatorControllerParameterType.Trigger).b = true;
		public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
		public void ResetTrigger(int id) => Get(id, AnimatorControllerParameterType.Trigger).b = false;
		/// <summary>
		/// Always false in this stub, which has no parameter curves, unlike Unity, which returns
		/// true for a parameter driven by a curve in the playing clip.
		/// </summary>
		public bool IsParameterControlledByCurve(string name) => false;
		public bool IsParameterControlledByCurve(int id) => false;

		/// <summary>
		/// Only the base layer exists in this stub, so any other name gives -1 and any other index
		/// throws, unlike Unity, which has every layer of the controller.
		/// </summary>
		public int GetLayerIndex(string layerName) => Layers.FindIndex(l => l.name == layerName);
		public void SetLayerWeight(int layerIndex, float weight) => Layers[layerIndex].weight = weight;

		float Now => updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;
		/// <summary>Advances the states by the game time gone since the last look and lets pending triggers enter their states.</summary>
		void Sync()
		{
			float now = Now;
			if (float.IsNaN(m_LastTime)) m_LastTime = now;
			if (now != m_LastTime)
			{
				float dt = isActiveAndEnabled ? now - m_LastTime : 0f;
				m_LastTime = now;
				Advance(dt);
			}
		}
		internal void Tick() => Sync();
		void Advance(float dt)
		{
			for (int i = 0; i < Layers.Count; i++)
			{
				var l = Layers[i];
				l.time += dt * speed;
				if (l.state != null) Fire(l.state, l.time - dt * speed, l.time);
				if (l.state != null) foreach (var b in On(l.state)) b.OnStateUpdate(this, Info(l), i);
				if (l.state != null && l.time >= Length(l.state) && m_Controller?.exits.FirstOrDefault(e => e.StartsWith(l.state + "=")) is string x) Enter(i, x.Substring(l.state.Length + 1), 0f);
			}
			var states = m_Controller?.states;
			if (states == null || states.Length == 0) return;
			foreach (var p in Params.Values.ToList())
				if (p.type == AnimatorControllerParameterType.Trigger && p.b && p.name != null && states.FirstOrDefault(st => st == p.name || st.EndsWith("." + p.name)) is string state)
				{
					p.b = false;
					Enter(0, state, 0f);
				}
		}
		/// <summary>Calls the events of the state's clip whose time the state passed from a to b (once each loop of a looping clip).</summary>
		void Fire(string state, float a, float b)
		{
			var clip = m_Controller?.FindClip(state);
			if (clip == null || b <= a) return;
			foreach (var e in clip.events)
			{
				int n = clip.loop || clip.isLooping ? Mathf.FloorToInt((b - e.time) / clip.length) - Mathf.FloorToInt((a - e.time) / clip.length) : a < e.time && e.time <= b ? 1 : 0;
				for (; n > 0; n--)
					foreach (var mb in GetComponents<MonoBehaviour>())
						if (mb.GetType().GetMethod(e.functionName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic) is System.Reflection.MethodInfo m)
						{
							// The AnimationEvent itself is passed whatever type the method's
							// parameter has, unlike Unity, which passes the event's float, int,
							// string or object parameter to match the method's parameter type.
							try { m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { e }); }
							catch (System.Reflection.TargetInvocationException x) { Debug.LogException(x.InnerException); }
						}
			}
		}
		/// <summary>Evaluates the animator by deltaTime seconds now.</summary>
		public void Update(float deltaTime) { Sync(); Advance(deltaTime); }
		public void Rebind() { m_Params = null; m_Layers = null; }

		float Length(string state) => m_Controller?.FindClip(state)?.length is float f && f > 0 ? f : 1f;
		void Enter(int layer, string state, float normalizedTime)
		{
			var l = Layers[layer < 0 ? 0 : layer];
			var old = l.state;
			if (old != null) foreach (var b in On(old)) b.OnStateExit(this, Info(l), layer);
			l.state = state;
			l.time = normalizedTime * Length(state) ;
			foreach (var b in On(state)) b.OnStateEnter(this, Info(l), layer);
		}
		string StateName(string stateName, int layer)
		{
			var l = Layers[layer < 0 ? 0 : layer];
			return stateName.StartsWith(l.name + ".") ? stateName.Substring(l.name.Length + 1) : stateName;
		}
		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => PlayState(StateName(stateName, layer), layer, normalizedTime);
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => PlayState(StateName(NameOf(stateNameHash) ?? stateNameHash.ToString(), layer), layer, normalizedTime);
		void PlayState(string state, int layer, float normalizedTime)
		{
			Sync();
			var l = Layers[layer < 0 ? 0 : layer];
			if (float.IsNegativeInfinity(normalizedTime)) { if (l.state == state) return; normalizedTime = 0f; }
			// Any name is entered here, even one the controller does not list, unlike Unity, which
			// logs that the state could not be found and leaves the layer where it was.
			Enter(layer, state, normalizedTime);
		}
		public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = float.NegativeInfinity) => Play(stateName, layer, float.IsNegativeInfinity(fixedTime) ? fixedTime : fixedTime / Length(StateName(stateName, layer)));
		public void PlayInFixedTime(int stateNameHash, int layer = -1, float fixedTime = float.NegativeInfinity) => PlayInFixedTime(NameOf(stateNameHash) ?? stateNameHash.ToString(), layer, fixedTime);
		/// <summary>
		/// CrossFade ignores the transition duration and switches at once, as Play does, unlike
		/// Unity, which blends across that duration; so IsInTransition stays false and the
		/// next-state queries below stay empty.
		/// </summary>
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Play(stateName, layer, normalizedTimeOffset);
		public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity) => Play(stateHashName, layer, normalizedTimeOffset);
		public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => PlayInFixedTime(stateName, layer, fixedTimeOffset);
		public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) => PlayInFixedTime(stateHashName, layer, fixedTimeOffset);

		AnimatorStateInfo Info(Layer l)
		{
			if (l.state == null) return new AnimatorStateInfo { m_Layer = l.name, length = 1f, speed = speed, speedMultiplier = 1f };
			var clip = m_Controller?.FindClip(l.state);
			float len = Length(l.state);
			return new AnimatorStateInfo { m_Name = l.state, m_Layer = l.name, normalizedTime = l.time / len, length = len, speed = speed, speedMultiplier = 1f, loop = clip != null && (clip.loop || clip.isLooping) };
		}
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { Sync(); var l = Layers[layerIndex]; var i = Info(l); if (l.state == null) i.normalizedTime = l.time; return i; }
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
		public bool IsInTransition(int layerIndex) => false;
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			var l = Layers[layerIndex];
			var clip = l.state != null ? m_Controller?.FindClip(l.state) : null;
			return clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip, weight = 1f } };
		}
		public void GetCurrentAnimatorClipInfo(int layerIndex, List<AnimatorClipInfo> clips) { clips.Clear(); clips.AddRange(GetCurrentAnimatorClipInfo(layerIndex)); }
		public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
		public void GetNextAnimatorClipInfo(int layerIndex, List<AnimatorClipInfo> clips) => clips.Clear();
		public int GetNextAnimatorClipInfoCount(int layerIndex) => 0;

		/// <summary>This animator's own copies of the controller's behaviours with their states (null: every state).</summary>
		List<(string state, StateMachineBehaviour b)> Behaviours => m_Behaviours ??= (m_Controller?.behaviours ?? new string[0]).Select(e => e.Split('='))
			.Select(e => (e[0], (StateMachineBehaviour)ScriptableObject.CreateInstance(Engine.FindType(e[1], typeof(StateMachineBehaviour))))).ToList();
		StateMachineBehaviour[] On(string state) => Behaviours.Where(x => x.state == null || x.state == state).Select(x => x.b).ToArray();
		/// <summary>The state machine behaviour of the type; one that the controller does not place is made on first ask and hears every state.</summary>
		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			var b = Behaviours.Select(x => x.b).OfType<T>().FirstOrDefault();
			// When no behaviour of type T exists, this stub creates one that hears every state,
			// unlike Unity, which returns null; GetBehaviours therefore never returns an empty
			// array here.
			if (b == null) Behaviours.Add((null, b = ScriptableObject.CreateInstance<T>()));
			return b;
		}
		public T[] GetBehaviours<T>() where T : StateMachineBehaviour { GetBehaviour<T>(); return Behaviours.Select(x => x.b).OfType<T>().ToArray(); }
	}

	public enum PlayMode { StopSameLayer, StopAll = 4 }
	public partial class AnimationState
	{
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; } = 1f;
		public bool enabled { get; set; }
		public WrapMode wrapMode { get; set; }
		public float length => clip != null ? clip.length : 0f;
		public float normalizedTime { get => length > 0 ? time / length : 0f; set => time = value * length; }
	}
	/// <summary>Legacy Animation: plays its clips by name; a clip plays for its length in game time.</summary>
	public partial class Animation : Behaviour, System.Collections.IEnumerable
	{
		[NonSerialized] Dictionary<string, AnimationState> m_States;
		[NonSerialized] AnimationState m_Playing;
		[NonSerialized] float m_Start;
		public AnimationClip clip { get; set; }
		public WrapMode wrapMode { get; set; }
		Dictionary<string, AnimationState> States
		{
			get
			{
				if (m_States != null) return m_States;
				m_States = new Dictionary<string, AnimationState>();
				if (clip != null) AddClip(clip, clip.name);
				return m_States;
			}
		}
		public AnimationState this[string name] => States.TryGetValue(name, out var s) ? s : null;
		public void AddClip(AnimationClip c, string newName) => States[newName] = new AnimationState { clip = c, name = newName };
		public bool Play() => clip != null && Play(clip.name);
		public bool Play(PlayMode mode) => Play();
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			if (!States.TryGetValue(animation, out var s)) return false;
			m_Playing = s; s.enabled = true; s.time = 0f; m_Start = Time.time;
			return true;
		}
		/// <summary>
		/// Legacy CrossFade here plays the clip at once and ignores fadeLength, unlike Unity, which
		/// fades the clip's weight in over that time.
		/// </summary>
		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) => Play(animation, mode);
		public void Stop() { if (m_Playing != null) m_Playing.enabled = false; m_Playing = null; }
		public void Stop(string name) { if (m_Playing?.name == name) Stop(); }
		public bool isPlaying => m_Playing != null && (m_Playing.wrapMode == WrapMode.Loop || clip?.wrapMode == WrapMode.Loop || m_Playing.clip?.loop == true || (Time.time - m_Start) * m_Playing.speed < m_Playing.length);
		public bool IsPlaying(string name) => isPlaying && m_Playing.name == name;
		public System.Collections.IEnumerator GetEnumerator() => States.Values.GetEnumerator();
	}

	[Serializable]
	public partial struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}
	/// <summary>A curve of keys evaluated with cubic Hermite segments between keys, as the engine does.</summary>
	[Serializable]
	public partial class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
		public int length => keys.Length;
		public Keyframe this[int index] => keys[index];
		public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
		/// <summary>
		/// A key at a time that is already taken is added again here, unlike Unity, which adds
		/// nothing and returns -1.
		/// </summary>
		public int AddKey(Keyframe key) { var l = keys.ToList(); l.Add(key); keys = l.OrderBy(k => k.time).ToArray(); return Array.IndexOf(keys, key); }
		public float Evaluate(float time)
		{
			if (keys.Length == 0) return 0f;
			if (time <= keys[0].time) return keys[0].value;
			if (time >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
			int i = 0; while (keys[i + 1].time < time) i++;
			var a = keys[i]; var b = keys[i + 1];
			float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * a.outTangent * dt + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * b.inTangent * dt;
		}
		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float s = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0, s), new Keyframe(timeEnd, valueEnd, s, 0));
		}
		public static AnimationCurve Constant(float timeStart, float timeEnd, float value) => new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
	}
}
