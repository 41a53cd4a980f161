// Stand-in of the render pipeline's volume framework (UnityEngine.Rendering): a Volume holds its profile and weights; nothing is rendered.
namespace UnityEngine.Rendering
{
	public partial class VolumeProfile : ScriptableObject { public bool isDirty { get; set; } }
	public partial class Volume : MonoBehaviour
	{
		VolumeProfile m_Profile;
		public VolumeProfile sharedProfile { get; set; }
		/// <summary>The volume's own profile: its shared profile until one is set.</summary>
		public VolumeProfile profile { get => m_Profile ?? sharedProfile; set => m_Profile = value; }
		public float priority { get; set; }
		public float weight { get; set; } = 1f;
	}
}
