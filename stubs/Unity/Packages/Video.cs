// Stand-in of UnityEngine.Video: VideoPlayer keeps its settings and play state; a clip plays for its length in game time, then loopPointReached fires (no frames are decoded).
using System;

namespace UnityEngine.Video
{
	public enum VideoSource { VideoClip, Url }
	public enum VideoAspectRatio { NoScaling, FitVertically, FitHorizontally, FitInside, FitOutside, Stretch }
	public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }
	public enum VideoRenderMode { CameraFarPlane, CameraNearPlane, RenderTexture, MaterialOverride, APIOnly }

	public sealed partial class VideoClip : Object
	{
		public double length { get; set; }
		public ulong frameCount { get; set; }
		public double frameRate { get; set; } = 30.0;
		public uint width { get; set; }
		public uint height { get; set; }
	}

	public sealed partial class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);
		public delegate void ErrorEventHandler(VideoPlayer source, string message);
		public event EventHandler prepareCompleted, loopPointReached, started, seekCompleted;
		public event ErrorEventHandler errorReceived;

		public VideoSource source { get; set; }
		public VideoClip clip { get => m_Clip; set { m_Clip = value; Reset(); } }
		VideoClip m_Clip;
		public bool playOnAwake { get; set; } = true;
		public bool waitForFirstFrame { get; set; } = true;
		public bool isLooping { get; set; }
		public bool skipOnDrop { get; set; } = true;
		public float playbackSpeed { get; set; } = 1f;
		public VideoAspectRatio aspectRatio { get; set; } = VideoAspectRatio.FitHorizontally;
		public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.AudioSource;
		public VideoRenderMode renderMode { get; set; } = VideoRenderMode.RenderTexture;
		public RenderTexture targetTexture { get; set; }
		public Texture texture => isPrepared ? targetTexture : null;
		public bool isPrepared { get; private set; }
		public bool isPlaying { get; private set; }
		public bool isPaused => isPrepared && !isPlaying && m_Time > 0;
		public double length => m_Clip != null ? m_Clip.length : 0.0;
		public ulong frameCount => m_Clip != null ? m_Clip.frameCount : 0;
		public float frameRate => m_Clip != null ? (float)m_Clip.frameRate : 0f;
		public long frame { get => (long)(m_Time * frameRate); set => time = frameRate > 0 ? value / frameRate : 0; }
		/// <summary>
		/// Clamps to zero and raises seekCompleted at once inside the setter; Unity's VideoPlayer
		/// seeks asynchronously and raises it when the seek ends.
		/// </summary>
		public double time { get => m_Time; set { m_Time = Math.Max(0, value); seekCompleted?.Invoke(this); } }
		double m_Time;
		int m_Ticket;
		bool m_Preparing;

		void Reset() { Stop(); isPrepared = false; }

		/// <summary>Prepares on the next frame.</summary>
		public void Prepare()
		{
			if (isPrepared || m_Preparing) return;
			m_Preparing = true;
			int ticket = m_Ticket;
			Engine.NextFrame(() =>
			{
				if (ticket != m_Ticket || this == null) return;
				m_Preparing = false;
				if (source == VideoSource.VideoClip && m_Clip == null) { errorReceived?.Invoke(this, "No clip"); return; }
				isPrepared = true;
				prepareCompleted?.Invoke(this);
				if (m_PlayWhenPrepared) Begin();
			});
		}
		bool m_PlayWhenPrepared;
		public void Play()
		{
			if (isPlaying) return;
			if (!isPrepared) { m_PlayWhenPrepared = true; Prepare(); return; }
			Begin();
		}
		void Begin()
		{
			m_PlayWhenPrepared = false;
			isPlaying = true;
			started?.Invoke(this);
			int ticket = ++m_Ticket;
			Engine.NextFrame(() => Tick(ticket));
		}
		/// <summary>Advances the play time by each frame's game time; at the end fires loopPointReached and loops or stops.</summary>
		void Tick(int ticket)
		{
			if (ticket != m_Ticket || !isPlaying || this == null) return;
			if (isActiveAndEnabled) m_Time += Time.deltaTime * playbackSpeed;
			if (m_Time >= length)
			{
				m_Time = isLooping ? (length > 0 ? m_Time % length : 0) : length;
				if (!isLooping) isPlaying = false;
				loopPointReached?.Invoke(this);
				if (!isPlaying || ticket != m_Ticket) return;
			}
			Engine.NextFrame(() => Tick(ticket));
		}
		public void Pause() { if (!isPrepared) Prepare(); isPlaying = false; m_PlayWhenPrepared = false; m_Ticket++; }
		public void Stop() { isPlaying = false; m_PlayWhenPrepared = false; m_Preparing = false; m_Time = 0; m_Ticket++; isPrepared = false; }
	}
}
