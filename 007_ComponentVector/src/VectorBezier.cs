/*
 * A scene item holding four control points, given relative to the parent position, plus a
 * thickness, an optional per-t thickness multiplier and an optional sprite. Rendering shifts all
 * four points by the parent position and hands them to the canvas. The constructor leaves Size and
 * Offset at zero.
 */
using System;
using UnityEngine;

namespace Component_Vector
{
    public class VectorBezier : VectorItem
    {
        public Vector2 P0;
        public Vector2 P1;
        public Vector2 P2;
        public Vector2 P3;
        public Sprite Sprite;
        public float Thickness;
        /// <summary>
        /// The function receives t in [0,1] and its result multiplies Thickness at that sample;
        /// null keeps the thickness constant.
        /// </summary>
        public Func<float, float> ThicknessModifier;


        public VectorBezier(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float thickness)
        {
            P0 = p0;
            P1 = p1;
            P2 = p2;
            P3 = p3;

            Thickness = thickness;
        }

        public override void Render(VectorCanvas canvas, Vector2 parentPosition)
        {
            base.Render(canvas, parentPosition);

            if (!Visible)
            {
                return;
            }

            // A null Color makes the canvas use its own Color, and a null Sprite makes it use its
            // white sprite.
            canvas.RenderBezier(P0 + parentPosition, P1 + parentPosition, P2 + parentPosition, P3 + parentPosition, Thickness, ThicknessModifier, Sprite, Color);
        }
    }
}
