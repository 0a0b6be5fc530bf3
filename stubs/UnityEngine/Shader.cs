// Stand-in for Unity's UnityEngine.Shader: a name only.
namespace UnityEngine
{
	public sealed class Shader : Object
	{
	}
}
