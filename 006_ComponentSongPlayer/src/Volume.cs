using System;

namespace Component_SongPlayer
{
    public static class Volume
    {
        /// <summary>
        /// Velocity follows a square curve; volume is in decibels.
        /// </summary>
        public static float Calculate(int velocity, float volume)
        {
            var v = velocity / 127f;
            return v * v * (float)Math.Pow(10.0, volume / 20.0);
        }
    }
}
