/*
 * Float wrappers for System.Math absolute value and floor; the double floor result is cast back to
 * float.
 */
using System;

namespace Component_SongPlayer
{
    public static class MathHelper
    {
        public static float Abs(float value)
        {
            return Math.Abs(value);
        }

        public static float Floor(float value)
        {
            return (float)Math.Floor(value);
        }
    }
}
