using UnityEngine;

namespace Component_Vector
{
    // A base class for renderable vector items
    // This class also provides an anchor and offsets for handling most use cases easily, so most child types won't have to deal with anchoring manually

    public abstract class VectorItem
    {
        public Color32? Color = null;
        public Vector2 Offset;
        public Vector2 Position;
        public Vector2 Size;
        public bool Visible = true;


        public float Bottom { get { return Top + Size.y; } }
        public float BottomHeight { get { return Size.y - TopHeight; } }
        public float TopHeight { get { return Offset.y; } }


        /// <summary>
        /// Offset is the distance from Position to the top-left corner of the box: Left =
        /// Position.x - Offset.x.
        /// </summary>
        public float Left { get { return Position.x - Offset.x; } }
        public float LeftWidth { get { return Offset.x; } }
        public float Right { get { return Left + Size.x; } }
        public float RightWidth { get { return Size.x - LeftWidth; } }


        /// <summary>
        /// Top is measured downward, the way the canvas lays out y; Bottom is larger than Top.
        /// </summary>
        public float Top { get { return Position.y - Offset.y; } }

        /// <summary>
        /// Anchor is Offset as a fraction of Size, so a zero-sized item gives a division by zero.
        /// </summary>
        protected Vector2 Anchor { get { return new Vector2(Offset.x / Size.x, Offset.y / Size.y); } }


        /// <summary>
        /// Bounds overlap test; touching edges count as intersecting.
        /// </summary>
        public bool Intersects(VectorItem other)
        {
            if (Right < other.Left)
            {
                return false;
            }

            if (other.Right < Left)
            {
                return false;
            }

            if (Bottom < other.Top)
            {
                return false;
            }

            if (other.Bottom < Top)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Overrides call this, then return early when not Visible.
        /// </summary>
        public virtual void Render(VectorCanvas canvas, Vector2 parentPosition)
        {
        }
    }
}
