// Stand-in for Unity's UnityEngine.UI.LayoutElement: the sizes a layout would read (-1 = not set).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		[SerializeField] float m_MinHeight = -1f;
		[SerializeField] float m_PreferredWidth = -1f;
		[SerializeField] float m_PreferredHeight = -1f;
		[SerializeField] float m_FlexibleWidth = -1f;

		/// <summary>
		/// Setters only store values; Unity's also mark the layout dirty.
		/// </summary>
		public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }

		public virtual float preferredWidth { get { return m_PreferredWidth; } set { m_PreferredWidth = value; } }

		public virtual float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }

		public virtual float flexibleWidth { get { return m_FlexibleWidth; } set { m_FlexibleWidth = value; } }
	}
}
