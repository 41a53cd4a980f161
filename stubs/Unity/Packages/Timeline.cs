// Stand-in of UnityEngine.Playables and UnityEngine.Timeline: notifications, receivers and markers that code declares (no timeline is played).
using System;

namespace UnityEngine.Playables
{
	public interface INotification { PropertyName id { get; } }
	public interface INotificationReceiver { void OnNotify(Playable origin, INotification notification, object context); }
	public partial struct Playable : IEquatable<Playable>
	{
		public static Playable Null => default;
		public bool IsValid() => false;
		public bool Equals(Playable other) => true;
	}
	public enum PlayState { Paused, Playing }
	public enum DirectorWrapMode { Hold, Loop, None }
	public abstract partial class PlayableAsset : ScriptableObject { public virtual double duration => 0.0; }
}

namespace UnityEngine.Timeline
{
	public interface IMarker { double time { get; set; } }
	public abstract partial class Marker : ScriptableObject, IMarker
	{
		[SerializeField] double m_Time;
		public double time { get => m_Time; set => m_Time = value; }
		public virtual void OnInitialize(TrackAsset aPent) { }
	}
	public abstract partial class TrackAsset : Playables.PlayableAsset { }
}
