// Stand-in for Unity's UnityEngine.UI.HorizontalOrVerticalLayoutGroup: the child sizing flags.
namespace UnityEngine.UI
{
	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] bool m_ChildForceExpandWidth = true;
		[SerializeField] bool m_ChildForceExpandHeight = true;
		[SerializeField] bool m_ChildControlWidth = true;
		[SerializeField] bool m_ChildControlHeight = true;

		/// <summary>
		/// Setters only store the flag; Unity's also mark the layout for rebuild.
		/// </summary>
		public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }

		public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }

		public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }

		public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }
	}
}
