// Stand-in for Unity's UnityEngine.SystemInfo.
namespace UnityEngine
{
	public sealed class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
	}
}
