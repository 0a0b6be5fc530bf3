// Stand-in for Unity's UnityEngine.Material (nothing is rendered).
namespace UnityEngine
{
	public class Material : Object
	{
	}
}
