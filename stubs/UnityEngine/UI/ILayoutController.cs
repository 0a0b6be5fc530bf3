// Stand-in for Unity's UnityEngine.UI layout controller interfaces (no layout pass runs headless).
namespace UnityEngine.UI
{
	public interface ILayoutController
	{
		void SetLayoutHorizontal();

		void SetLayoutVertical();
	}

	public interface ILayoutSelfController : ILayoutController
	{
	}
}
