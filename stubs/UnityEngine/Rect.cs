// Stand-in for Unity's UnityEngine.Rect.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Rect : IEquatable<Rect>
	{
		float m_XMin, m_YMin, m_Width, m_Height;

		public Rect(float x, float y, float width, float height) { m_XMin = x; m_YMin = y; m_Width = width; m_Height = height; }

		/// <summary>
		/// Read-only here; in Unity x, y, width, height, min, xMin, xMax and the other properties
		/// can also be set.
		/// </summary>
		public float x { get { return m_XMin; } }
		public float y { get { return m_YMin; } }
		public float width { get { return m_Width; } }
		public float height { get { return m_Height; } }
		public Vector2 size { get { return new Vector2(m_Width, m_Height); } }
		public Vector2 min { get { return new Vector2(m_XMin, m_YMin); } }
		public float xMin { get { return m_XMin; } }
		public float yMin { get { return m_YMin; } }
		public float xMax { get { return m_Width + m_XMin; } }
		public float yMax { get { return m_Height + m_YMin; } }

		public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
		public static bool operator !=(Rect a, Rect b) { return !(a == b); }
		public bool Equals(Rect other) { return this == other; }
		public override bool Equals(object other) { return other is Rect r && this == r; }
		public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
	}
}
