// Stand-in for Unity's UnityEngine.Assertions.Assert (the app only aliases it).
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
