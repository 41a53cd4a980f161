// Stand-in for the USnd sound library: labels from its settings tables, clips linked to labels, play/stop instances with their status, category volumes held; nothing is heard.
// A settings table (the bytes of a TextAsset) is UTF-8 JSON: {"labels":[{"name":..,"category":..,"clips":[..],"loop":false,"volume":1}],
// "categories":[{"name":..,"volume":1}],"master":{"volume":1}}; any of the three keys may be left out.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace USnd
{
	public static partial class AudioDefine
	{
		public const int INSTANCE_ID_ERROR = -1;

		/// <summary>None (the default) is not playing; Ready waits for its delay; Play sounds.</summary>
		public enum INSTANCE_STATUS
		{
			None = 0,
			Ready,
			Play,
		}
	}

	/// <summary>3D sound settings (distance roll-off) for Play3D.</summary>
	public partial class Audio3DSettings : ScriptableObject
	{
		public float minDistance = 1f;
		public float maxDistance = 500f;
	}

	public static partial class AudioManager
	{
		public partial class Label
		{
			public string name, category = "";
			public string[] clips = new string[0];
			public bool loop;
			public float volume = 1f;
			public AudioClip linked;
		}
		public partial class Instance
		{
			public int id;
			public Label label;
			public GameObject target;
			public float startAt, endAt = float.PositiveInfinity;
		}

		static readonly Dictionary<string, Label> s_Labels = new Dictionary<string, Label>();
		static readonly Dictionary<string, float> s_CategoryVolume = new Dictionary<string, float>();
		static readonly Dictionary<string, AudioClip> s_Clips = new Dictionary<string, AudioClip>();
		static readonly Dictionary<int, Instance> s_Instances = new Dictionary<int, Instance>();
		static int s_NextId = 1;

		public static bool IsInitialized { get; private set; }
		public static float MasterVolume { get; set; } = 1f;
		public static Audio3DSettings Settings3D { get; private set; }
		static float Now => Time.unscaledTime;

		public static void Initialize()
		{
			s_Labels.Clear(); s_CategoryVolume.Clear(); s_Clips.Clear(); s_Instances.Clear();
			IsInitialized = true;
		}

		/// <summary>Reads one settings table (master, category or label settings). False when the bytes are not such a table.</summary>
		public static bool LoadBinaryTable(byte[] bytes)
		{
			if (bytes == null || bytes.Length == 0) return false;
			try
			{
				using var doc = JsonDocument.Parse(Encoding.UTF8.GetString(bytes));
				var root = doc.RootElement;
				if (root.ValueKind != JsonValueKind.Object) return false;
				bool any = false;
				if (root.TryGetProperty("master", out var m) && m.TryGetProperty("volume", out var mv)) { MasterVolume = mv.GetSingle(); any = true; }
				if (root.TryGetProperty("categories", out var cats))
					foreach (var c in cats.EnumerateArray()) { s_CategoryVolume[c.GetProperty("name").GetString()] = c.TryGetProperty("volume", out var v) ? v.GetSingle() : 1f; any = true; }
				if (root.TryGetProperty("labels", out var labels))
					foreach (var l in labels.EnumerateArray())
					{
						var label = new Label
						{
							name = l.GetProperty("name").GetString(),
							category = l.TryGetProperty("category", out var c) ? c.GetString() : "",
							clips = l.TryGetProperty("clips", out var cl) ? cl.EnumerateArray().Select(e => e.GetString()).ToArray() : new string[0],
							loop = l.TryGetProperty("loop", out var lp) && lp.GetBoolean(),
							volume = l.TryGetProperty("volume", out var v) ? v.GetSingle() : 1f,
						};
						s_Labels[label.name] = label;
						any = true;
					}
				return any;
			}
			catch (Exception) { return false; }
		}

		public static void SetAudio3DSettings(Audio3DSettings settings) => Settings3D = settings;

		public static string[] GetLabelNameList() => s_Labels.Keys.ToArray();
		public static string[] GetAudioClipNames(string label) => s_Labels.TryGetValue(label, out var l) ? l.clips.ToArray() : new string[0];
		public static string GetAudioClipName(string label) => s_Labels.TryGetValue(label, out var l) && l.clips.Length > 0 ? l.clips[0] : null;

		// ---- clips ----
		public static void AddAudioClip(AudioClip clip) { if (clip != null) s_Clips[clip.name] = clip; }
		public static void AddAudioClip(IEnumerable<AudioClip> clips) { foreach (var c in clips) AddAudioClip(c); }
		public static void RemoveAudioClip(string name)
		{
			if (!s_Clips.Remove(name, out var clip)) return;
			foreach (var l in s_Labels.Values.Where(l => l.linked == clip)) l.linked = null;
		}
		/// <summary>Links each label to its first added clip.</summary>
		public static void SetAudioClipToLabelAll()
		{
			foreach (var l in s_Labels.Values)
				foreach (var n in l.clips)
					if (s_Clips.TryGetValue(n, out var c)) { l.linked = c; break; }
		}
		public static void UnsetAudioClipToLabel(string label) { if (s_Labels.TryGetValue(label, out var l)) l.linked = null; }

		// ---- playing ----
		/// <summary>Starts the label's clip; INSTANCE_ID_ERROR when the label is unknown or has no clip.</summary>
		public static int Play(string label, float delay = 0f) => Start(label, null, delay);
		public static int Play2D(string label) => Start(label, null, 0f);
		public static int Play3D(string label, GameObject target) => Start(label, target, 0f);

		static int Start(string name, GameObject target, float delay)
		{
			if (!IsInitialized || name == null || !s_Labels.TryGetValue(name, out var l) || l.linked == null) return AudioDefine.INSTANCE_ID_ERROR;
			var i = new Instance { id = s_NextId++, label = l, target = target, startAt = Now + Math.Max(delay, 0f) };
			if (!l.loop) i.endAt = i.startAt + l.linked.length;
			s_Instances[i.id] = i;
			return i.id;
		}

		public static AudioDefine.INSTANCE_STATUS GetInstanceStatus(int id)
		{
			if (!s_Instances.TryGetValue(id, out var i)) return AudioDefine.INSTANCE_STATUS.None;
			float now = Now;
			if (now >= i.endAt) { s_Instances.Remove(id); return AudioDefine.INSTANCE_STATUS.None; }
			return now < i.startAt ? AudioDefine.INSTANCE_STATUS.Ready : AudioDefine.INSTANCE_STATUS.Play;
		}

		/// <summary>Stops an instance; with a fade time (> 0) it ends when the fade has run.</summary>
		public static void Stop(int id, float fadeTime = -1f)
		{
			if (!s_Instances.TryGetValue(id, out var i)) return;
			if (fadeTime > 0f) i.endAt = Math.Min(i.endAt, Now + fadeTime);
			else s_Instances.Remove(id);
		}
		public static void StopLabel(string label, float fadeTime = -1f) => StopWhere(i => i.label.name == label, fadeTime);
		public static void StopCategory(string category, float fadeTime = -1f) => StopWhere(i => i.label.category == category, fadeTime);
		public static void StopAll(float fadeTime = -1f) => StopWhere(i => true, fadeTime);
		static void StopWhere(Func<Instance, bool> match, float fadeTime)
		{
			foreach (var id in s_Instances.Values.Where(match).Select(i => i.id).ToList()) Stop(id, fadeTime);
		}

		/// <summary>Instances not yet ended.</summary>
		public static IEnumerable<Instance> Playing => s_Instances.Keys.ToList().Where(id => GetInstanceStatus(id) != AudioDefine.INSTANCE_STATUS.None).Select(id => s_Instances[id]);

		// ---- volumes ----
		public static void SetCategoryVolume(string category, float volume) => s_CategoryVolume[category] = volume;
		public static float GetCategoryVolume(string category) => s_CategoryVolume.TryGetValue(category, out var v) ? v : 1f;
	}
}
