// Stand-in for Unity's UnityEngine.Canvas: ForceUpdateCanvases rebuilds the meshes of graphics marked dirty.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public static void ForceUpdateCanvases()
		{
			UnityEngine.UI.Graphic.RebuildDirty();
		}
	}
}
