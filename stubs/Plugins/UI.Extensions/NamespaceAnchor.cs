// Stand-in for the Unity UI Extensions plug-in (UnityEngine.UI.Extensions and .Tweens): the app only
// imports the namespaces and uses none of their types, so these internal classes are here only to make
// the namespaces exist.
namespace UnityEngine.UI.Extensions
{
	internal static class NamespaceAnchor
	{
	}
}

namespace UnityEngine.UI.Extensions.Tweens
{
	internal static class NamespaceAnchor
	{
	}
}
