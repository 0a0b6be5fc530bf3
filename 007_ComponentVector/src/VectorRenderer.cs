/*
 * Static mesh builders that write vertices and triangles into a UI VertexHelper. Input coordinates
 * have y pointing down, and each vertex stores -y. DrawLine and DrawSprite both end in DrawQuad,
 * which maps the sprite's outer UV rect onto the corners. DrawText lays glyphs out left to right
 * through DrawSprite, and DrawBezier builds its own triangle strip. Indices start at
 * currentVertCount, so each call adds to what earlier calls wrote.
 */
using System;
using UnityEngine;
using UnityEngine.Sprites;
using UnityEngine.UI;

namespace Component_Vector
{
    public static class VectorRenderer
    {
        public static void DrawBezier(VertexHelper vh, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float thickness, Func<float, float> thicknessModifier, Color32 color, Sprite sprite)
        {
            float distance = Vector2.Distance(p0, p3);

            // The sample count comes from the straight distance between the endpoints, not the arc
            // length, with at least 16 segments. A distance of 500 gives 25 segments and 26
            // samples; a distance of 100 still gives 16.
            int segments = Mathf.Max(16, (int)(distance / 20.0f));

            Vector2[] positions = new Vector2[segments + 1];
            Vector2[] normals = new Vector2[segments + 1];

            for (int i = 0; i < (segments + 1); i++)
            {
                float t = (i / (float)segments);

                positions[i] = BezierHelper.Position(p0, p1, p2, p3, t);

                float t_thickness = (thicknessModifier == null) ? thickness : (thickness * thicknessModifier(t));
                // Each sample is pushed half the local thickness to each side along the unit
                // normal.
                normals[i] = BezierHelper.Normal(p0, p1, p2, p3, t) * t_thickness * 0.5f;
            }

            int baseIndex = vh.currentVertCount;

            for (int i = 0; i < positions.Length; i++)
            {
                Vector2 upper = positions[i] + normals[i];
                Vector2 lower = positions[i] - normals[i];

                // Every vertex uses the left U edge. Upper vertices take uv.w and lower ones take
                // uv.y, so the strip samples a single column of the sprite.
                var uv = DataUtility.GetOuterUV(sprite);

                vh.AddVert(new Vector3(upper.x, -upper.y, 0.0f), color, new Vector2(uv.x, uv.w));
                vh.AddVert(new Vector3(lower.x, -lower.y, 0.0f), color, new Vector2(uv.x, uv.y));
            }

            for (int i = 0; i < (positions.Length - 1); i++)
            {
                // Samples i and i+1 form four vertices in the order upper, lower, upper, lower.
                // For the first segment these are 0 to 3, giving triangles (0,1,2) and (1,3,2).
                vh.AddTriangle(baseIndex + 0, baseIndex + 1, baseIndex + 2);
                vh.AddTriangle(baseIndex + 1, baseIndex + 3, baseIndex + 2);

                baseIndex += 2;
            }
        }

        public static void DrawLine(VertexHelper v, Vector2 start, Vector2 end, Vector2 extrude, Color32 color, Sprite sprite)
        {
            DrawQuad(v, start - extrude, end - extrude, end + extrude, start + extrude, color, sprite);
        }

        public static void DrawSprite(VertexHelper v, Sprite sprite, Vector2 position, Vector2 size, Vector2 anchor, float? rotation, Color32 color)
        {
            // A fully transparent colour adds no vertices at all.
            if (color.a == 0)
            {
                return;
            }

            // The anchor is a fraction of the size, placing the given anchor point at position.
            // Size (20,10) with anchor (0.5,1) puts the origin at position plus (-10,-10).
            Vector2 offset = new Vector2(-anchor.x * size.x, -anchor.y * size.y);

            Vector2 origin = position + offset;
            Vector2 bl = origin;
            // Corners are listed as origin, +x, +size, +y, which is the order DrawQuad expects.
            Vector2 tl = origin + new Vector2(size.x, 0.0f);
            Vector2 tr = origin + size;
            Vector2 br = origin + new Vector2(0.0f, size.y);

            if (rotation != null)
            {
                // Rotation in degrees is about position, the anchor point, not about the corner.
                bl = VectorHelper.Rotate(bl, position, rotation.Value);
                tl = VectorHelper.Rotate(tl, position, rotation.Value);
                tr = VectorHelper.Rotate(tr, position, rotation.Value);
                br = VectorHelper.Rotate(br, position, rotation.Value);
            }

            DrawQuad(v, bl, tl, tr, br, color, sprite);
        }

        public static void DrawText(VertexHelper v, VectorFont font, string text, Vector2 position, float scale, Color32 color)
        {
            if (text == null)
            {
                return;
            }

            float offsetX = 0.0f;

            // These layout steps match VectorFont.MeasureText: missing glyphs are skipped,
            // whitespace only advances the pen, and kerning with the next character is scaled by
            // the current width.
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                Sprite s = font.GetSprite(c);

                if (s == null)
                {
                    continue;
                }

                Vector2 size = s.GetSize() * scale;

                if (c == ' ' || c == '\t')
                {
                    offsetX += font.GetAdvance(c) * size.x;
                    continue;
                }

                Vector2 offset = position + new Vector2(offsetX, 0.0f);
                Vector2 anchor = s.GetAnchor();

                // Each glyph's anchor is placed on the pen point, so position marks the pivot line
                // of the text.
                DrawSprite(v, s, offset, size, anchor, null, color);

                offsetX += font.GetAdvance(c) * size.x;

                if (i < text.Length - 1)
                {
                    offsetX += font.GetKerning(c, text[i + 1]) * size.x;
                }
            }
        }

        static void DrawQuad(VertexHelper v, Vector2 bl, Vector2 tl, Vector2 tr, Vector2 br, Color32 color, Sprite sprite)
        {
            int i = v.currentVertCount;

            var uv = DataUtility.GetOuterUV(sprite);

            // The y of every corner is negated for the y-up mesh, and each corner gets the
            // matching corner of the sprite's UV rect.
            v.AddVert(new Vector3(bl.x, -bl.y, 0.0f), color, new Vector2(uv.x, uv.w));
            v.AddVert(new Vector3(tl.x, -tl.y, 0.0f), color, new Vector2(uv.z, uv.w));
            v.AddVert(new Vector3(tr.x, -tr.y, 0.0f), color, new Vector2(uv.z, uv.y));
            v.AddVert(new Vector3(br.x, -br.y, 0.0f), color, new Vector2(uv.x, uv.y));

            // Two triangles cover the quad, sharing the diagonal from corner 0 to corner 2.
            v.AddTriangle(i, i + 1, i + 2);
            v.AddTriangle(i + 2, i + 3, i + 0);
        }

        static void MakePixelPerfect(ref Vector2 bl, ref Vector2 tl, ref Vector2 tr, ref Vector2 br)
        {
            float width = (float)Math.Round(tr.x - tl.x);
            float height = (float)Math.Round(bl.y - tl.y);

            tl.x = (float)Math.Round(tl.x);
            bl.x = (float)Math.Round(bl.x);

            tr.x = tl.x + width;
            br.x = bl.x + width;

            bl.y = (float)Math.Round(bl.y);
            br.y = (float)Math.Round(br.y);

            tl.y = bl.y - height;
            tr.y = br.y - height;
        }
    }
}
