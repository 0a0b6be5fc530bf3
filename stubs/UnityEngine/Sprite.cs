// Stand-in for Unity's UnityEngine.Sprite: a rectangle of a texture with a pivot (nothing is drawn).
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		Rect m_Rect;
		Vector2 m_Pivot;
		Texture2D m_Texture;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
		}

		public Rect rect { get { return m_Rect; } }
		public Vector2 pivot { get { return m_Pivot; } }
		public Texture2D texture { get { return m_Texture; } }
	}
}
