// Stand-in of the Unity engine's math types: Bounds (an axis-aligned box).
using System;

namespace UnityEngine
{
	[Serializable]
	public partial struct Bounds : IEquatable<Bounds>
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }

		public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;

		public bool Contains(Vector3 point)
		{
			Vector3 lo = min, hi = max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
		}

		public static bool operator ==(Bounds lhs, Bounds rhs) => lhs.center == rhs.center && lhs.extents == rhs.extents;
		public static bool operator !=(Bounds lhs, Bounds rhs) => !(lhs == rhs);

		public override bool Equals(object other) => other is Bounds b && Equals(b);
		public bool Equals(Bounds other) => center.Equals(other.center) && extents.Equals(other.extents);
		public override int GetHashCode() => center.GetHashCode() ^ (extents.GetHashCode() << 2);
		public override string ToString() => $"Center: {center}, Extents: {extents}";
	}
}
