// Stand-in for Unity's UnityEngine.RectTransform: anchors, pivot, sizeDelta and anchoredPosition; rect computed from the parent's rect.
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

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
		public Vector3 anchoredPosition3D { get { return new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_PosZ); } set { m_AnchoredPosition = value; m_PosZ = value.z; } }
		public Vector2 offsetMin
		{
			get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set { var d = value - offsetMin; m_SizeDelta -= d; m_AnchoredPosition += Vector2.Scale(d, Vector2.one - m_Pivot); Changed(); }
		}
		public Vector2 offsetMax
		{
			get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set { var d = value - offsetMax; m_SizeDelta += d; m_AnchoredPosition += Vector2.Scale(d, m_Pivot); Changed(); }
		}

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
		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			int axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
			bool end = edge == Edge.Top || edge == Edge.Right;
			var a = m_AnchorMin; a[axis] = end ? 1 : 0; m_AnchorMin = a;
			a = m_AnchorMax; a[axis] = end ? 1 : 0; m_AnchorMax = a;
			var sd = m_SizeDelta; sd[axis] = size; m_SizeDelta = sd;
			var ap = m_AnchoredPosition; ap[axis] = end ? -inset - size * (1 - m_Pivot[axis]) : inset + size * m_Pivot[axis]; m_AnchoredPosition = ap;
			Changed();
		}
		public void GetLocalCorners(Vector3[] corners)
		{
			var r = rect;
			corners[0] = new Vector3(r.xMin, r.yMin); corners[1] = new Vector3(r.xMin, r.yMax);
			corners[2] = new Vector3(r.xMax, r.yMax); corners[3] = new Vector3(r.xMax, r.yMin);
		}
		public void GetWorldCorners(Vector3[] corners)
		{
			GetLocalCorners(corners);
			for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
		}
		public void ForceUpdateRectTransforms() { }

		internal override void OnParentChanged() { Changed(); }
		void Changed()
		{
			if (m_GameObject == null || !m_GameObject.activeInHierarchy) return;
			foreach (var c in m_GameObject.m_Components.ToArray()) if (c is Behaviour b && b.m_EnabledCalled) b.Message("OnRectTransformDimensionsChange");
			foreach (var child in m_Children.ToArray()) if (child is RectTransform rt) rt.Changed();
		}
	}
}
