// Stand-in for Unity's UnityEngine.UI.MaskableGraphic (no masking headless).
namespace UnityEngine.UI
{
	public abstract class MaskableGraphic : Graphic
	{
	}
}
