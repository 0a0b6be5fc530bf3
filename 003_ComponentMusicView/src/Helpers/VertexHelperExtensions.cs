/*
 * Turns notation drawing into VectorRenderer calls. Every point goes through Flip, which negates
 * y, before reaching the renderer; sizes and thicknesses pass through unchanged. Horizontal and
 * slanted lines carry half their thickness as a vertical offset, and vertical lines carry it as a
 * horizontal one. Sprites are centred on their position, and ties are cubic Béziers. The two size
 * helpers simply forward to SpriteHelper.
 */
using Component_Vector;
using UnityEngine;
using UnityEngine.UI;

namespace Component_MusicView.Helpers
{
    /// <summary>
    /// Draws in the graphic's own y-up space through Component_Vector.VectorRenderer, which takes y-down
    /// points; sprite positions are centres.
    /// </summary>
    public static class VertexHelperExtensions
    {
        static readonly Vector2 Centre = new Vector2(0.5f, 0.5f);

        public static void DrawLineH(this VertexHelper vh, Vector2 start, float width, float thickness, Color color, Sprite sprite)
        {
            // For example, start (10, 5) with width 20 gives a flat line ending at (30, 5).
            vh.DrawLineSlantedH(start, start + new Vector2(width, 0), thickness, color, sprite);
        }

        public static void DrawLineSlantedH(this VertexHelper vh, Vector2 start, Vector2 end, float thickness, Color color, Sprite sprite)
        {
            // The offset stays vertical even when start and end differ in y, so a slanted line's
            // thickness is measured up and down.
            VectorRenderer.DrawLine(vh, Flip(start), Flip(end), new Vector2(0, thickness * 0.5f), color, sprite);
        }

        public static void DrawLineV(this VertexHelper vh, Vector2 start, float height, float thickness, Color color, Sprite sprite)
        {
            VectorRenderer.DrawLine(vh, Flip(start), Flip(start + new Vector2(0, height)), new Vector2(thickness * 0.5f, 0), color, sprite);
        }

        public static void DrawSprite(this VertexHelper vh, Sprite sprite, Vector2 position, Vector2 size, Color color)
        {
            VectorRenderer.DrawSprite(vh, sprite, Flip(position), size, Centre, null, color);
        }

        public static void DrawSpriteFlipV(this VertexHelper vh, Sprite sprite, Vector2 position, Vector2 size, Color color)
        {
            // Negating only the height mirrors the sprite top to bottom about its centre, because
            // the pivot is Centre.
            VectorRenderer.DrawSprite(vh, sprite, Flip(position), new Vector2(size.x, -size.y), Centre, null, color);
        }

        /// <summary>
        /// A curve from start to start + width, bowing height units up (direction 1) or down (-1), thinner
        /// at its ends.
        /// </summary>
        public static void DrawTie(this VertexHelper vh, Vector2 start, float width, float height, int direction, int thickness, Color color, Sprite sprite)
        {
            // Both inner control points sit one bow away from the baseline, at a quarter and three
            // quarters of the width, so the curve is symmetric. For example, start (0, 0), width
            // 8, height 2 and direction -1 give control points (2, -2) and (6, -2) before
            // flipping.
            var bow = new Vector2(0, height * direction);
            // The width factor is 0.3 at both ends (t = 0 or 1) and 1.0 in the middle, where t =
            // 0.5 and the sine is 1.
            VectorRenderer.DrawBezier(vh, Flip(start), Flip(start + new Vector2(width * 0.25f, 0) + bow), Flip(start + new Vector2(width * 0.75f, 0) + bow),
                                      Flip(start + new Vector2(width, 0)), thickness, t => 0.3f + 0.7f * Mathf.Sin(t * Mathf.PI), color, sprite);
        }

        public static Vector2 GetSize(this Sprite sprite)
        {
            return SpriteHelper.GetSize(sprite);
        }

        public static Vector2 GetSizeForHeight(this Sprite sprite, float height)
        {
            return SpriteHelper.GetSizeWithHeight(sprite, height);
        }

        static Vector2 Flip(Vector2 point)
        {
            // Maps the graphic's y-up space to the renderer's y-down space. Applying it twice
            // gives back the original point.
            return new Vector2(point.x, -point.y);
        }
    }
}
