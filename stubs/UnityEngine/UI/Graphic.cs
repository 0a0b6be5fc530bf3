// Stand-in for Unity's UnityEngine.UI.Graphic: colour and material state; a dirty call re-runs OnPopulateMesh into `mesh` (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		protected static Texture2D s_WhiteTexture;

		[SerializeField] Color m_Color = Color.white;
		[SerializeField] Material m_Material;
		[SerializeField] bool m_RaycastTarget = true;
		[System.NonSerialized] VertexHelper m_Mesh;
		[System.NonSerialized] bool m_Dirty;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }

		public virtual Material material { get { return m_Material; } set { m_Material = value; } }

		public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }

		public virtual Texture mainTexture { get { return s_WhiteTexture; } }

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public VertexHelper mesh { get { return m_Mesh ?? (m_Mesh = new VertexHelper()); } }

		protected bool useLegacyMeshGeneration { get; set; }

		public Rect GetPixelAdjustedRect()
		{
			return rectTransform.rect;
		}

		/// <summary>
		/// Unity's SetAllDirty only marks layout, vertices and material for a later canvas rebuild;
		/// this stub clears and refills mesh at once, and does nothing while inactive.
		/// </summary>
		public virtual void SetAllDirty()
		{
			if (!IsActive())
			{
				return;
			}
			m_Dirty = false;
			mesh.Clear();
			OnPopulateMesh(mesh);
		}

		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			Rect r = GetPixelAdjustedRect();
			Color32 color32 = color;
			vh.Clear();
			vh.AddVert(new Vector3(r.xMin, r.yMin), color32, new Vector2(0f, 0f));
			vh.AddVert(new Vector3(r.xMin, r.yMax), color32, new Vector2(0f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMax), color32, new Vector2(1f, 1f));
			vh.AddVert(new Vector3(r.xMax, r.yMin), color32, new Vector2(1f, 0f));
			vh.AddTriangle(0, 1, 2);
			vh.AddTriangle(2, 3, 0);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			m_Dirty = true;
		}

		internal static void RebuildDirty()
		{
			foreach (Component component in PlayerLoop.s_Components.ToArray())
			{
				if (component is Graphic graphic && graphic.m_Dirty)
				{
					graphic.SetAllDirty();
				}
			}
		}
	}
}
