// Stand-in of UnityEngine.AI: off-mesh link data as the navigation returns it, and the path query that the CPU players call.
// No navigation mesh is built: a path runs straight from its start to its target (no link, nothing to go around).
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
	public sealed partial class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
	}
	public static partial class NavMesh
	{
		public const int AllAreas = -1;
		/// <summary>The path's corners are its start and its target.</summary>
		public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
		{
			path.corners = new[] { sourcePosition, targetPosition };
			return true;
		}
	}
}
