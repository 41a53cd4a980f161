// Stand-in of UnityEngine.AI: off-mesh link data as the navigation returns it (no navigation mesh is built).
namespace UnityEngine.AI
{
	public enum OffMeshLinkType { LinkTypeManual, LinkTypeDropDown, LinkTypeJumpAcross }
	public sealed partial class OffMeshLink : Behaviour
	{
		public Transform startTransform { get; set; }
		public Transform endTransform { get; set; }
		public bool activated { get; set; } = true;
		public bool biDirectional { get; set; } = true;
		public float costOverride { get; set; } = -1f;
	}
	public partial struct OffMeshLinkData
	{
		public bool valid { get; internal set; }
		public bool activated { get; internal set; }
		public OffMeshLinkType linkType { get; internal set; }
		public Vector3 startPos { get; internal set; }
		public Vector3 endPos { get; internal set; }
		public OffMeshLink offMeshLink { get; internal set; }
	}
}
