/*
 * A sprite item that stores the sprite, Position, Size and a fractional anchor. Offset is set to
 * anchor times Size, so the base bounds match where DrawSprite places the sprite. The shorter
 * constructors default the size to the sprite's pixel size, optionally scaled, and the anchor to
 * the sprite's own pivot through GetAnchor. An item with a null sprite is not drawn.
 */
using UnityEngine;

namespace Component_Vector
{
    public class VectorSprite : VectorItem
    {
        public readonly Sprite Sprite;
        /// <summary>
        /// Degrees about Position; null means no rotation. The bounds from Offset and Size do not
        /// account for rotation.
        /// </summary>
        public float? Rotation;

        readonly Vector2 anchor;


        public VectorSprite(Sprite sprite, Vector2 position, Vector2 size, Vector2 anchor)
        {
            Sprite = sprite;
            this.anchor = anchor;

            Position = position;
            Size = size;
            // Size (32,16) with anchor (0.5,1) gives Offset (16,16), so Left is x - 16 and Top is
            // y - 16.
            Offset = new Vector2(anchor.x * size.x, anchor.y * size.y);
        }

        public VectorSprite(Sprite sprite, Vector2 position) : this(sprite, position, sprite.GetSize(), sprite.GetAnchor())
        {
        }

        public VectorSprite(Sprite sprite, Vector2? position = null, Vector2? size = null, Vector2? anchor = null)
            : this(sprite, (position == null) ? Vector2.zero : position.Value, (size == null) ? sprite.GetSize() : size.Value, (anchor == null ? sprite.GetAnchor() : anchor.Value))
        {
        }

        public VectorSprite(Sprite sprite, Vector2 position, float scale) : this(sprite, position, sprite.GetSize() * scale, sprite.GetAnchor())
        {
        }

        public VectorSprite(Sprite sprite, Vector2 position, float scale, Vector2 anchor) : this(sprite, position, sprite.GetSize() * scale, anchor)
        {
        }

        /// <summary>
        /// Vector2.Scale scales each axis separately: (2,0.5) turns a 32x32 sprite into 64x16.
        /// </summary>
        public VectorSprite(Sprite sprite, Vector2 position, Vector2 scale) : this(sprite, position, Vector2.Scale(sprite.GetSize(), scale), sprite.GetAnchor())
        {
        }

        public override void Render(VectorCanvas canvas, Vector2 parentPosition)
        {
            base.Render(canvas, parentPosition);

            if ((Sprite == null) || !Visible)
            {
                return;
            }

            canvas.RenderSprite(Sprite, (Position + parentPosition), Size, anchor, Rotation, Color);
        }
    }
}
