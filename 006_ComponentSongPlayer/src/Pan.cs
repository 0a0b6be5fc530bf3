/*
 * Maps MIDI pan values to a -1..1 position and splits a position into left and right gains.
 */
using System;

namespace Component_SongPlayer
{
    /// <summary>
    /// Pan values run from -1 (left) to 1 (right).
    /// </summary>
    public static class Pan
    {
        public static float FromMidi(int value)
        {
            // 64 gives 0, 127 gives 1, and 0 gives -64/63, which is clamped to -1.
            return Math.Clamp((value - 64) / 63f, -1f, 1f);
        }

        public static void ConstantPower(float pan, out float left, out float right)
        {
            // Pan -1 gives angle 0 (left 1, right 0); pan 0 gives π/4, so both gains are about
            // 0.707.
            var angle = (Math.Clamp(pan, -1f, 1f) + 1f) * (float)Math.PI / 4f;
            left = (float)Math.Cos(angle);
            right = (float)Math.Sin(angle);
        }

        public static void Balance(float pan, out float left, out float right)
        {
            left = pan > 0f ? 1f - pan : 1f;
            right = pan < 0f ? 1f + pan : 1f;
        }
    }
}
