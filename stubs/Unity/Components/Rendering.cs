// Stand-in of the Unity engine's rendering components: they hold the state that code sets and reads and draw nothing.
namespace UnityEngine
{
	public partial class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public Material material { get; set; }
		public Material sharedMaterial { get => material; set => material = value; }
		public Material[] materials { get; set; } = new Material[0];
		public Material[] sharedMaterials { get => materials; set => materials = value; }
	}
	public partial class MeshRenderer : Renderer { }
	public partial class MeshFilter : Component { public Mesh mesh { get; set; } public Mesh sharedMesh { get => mesh; set => mesh = value; } }
	public partial class Mesh : Object { }
	public partial class Material : Object
	{
		public Material() { }
		public Material(Material source) { color = source?.color ?? Color.white; }
		public Color color { get; set; } = Color.white;
	}
}
