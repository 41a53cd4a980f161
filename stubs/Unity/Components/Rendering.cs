// Stand-in of the Unity engine's rendering side (renderers, materials, shaders, textures, sprites, meshes, cameras, lights, particles, render and lightmap settings): they hold the state that code sets and reads and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;

namespace UnityEngine
{
	public partial class Renderer : Component
	{
		Material[] m_Materials;
		public bool enabled { get; set; } = true;
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public Material[] sharedMaterials { get => (m_Materials ?? new Material[0]).ToArray(); set => m_Materials = value?.ToArray() ?? new Material[0]; }
		public Material sharedMaterial { get => sharedMaterials.FirstOrDefault(); set { var a = sharedMaterials.ToArray(); if (a.Length == 0) a = new[] { value }; else a[0] = value; m_Materials = a; } }
		/// <summary>The renderer's own material copies, made on first use as the engine does.</summary>
		public Material[] materials
		{
			get { if (!m_Own) { m_Own = true; m_Materials = sharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray(); } return sharedMaterials; }
			set { m_Own = true; sharedMaterials = value; }
		}
		public Material material { get => materials.FirstOrDefault(); set { m_Own = true; sharedMaterial = value; } }
		[NonSerialized] bool m_Own;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int lightmapIndex { get; set; } = -1;
		public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}
	public partial class MeshRenderer : Renderer { }
	public partial class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
	}
	public partial class MeshFilter : Component { public Mesh mesh { get; set; } public Mesh sharedMesh { get => mesh; set => mesh = value; } }

	public partial class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0]; }
	}

	public partial class Shader : Object
	{
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		/// <summary>Property ids: the same name always gives the same id.</summary>
		public static int PropertyToID(string name) { lock (s_Ids) { if (!s_Ids.TryGetValue(name, out var id)) s_Ids[name] = id = s_Ids.Count + 1; return id; } }
		public static Shader Find(string name) { lock (s_Shaders) { if (!s_Shaders.TryGetValue(name, out var s)) s_Shaders[name] = s = new Shader { name = name }; return s; } }
		public static void EnableKeyword(string keyword) => s_Global.Add(keyword);
		public static void DisableKeyword(string keyword) => s_Global.Remove(keyword);
		public static bool IsKeywordEnabled(string keyword) => s_Global.Contains(keyword);
		static readonly HashSet<string> s_Global = new HashSet<string>();
		public static void SetGlobalFloat(string name, float value) => s_GlobalValues[PropertyToID(name)] = value;
		public static void SetGlobalFloat(int id, float value) => s_GlobalValues[id] = value;
		static readonly Dictionary<int, object> s_GlobalValues = new Dictionary<int, object>();
		public int renderQueue { get; set; } = 2000;
	}

	/// <summary>Holds property values by id, keywords, shader and render queue (in immutable sets, so a copy made by Instantiate goes its own way).</summary>
	public partial class Material : Object
	{
		ImmutableDictionary<int, object> m_Values = ImmutableDictionary<int, object>.Empty;
		ImmutableHashSet<string> m_Keys = ImmutableHashSet<string>.Empty;
		ImmutableDictionary<int, object> m_Props => m_Values;
		void Set(int id, object value) => m_Values = m_Values.SetItem(id, value);
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			if (source == null) return;
			name = source.name; shader = source.shader; m_Queue = source.m_Queue;
			m_Values = source.m_Values; m_Keys = source.m_Keys;
		}
		public Shader shader { get; set; }
		int m_Queue = -1;
		public int renderQueue { get => m_Queue >= 0 ? m_Queue : shader?.renderQueue ?? 2000; set => m_Queue = value; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		T Get<T>(int id, T def) => m_Props.TryGetValue(id, out var v) && v is T t ? t : def;
		public bool HasProperty(string name) => m_Props.ContainsKey(Shader.PropertyToID(name));
		public bool HasProperty(int id) => m_Props.ContainsKey(id);
		public void SetFloat(string name, float value) => Set(Shader.PropertyToID(name), value);
		public void SetFloat(int id, float value) => Set(id, value);
		public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
		public float GetFloat(int id) => m_Props.TryGetValue(id, out var v) ? v is int i ? i : v is float f ? f : 0f : 0f;
		public void SetInt(string name, int value) => Set(Shader.PropertyToID(name), value);
		public void SetInt(int id, int value) => Set(id, value);
		public int GetInt(string name) => GetInt(Shader.PropertyToID(name));
		public int GetInt(int id) => m_Props.TryGetValue(id, out var v) ? v is float f ? (int)f : v is int i ? i : 0 : 0;
		public void SetInteger(int id, int value) => SetInt(id, value);
		public int GetInteger(int id) => GetInt(id);
		public void SetColor(string name, Color value) => Set(Shader.PropertyToID(name), value);
		public void SetColor(int id, Color value) => Set(id, value);
		public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
		public Color GetColor(int id) => m_Props.TryGetValue(id, out var v) ? v is Color c ? c : v is Vector4 w ? new Color(w.x, w.y, w.z, w.w) : Color.white : Color.white;
		public void SetVector(string name, Vector4 value) => Set(Shader.PropertyToID(name), value);
		public void SetVector(int id, Vector4 value) => Set(id, value);
		public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
		public Vector4 GetVector(int id) => m_Props.TryGetValue(id, out var v) ? v is Vector4 w ? w : v is Color c ? new Vector4(c.r, c.g, c.b, c.a) : Vector4.zero : Vector4.zero;
		public void SetTexture(string name, Texture value) => Set(Shader.PropertyToID(name), value);
		public void SetTexture(int id, Texture value) => Set(id, value);
		public Texture GetTexture(string name) => Get<Texture>(Shader.PropertyToID(name), null);
		public Texture GetTexture(int id) => Get<Texture>(id, null);
		public void EnableKeyword(string keyword) => m_Keys = m_Keys.Add(keyword);
		public void DisableKeyword(string keyword) => m_Keys = m_Keys.Remove(keyword);
		public bool IsKeywordEnabled(string keyword) => m_Keys.Contains(keyword);
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBAHalf = 17, RGBAFloat = 20, BC7 = 25 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, Default = 7, RHalf = 15, RFloat = 14, ARGBFloat = 11, R8 = 16 }
	public enum RenderTextureReadWrite { Default, Linear, sRGB }

	public partial class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}
	/// <summary>Holds its pixels.</summary>
	public partial class Texture2D : Texture
	{
		[NonSerialized] Color[] m_Pixels = new Color[0];
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Reinitialize(width, height, textureFormat, mipChain); }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
		public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap) { this.width = width; this.height = height; this.format = format; m_Pixels = new Color[Math.Max(0, width * height)]; return true; }
		public bool Reinitialize(int width, int height) => Reinitialize(width, height, format, false);
		public bool Resize(int width, int height) => Reinitialize(width, height);
		static Texture2D Solid(Color c, string n) { var t = new Texture2D(4, 4) { name = n }; t.SetPixels(Enumerable.Repeat(c, 16).ToArray()); return t; }
		public static Texture2D blackTexture => Solid(Color.black, "black");
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
		public void SetPixels(Color[] colors) { if (colors.Length == m_Pixels.Length) Array.Copy(colors, m_Pixels, colors.Length); }
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }
	}
	public partial class Cubemap : Texture { }
	public partial class RenderTexture : Texture
	{
		static readonly List<RenderTexture> s_Pool = new List<RenderTexture>();
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; this.depth = depth; this.format = format; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) : this(width, height, depth, format) { }
		RenderTexture() { }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		bool m_Created;
		public bool Create() => m_Created = true;
		public void Release() => m_Created = false;
		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			lock (s_Pool)
			{
				var rt = s_Pool.FirstOrDefault(r => r.width == width && r.height == height && r.depth == depthBuffer && r.format == format);
				if (rt != null) { s_Pool.Remove(rt); return rt; }
			}
			return new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer" };
		}
		public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) lock (s_Pool) if (!s_Pool.Contains(temp)) s_Pool.Add(temp); }
	}

	public enum SpriteMeshType { FullRect, Tight }
	public partial class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Vector4 border { get; private set; }
		public Bounds bounds => new Bounds(new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
		/// <param name="pivot">relative to the rect (0..1), kept in pixels as the engine does</param>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default)
			=> new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, border = border, name = texture?.name ?? "" };
	}

	/// <summary>A camera: holds its settings and maps points with a perspective (or orthographic) projection over the screen size.</summary>
	public partial class Camera : Behaviour
	{
		static readonly List<Camera> s_All = new List<Camera>();
		public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
		public static Camera current => main;
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }
		public int targetDisplay { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public int pixelWidth => targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width);
		public int pixelHeight => targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height);
		public Rect pixelRect { get => new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); set => rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		public float aspect { get => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; set { } }
		public void Render() { }
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			var p = transform.InverseTransformPoint(position);
			if (orthographic) return new Vector3(p.x / (orthographicSize * 2 * aspect) + 0.5f, p.y / (orthographicSize * 2) + 0.5f, p.z);
			float h = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * 2f;
			float z = Mathf.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
			return new Vector3(p.x / (z * h * aspect) + 0.5f, p.y / (z * h) + 0.5f, p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { var v = WorldToViewportPoint(position); return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z); }
	}

	public enum LightType { Spot, Directional, Point, Area = 3, Rectangle = 3, Disc = 4 }
	public partial class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float range { get; set; } = 10f;
		public int cullingMask { get; set; } = -1;
	}

	public partial class LightmapData
	{
		public Texture2D lightmapColor { get; set; }
		public Texture2D lightmapDir { get; set; }
		public Texture2D shadowMask { get; set; }
	}
	public static partial class LightmapSettings
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
	}
	public static partial class RenderSettings
	{
		public static Light sun { get; set; }
		public static Material skybox { get; set; }
		public static Rendering.DefaultReflectionMode defaultReflectionMode { get; set; }
		public static Texture customReflection { get; set; }
	}

	public static partial class Graphics
	{
		/// <summary>Copies the source's size into the destination; no pixels are drawn.</summary>
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
		public static void Blit(Texture source, Material mat, int pass = -1) { }
	}

	/// <summary>A display output; the first is active.</summary>
	public partial class Display
	{
		public static Display[] displays { get; } = { new Display { active = true } };
		public static Display main => displays[0];
		public bool active { get; private set; }
		public bool requiresBlitToBackbuffer => false;
		public bool requiresSrgbBlitToBackbuffer => false;
		public int renderingWidth => Screen.width;
		public int renderingHeight => Screen.height;
		public int systemWidth => Screen.width;
		public int systemHeight => Screen.height;
		public void Activate() => active = true;
		public void Activate(int width, int height, int refreshRate) => active = true;
	}

	public static partial class ColorUtility
	{
		static byte B(float v) => (byte)Mathf.Clamp(Mathf.RoundToInt(v * 255f), 0, 255);
		public static string ToHtmlStringRGBA(Color color) => $"{B(color.r):X2}{B(color.g):X2}{B(color.b):X2}{B(color.a):X2}";
	}

	public static partial class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
	}

	/// <summary>A particle system: Play/Stop/Pause/Clear set its play state; it plays for its duration (looping ones until stopped) and emits no particles.</summary>
	public partial class ParticleSystem : Component
	{
		public partial struct MainModule
		{
			internal ParticleSystem m_PS;
			public float duration { get => m_PS.m_Duration; set => m_PS.m_Duration = value; }
			public bool loop { get => m_PS.m_Loop; set => m_PS.m_Loop = value; }
			public bool playOnAwake { get => m_PS.m_PlayOnAwake; set => m_PS.m_PlayOnAwake = value; }
		}
		public partial struct EmissionModule
		{
			internal ParticleSystem m_PS;
			public bool enabled { get => m_PS.m_EmissionEnabled; set => m_PS.m_EmissionEnabled = value; }
			public MinMaxCurve rateOverDistance { get => m_PS.m_RateOverDistance; set => m_PS.m_RateOverDistance = value; }
		}
		public partial struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode { get; set; }
			public float constant { get; set; }
			public float constantMin { get; set; }
			public float constantMax { get; set; }
			public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; this.constant = constant; constantMin = constantMax = constant; }
			public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constant = max; constantMin = min; constantMax = max; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
			public float Evaluate(float time) => mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(constantMin, constantMax, 0.5f) : constant;
		}

		internal float m_Duration = 5f, m_SimSpeed = 1f;
		internal bool m_Loop = true, m_PlayOnAwake = true, m_Unscaled, m_EmissionEnabled = true;
		internal MinMaxCurve m_StartLifetime = 5f, m_StartDelay = 0f, m_RateOverDistance = 0f;
		[NonSerialized] bool m_Playing, m_Paused, m_Emitting, m_Started;
		[NonSerialized] float m_Begin, m_PausedAt;

		public MainModule main => new MainModule { m_PS = this };
		public EmissionModule emission => new EmissionModule { m_PS = this };
		float Now => m_Unscaled ? Time.unscaledTime : Time.time;
		void AutoPlay() { if (!m_Started) { m_Started = true; if (m_PlayOnAwake && gameObject.activeInHierarchy) Begin(); } }
		void Begin() { m_Playing = true; m_Emitting = true; m_Paused = false; m_Begin = Now; }
		float Elapsed => ((m_Paused ? m_PausedAt : Now) - m_Begin) * m_SimSpeed;
		bool Alive
		{
			get
			{
				AutoPlay();
				if (!m_Playing) return false;
				if (!m_Loop && Elapsed >= m_Duration + m_StartDelay.constant + m_StartLifetime.constant) m_Playing = m_Emitting = false;
				return m_Playing;
			}
		}
		IEnumerable<ParticleSystem> Tree(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		public bool isPlaying => Alive && !m_Paused;
		public bool isPaused => Alive && m_Paused;
		public float time { get => Alive ? (m_Loop ? Elapsed % Mathf.Max(m_Duration, 1e-4f) : Mathf.Min(Elapsed, m_Duration)) : 0f; set => m_Begin = Now - value / Mathf.Max(m_SimSpeed, 1e-4f); }
		public void Play() => Play(true);
		public void Play(bool withChildren) { foreach (var p in Tree(withChildren)) { p.m_Started = true; if (p.m_Paused) { p.m_Begin += p.Now - p.m_PausedAt; p.m_Paused = false; p.m_Playing = true; } else if (!p.Alive) p.Begin(); } }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) { foreach (var p in Tree(withChildren)) { p.m_Started = true; p.m_Playing = false; p.m_Emitting = false; p.m_Paused = false; } }
		public void Pause() => Pause(true);
		public void Pause(bool withChildren) { foreach (var p in Tree(withChildren)) if (p.Alive && !p.m_Paused) { p.m_Paused = true; p.m_PausedAt = p.Now; } }
		public void Clear() => Clear(true);
		public void Clear(bool withChildren) { }
		public bool IsAlive() => IsAlive(true);
		public bool IsAlive(bool withChildren) => Tree(withChildren).Any(p => p.Alive);
		public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true) { foreach (var p in Tree(withChildren)) { if (restart || !p.Alive) p.Begin(); p.m_Paused = true; p.m_PausedAt = p.m_Begin + t / Mathf.Max(p.m_SimSpeed, 1e-4f); } }
	}
	public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
}

namespace UnityEngine.Rendering
{
	public enum DefaultReflectionMode { Skybox, Custom }
}
