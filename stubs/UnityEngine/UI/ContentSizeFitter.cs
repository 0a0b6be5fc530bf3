// Stand-in for Unity's UnityEngine.UI.ContentSizeFitter (no layout pass runs headless).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ContentSizeFitter : UIBehaviour
	{
	}
}
