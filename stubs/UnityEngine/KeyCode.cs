// Stand-in for Unity's UnityEngine.KeyCode (the keys the app names, with Unity's values).
namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Escape = 27
	}
}
