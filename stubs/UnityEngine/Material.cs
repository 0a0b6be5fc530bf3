// Stand-in for Unity's UnityEngine.Material (nothing is rendered).
namespace UnityEngine
{
	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }

		public Shader shader { get; set; }
	}
}
