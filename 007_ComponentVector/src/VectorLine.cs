/*
 * A straight-segment item drawn as a quad. Start and End are relative to the parent, and a fixed
 * extrude vector of half the thickness is set at construction by the Horizontal, Vertical or
 * Regular factory. Rendering uses Start and End and ignores Position. SizeToFit derives Position
 * and Size from the four quad corners so group bounds can include lines.
 */
using UnityEngine;

namespace Component_Vector
{
    public class VectorLine : VectorItem
    {
        public Vector2 End;
        public Sprite Sprite;
        public Vector2 Start;

        /// <summary>
        /// This is readonly, so moving Start or End after Regular does not re-aim the thickness.
        /// </summary>
        readonly Vector2 extrude;

        protected VectorLine(Vector2 start, Vector2 end, Vector2 extrude)
        {
            Start = start;
            End = end;

            this.extrude = extrude;
        }

        public static Vector2 CalculateExtrudeHorizontal(float thickness)
        {
            // Thickness 4 gives (0,2), so the quad edges lie 2 units above and below the segment.
            return new Vector2(0.0f, thickness * 0.5f);
        }

        public static Vector2 CalculateExtrudeRegular(Vector2 start, Vector2 end, float thickness)
        {
            Vector2 dir = end - start;
            dir.Normalize();
            // The direction is turned by -90 degrees. From (0,0) to (10,0) with thickness 4, the
            // extrude is (0,-2). A zero-length segment normalizes to zero and gives no thickness.
            Vector2 perp = new Vector2(dir.y, -dir.x);

            return (perp * (thickness * 0.5f));
        }

        public static Vector2 CalculateExtrudeVertical(float thickness)
        {
            return new Vector2(thickness * 0.5f, 0.0f);
        }


        public static VectorLine Horizontal(Vector2 start, Vector2 end, float thickness)
        {
            return new VectorLine(start, end, CalculateExtrudeHorizontal(thickness));
        }

        public static VectorLine Regular(Vector2 start, Vector2 end, float thickness)
        {
            return new VectorLine(start, end, CalculateExtrudeRegular(start, end, thickness));
        }

        public static VectorLine Vertical(Vector2 start, Vector2 end, float thickness)
        {
            return new VectorLine(start, end, CalculateExtrudeVertical(thickness));
        }

        public override void Render(VectorCanvas canvas, Vector2 parentPosition)
        {
            base.Render(canvas, parentPosition);

            if (!Visible)
            {
                return;
            }

            canvas.RenderLine(Start + parentPosition, End + parentPosition, extrude, Sprite, Color);
        }

        public void SizeToFit()
        {
            // These are the four quad corners, the same ones DrawLine uses.
            Vector2[] points = { (Start + extrude), (Start - extrude), (End + extrude), (End - extrude) };

            float minX = float.PositiveInfinity;
            float minY = float.PositiveInfinity;
            float maxX = float.NegativeInfinity;
            float maxY = float.NegativeInfinity;

            foreach (Vector2 i in points)
            {
                float x = i.x;
                float y = i.y;

                if (x < minX)
                {
                    minX = x;
                }

                if (x > maxX)
                {
                    maxX = x;
                }

                if (y < minY)
                {
                    minY = y;
                }

                if (y > maxY)
                {
                    maxY = y;
                }
            }

            Position = new Vector2(minX, minY);
            // Offset is zeroed so Left and Top equal Position. A horizontal line from (0,10) to
            // (20,10) with thickness 4 gives Position (0,8) and Size (20,4).
            Offset = new Vector2(0.0f, 0.0f);
            Size = new Vector2(maxX - minX, maxY - minY);
        }
    }
}
