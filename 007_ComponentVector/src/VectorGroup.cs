/*
 * A container item whose children are placed relative to the group's Position; Render passes
 * Position plus the parent position down, so nesting adds up. SizeToFit first refits nested groups
 * and lines, then stores the children's bounding box as Offset and Size. AlignLeft relies on that
 * Offset: it moves the children so the left bound sits at local x 0, and moves the group the other
 * way so nothing moves on screen.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Component_Vector
{
    public class VectorGroup : VectorItem
    {
        public readonly List<VectorItem> Items = new List<VectorItem>();

        public void AlignLeft()
        {
            foreach (VectorItem i in Items)
            {
                // Lines are drawn from Start and End rather than Position, and their SizeToFit
                // rewrites Position from those points, so lines are moved by their endpoints.
                VectorLine asLine = i as VectorLine;

                if (asLine != null)
                {
                    asLine.Start.x += Offset.x;
                    asLine.End.x += Offset.x;
                }
                else
                {
                    i.Position.x += Offset.x;
                }
            }

            // After SizeToFit with minX -5, Offset.x is 5. Children move +5 and the group moves
            // -5, so the drawn result is unchanged and Left now equals Position.x.
            Position.x -= Offset.x;
            Offset = new Vector2(0f, Offset.y);
        }

        public override void Render(VectorCanvas canvas, Vector2 parentPosition)
        {
            base.Render(canvas, parentPosition);

            if (!Visible)
            {
                return;
            }

            foreach (VectorItem i in Items)
            {
                i.Render(canvas, (Position + parentPosition));
            }
        }

        public void SizeToFit()
        {
            // An empty group collapses to zero size at its Position.
            if (Items.Count == 0)
            {
                Size = Vector2.zero;
                Offset = Vector2.zero;

                return;
            }

            float minX = float.PositiveInfinity;
            float minY = float.PositiveInfinity;
            float maxX = float.NegativeInfinity;
            float maxY = float.NegativeInfinity;

            foreach (VectorItem i in Items)
            {
                VectorGroup asGroup = i as VectorGroup;

                if (asGroup != null)
                {
                    asGroup.SizeToFit();
                }

                VectorLine asLine = i as VectorLine;

                if (asLine != null)
                {
                    asLine.SizeToFit();
                }

                // Child bounds are in group-local coordinates with y pointing down, so Top is the
                // smallest y and Bottom the largest.
                float left = i.Left;
                float right = i.Right;
                float top = i.Top;
                float bottom = i.Bottom;

                if (left < minX)
                {
                    minX = left;
                }

                if (right > maxX)
                {
                    maxX = right;
                }

                if (top < minY)
                {
                    minY = top;
                }

                if (bottom > maxY)
                {
                    maxY = bottom;
                }
            }

            // Offsetting by the negative minimum puts the box at Position.x + minX. Children
            // spanning x -5 to 20 give Offset.x 5 and Size.x 25.
            Offset = new Vector2(-minX, -minY);
            Size = new Vector2(maxX - minX, maxY - minY);
        }
    }
}
