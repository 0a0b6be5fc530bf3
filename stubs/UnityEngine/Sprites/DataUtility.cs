// Stand-in for Unity's UnityEngine.Sprites.DataUtility: the sprite's UV rectangle within its texture.
namespace UnityEngine.Sprites
{
	public sealed class DataUtility
	{
		public static Vector4 GetOuterUV(Sprite sprite)
		{
			if (sprite == null) return Vector4.zero;
			var t = sprite.texture;
			if (t == null || t.width == 0 || t.height == 0) return new Vector4(0f, 0f, 1f, 1f);
			var r = sprite.textureRect;
			return new Vector4(r.xMin / t.width, r.yMin / t.height, r.xMax / t.width, r.yMax / t.height);
		}
		public static Vector4 GetInnerUV(Sprite sprite) { return GetOuterUV(sprite); }
		public static Vector4 GetPadding(Sprite sprite) { return Vector4.zero; }
		public static Vector2 GetMinSize(Sprite sprite) { return sprite == null ? Vector2.zero : new Vector2(sprite.border.x + sprite.border.z, sprite.border.y + sprite.border.w); }
	}
}
