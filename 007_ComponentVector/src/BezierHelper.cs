/*
 * Evaluates cubic Bézier curves one axis at a time and moves curve endpoints vertically clear of a
 * set of points. Position and Normal take the same four control points and parameter t, and split
 * each point into x and y for CubicValue and CubicDerivative. Collision changes the two passed
 * points in place through ref and never touches x.
 */
using System.Linq;
using UnityEngine;

namespace Component_Vector
{
    public static class BezierHelper
    {
        /// <summary>
        /// collisionPoints must not be empty, because LINQ Min and Max throw on an empty sequence.
        /// A direction of 1 pushes the points up (smaller y); any other value pushes them down.
        /// </summary>
        public static void Collision(ref Vector2 start, ref Vector2 end, System.Collections.Generic.IEnumerable<Vector2> collisionPoints, int direction)
        {
            // This methods helps by moving the upper or lower control point away from overlapped collision points

            float offsetY = (end.y - start.y);

            if (direction == 1)
            {
                // The limit sits 16 units above the highest point. For example, a highest point at
                // y 110 gives a limit of 94.
                float upperCollision = (collisionPoints.Select(a => a.y).Min() - 16.0f);

                if ((start.y > upperCollision) || (end.y > upperCollision))
                {
                    // Both points snap to the limit, or to the higher endpoint if that is already
                    // above it. The original gap is then given back to the upper point. Tracing
                    // start 100 and end 120 with a limit of 94: both become 94, offsetY is 20, and
                    // start moves to 74, so the order and the gap of 20 are kept.
                    upperCollision = Mathf.Min(upperCollision, start.y, end.y);

                    start.y = upperCollision;
                    end.y = upperCollision;

                    if (offsetY < 0.0f)
                    {
                        end.y += offsetY;
                    }
                    else
                    {
                        start.y -= offsetY;
                    }
                }
            }
            else
            {
                float lowerCollision = (collisionPoints.Select(a => a.y).Max() + 16.0f);

                if ((start.y < lowerCollision) || (end.y < lowerCollision))
                {
                    // This mirrors the upper branch: both points clamp to the lowest of the limit
                    // and the endpoints, then the lower point is pushed further down by the
                    // original gap.
                    lowerCollision = Mathf.Max(lowerCollision, start.y, end.y);

                    start.y = lowerCollision;
                    end.y = lowerCollision;

                    if (offsetY > 0.0f)
                    {
                        end.y += offsetY;
                    }
                    else
                    {
                        start.y -= offsetY;
                    }
                }
            }
        }

        public static Vector2 Normal(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            float dX = CubicDerivative(p0.x, p1.x, p2.x, p3.x, t);
            float dY = CubicDerivative(p0.y, p1.y, p2.y, p3.y, t);

            Vector2 tangent = new Vector2(dX, dY);

            // Vector2.Normalize sets a vector that is too short to zero, so a vanishing derivative
            // yields a zero normal.
            tangent.Normalize();

            // The tangent is rotated by +90 degrees as (-y, x). A tangent of (1,0) gives (0,1).
            return new Vector2(-tangent.y, tangent.x);
        }

        public static Vector2 Position(Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3, float t)
        {
            float x = CubicValue(p0.x, p1.x, p2.x, p3.x, t);
            float y = CubicValue(p0.y, p1.y, p2.y, p3.y, t);

            return new Vector2(x, y);
        }

        static float CubicDerivative(float p0, float p1, float p2, float p3, float t)
        {
            float tSqr = t * t;
            float i = 1.0f - t;
            float iSqr = i * i;

            // This is the derivative of the Bernstein form. At t = 0 it reduces to 3(p1 - p0), and
            // at t = 1 to 3(p3 - p2).
            return 3.0f * iSqr * (p1 - p0) + 6.0f * i * t * (p2 - p1) + 3.0f * tSqr * (p3 - p2);
        }

        static float CubicValue(float p0, float p1, float p2, float p3, float t)
        {
            float tSqr = t * t;
            float tCube = tSqr * t;

            float i = 1.0f - t;
            float iSqr = i * i;
            float iCube = iSqr * i;

            // The Bernstein weights sum to 1. t = 0 returns p0, t = 1 returns p3, and t = 0.5
            // weights the points 1/8, 3/8, 3/8, 1/8.
            return (iCube * p0) + (3.0f * iSqr * t * p1) + (3.0f * i * tSqr * p2) + (tCube * p3);
        }
    }
}
