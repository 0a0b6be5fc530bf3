// Stand-in for the TextMeshPro plug-in (namespace TMPro): the app only imports the namespace and uses
// none of its types, so this internal class is here only to make the namespace exist.
namespace TMPro
{
	internal static class NamespaceAnchor
	{
	}
}
