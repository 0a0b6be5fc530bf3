// Stand-in for Unity's UnityEngine.UI.ScrollRect: normalized scroll positions; a left-button drag or a scroll moves the content within its view.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
	{
		[SerializeField] RectTransform m_Content;
		[SerializeField] bool m_Horizontal = true;
		[SerializeField] bool m_Vertical = true;
		[SerializeField] float m_ScrollSensitivity = 1f;
		[System.NonSerialized] Vector2 m_NormalizedPosition;
		[System.NonSerialized] bool m_Dragging;

		public RectTransform content { get { return m_Content; } set { m_Content = value; } }

		public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }

		public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

		public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }

		public float horizontalNormalizedPosition { get { return m_NormalizedPosition.x; } set { m_NormalizedPosition.x = value; } }

		public float verticalNormalizedPosition { get { return m_NormalizedPosition.y; } set { m_NormalizedPosition.y = value; } }

		public virtual void OnInitializePotentialDrag(PointerEventData eventData)
		{
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			m_Dragging = eventData.button == PointerEventData.InputButton.Left && IsActive();
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (m_Dragging && eventData.button == PointerEventData.InputButton.Left && IsActive())
			{
				MoveContent(eventData.delta);
			}
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button == PointerEventData.InputButton.Left)
			{
				m_Dragging = false;
			}
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (IsActive())
			{
				MoveContent(new Vector2(data.scrollDelta.x, -data.scrollDelta.y) * m_ScrollSensitivity);
			}
		}

		void MoveContent(Vector2 offset)
		{
			if (m_Content == null)
			{
				return;
			}
			Vector2 hidden = m_Content.rect.size - ((RectTransform)transform).rect.size;
			if (m_Horizontal && hidden.x > 0f)
			{
				m_NormalizedPosition.x = Mathf.Clamp01(m_NormalizedPosition.x - offset.x / hidden.x);
			}
			if (m_Vertical && hidden.y > 0f)
			{
				m_NormalizedPosition.y = Mathf.Clamp01(m_NormalizedPosition.y - offset.y / hidden.y);
			}
		}
	}
}
