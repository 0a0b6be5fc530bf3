/*
 * Holds shared constants; an octave spans twelve chromatic steps.
 */
namespace Component_MusicXml
{
    public static class OTHER
    {
        public const int ChromaticsPerOctave = 12;
    }
}
