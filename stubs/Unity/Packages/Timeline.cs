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
}

namespace UnityEngine.Timeline
{
	public interface IMarker { double time { get; set; } }
	public abstract partial class Marker : ScriptableObject, IMarker
	{
		[SerializeField] double m_Time;
		public double time { get => m_Time; set => m_Time = value; }
	}
}
