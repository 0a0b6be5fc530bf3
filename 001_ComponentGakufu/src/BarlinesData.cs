/*
 * Holds the barline drawn at a measure's left edge and the one at its right.
 */
using Component_MusicXml;

namespace Component_Gakufu
{
    public class BarlinesData
    {
        public Barline Left;
        public Barline Right;
    }
}
