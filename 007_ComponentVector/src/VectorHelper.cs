/*
 * Rotates a point about an anchor by an angle in degrees around the z axis, using
 * Quaternion.Euler.
 */
using UnityEngine;

namespace Component_Vector
{
    public static class VectorHelper
    {
        public static Vector2 Rotate(Vector2 point, Vector2 anchor, float angle)
        {
            // The point is moved so the anchor is the origin, rotated, then moved back. Point
            // (1,0) about (0,0) at 90 degrees gives (0,1).
            return (anchor + Rotate(point - anchor, angle));
        }

        static Vector2 Rotate(Vector2 point, float angle)
        {
            return Quaternion.Euler(0.0f, 0.0f, angle) * point;
        }
    }
}
