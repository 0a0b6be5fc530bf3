/*
 * Extension methods that derive layout values from a sprite's pixel rect and pivot. A null sprite
 * gets neutral results: zero anchor and size, and aspect ratio 1. GetSizeWithHeight and
 * GetSizeWithWidth build on GetAspectRatio.
 */
using UnityEngine;

namespace Component_Vector
{
    public static class SpriteHelper
    {
        // For UI calculations, see http://answers.unity3d.com/questions/404168/get-anchor-point-from-pivot-point.html

        public static Vector2 GetAnchor(this Sprite sprite)
        {
            if (sprite == null)
            {
                return Vector2.zero;
            }

            Vector2 size = sprite.GetSize();
            Vector2 pivot = sprite.pivot;

            float x = (pivot.x / size.x);
            float y = (pivot.y / size.y);

            // The pivot is measured from the bottom-left, so y is flipped to give a fraction
            // measured from the top. A 32x32 sprite with pivot (16,8) gives (0.5, 0.75).
            return new Vector2(x, (1.0f - y));
        }

        public static float GetAspectRatio(this Sprite sprite)
        {
            if (sprite == null)
            {
                return 1.0f;
            }

            Rect rect = sprite.rect;

            return (rect.width / rect.height);
        }

        public static Vector2 GetSize(this Sprite sprite)
        {
            if (sprite == null)
            {
                return Vector2.zero;
            }

            return sprite.rect.size;
        }

        public static Vector2 GetSizeWithHeight(this Sprite sprite, float height)
        {
            // An aspect ratio of 2 with height 10 gives (20,10). A null sprite has ratio 1, so the
            // result is square.
            return new Vector2(height * sprite.GetAspectRatio(), height);
        }

        public static Vector2 GetSizeWithWidth(this Sprite sprite, float width)
        {
            // An aspect ratio of 2 with width 20 gives (20,10).
            return new Vector2(width, width / sprite.GetAspectRatio());
        }
    }
}
