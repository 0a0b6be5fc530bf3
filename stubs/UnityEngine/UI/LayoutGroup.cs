// Stand-in for Unity's UnityEngine.UI.LayoutGroup: padding only (children are not arranged headless).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour
	{
		[SerializeField] RectOffset m_Padding;

		public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
	}
}
