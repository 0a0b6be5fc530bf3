/*
 * Makes a random pastel colour by blending a random RGB colour halfway toward white, keeping the
 * requested alpha.
 */
using UnityEngine;

namespace Component_Vector
{
    public static class ColorHelper
    {
        public static Color Random(float a = 1.0f)
        {
            Color c = new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value, a);
            Color w = new Color(1.0f, 1.0f, 1.0f, a);

            // Each channel lands in [0.5, 1]; a random 0.2 becomes 0.6. Alpha stays a, because
            // both inputs carry it.
            return Color.Lerp(c, w, 0.5f);
        }
    }
}
