/*
 * Converts semitones to a frequency ratio, so 12 gives 2 and -12 gives 0.5.
 */
using System;

namespace Component_SongPlayer
{
    public static class Frequency
    {
        public static double SemitonesDouble(double semitones)
        {
            return Math.Pow(2.0, semitones / 12.0);
        }
    }
}
