/*
 * A text item that measures its string once in the constructor, keeps the result in Size and
 * Offset, and shifts Offset for the chosen alignment. alignmentOffset converts the item's Position
 * into the pen start passed to RenderText. The font, text and scale are readonly, so the
 * measurement never goes stale. The font must not be null.
 */
using UnityEngine;

namespace Component_Vector
{
    public class VectorText : VectorItem
    {
        readonly Vector2 alignmentOffset;
        readonly VectorFont font;
        readonly float scale;
        readonly string text;


        public VectorText(VectorFont font, string text, float scale = 1.0f, TextAlignment alignment = TextAlignment.Left, VerticalTextAlignment verticalAlignment = VerticalTextAlignment.Top)
        {
            this.font = font;
            this.text = text;
            this.scale = scale;

            // Offset.y becomes the distance from the tallest glyph top down to the pivot line, so
            // with Top alignment Position is the pivot line itself.
            font.MeasureText(text, scale, out Size.x, out Size.y, out Offset.y);
            Offset.x = 0.0f;

            if (alignment == TextAlignment.Center)
            {
                // A width of 40 gives Offset.x 20; the pen then starts at Position.x - 20, which
                // is also Left.
                Offset.x = (Size.x * 0.5f);
            }
            else if (alignment == TextAlignment.Right)
            {
                Offset.x = Size.x;
            }

            float verticalOffset = 0.0f;

            // Center has the same value as Middle, so it takes this branch too. Auto and Top both
            // leave the offset at zero.
            if (verticalAlignment == VerticalTextAlignment.Middle)
            {
                verticalOffset = (Size.y * 0.5f);
            }
            else if (verticalAlignment == VerticalTextAlignment.Bottom)
            {
                verticalOffset = Size.y;
            }

            // Take height 10 and offsetY 8 with Bottom alignment. Offset.y becomes -2, Top is
            // Position.y + 2, and the pen is drawn 10 lower, which puts the glyph top at
            // Position.y + 2.
            Offset.y -= verticalOffset;
            alignmentOffset = new Vector2(-Offset.x, verticalOffset);
        }

        public override void Render(VectorCanvas canvas, Vector2 parentPosition)
        {
            base.Render(canvas, parentPosition);

            if (!Visible)
            {
                return;
            }

            canvas.RenderText(font, text, Position + parentPosition + alignmentOffset, scale, Color);
        }
    }
}
