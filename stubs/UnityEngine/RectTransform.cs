// Stand-in for Unity's UnityEngine.RectTransform: anchors, pivot, sizeDelta and anchoredPosition; rect computed from the parent's rect.
namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		[SerializeField] Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
		[SerializeField] Vector2 m_SizeDelta = new Vector2(100f, 100f), m_AnchoredPosition;
		[SerializeField] float m_PosZ;

		internal RectTransform() { }

		Rect ParentRect { get { return m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); } }

		public Rect rect
		{
			get
			{
				var size = Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}
		public Vector2 anchorMin { get { return m_AnchorMin; } set { if (m_AnchorMin != value) { m_AnchorMin = value; Changed(); } } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { if (m_AnchorMax != value) { m_AnchorMax = value; Changed(); } } }
		public Vector2 pivot { get { return m_Pivot; } set { if (m_Pivot != value) { m_Pivot = value; Changed(); } } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { if (m_SizeDelta != value) { m_SizeDelta = value; Changed(); } } }
		public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }

		Vector2 AnchorReference
		{
			get
			{
				var pr = ParentRect;
				return pr.min + Vector2.Scale(pr.size, m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot));
			}
		}
		public override Vector3 localPosition
		{
			get { var p = AnchorReference + m_AnchoredPosition; return new Vector3(p.x, p.y, m_PosZ); }
			set { m_AnchoredPosition = (Vector2)value - AnchorReference; m_PosZ = value.z; }
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			int i = (int)axis;
			var sd = m_SizeDelta;
			sd[i] = size - ParentRect.size[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
			sizeDelta = sd;
		}

		internal override void OnParentChanged() { Changed(); }
		void Changed()
		{
			if (m_GameObject == null || !m_GameObject.activeInHierarchy) return;
			foreach (var c in m_GameObject.m_Components.ToArray()) if (c is Behaviour b && b.m_EnabledCalled) b.Message("OnRectTransformDimensionsChange");
			foreach (var child in m_Children.ToArray()) if (child is RectTransform rt) rt.Changed();
		}
	}
}
