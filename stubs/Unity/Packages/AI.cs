// Stand-in of UnityEngine.AI: off-mesh link data as the navigation returns it (no navigation mesh is built).
namespace UnityEngine.AI
{
	public sealed partial class OffMeshLink : Behaviour
	{
		public bool activated { get; set; } = true;
	}
	public partial struct OffMeshLinkData
	{
		public bool valid { get; internal set; }
		public bool activated { get; internal set; }
		public Vector3 startPos { get; internal set; }
		public OffMeshLink offMeshLink { get; internal set; }
	}
}
