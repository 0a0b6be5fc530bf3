// Stand-in for Unity's UnityEngine.Camera (passed through; nothing is rendered).
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
	}
}
