using System.Collections.Generic;
using System.Linq;
using Component_MusicView.Songs;
using Component_MusicXml;

namespace Component_MusicView.Notation
{
    public static class KeySignatureHelper
    {
        /// <summary>
        /// Staff lines of the key's sharps or flats in the order they are written, e.g. F♯ then C♯ for
        /// D major. The MusicXML tables count the bottom line as 1, this staff as 0.
        /// </summary>
        public static List<float> GetPositions(KeySignature keySignature, bool isBass)
        {
            var count = System.Math.Min(System.Math.Abs(keySignature.SharpsFlats), 7);
            var lines = KeyExtensions.GetTarget(isBass ? ClefSign.F : ClefSign.G, isBass ? 4 : 2, keySignature.SharpsFlats, 0);
            return lines.Take(count).Select(line => line - 1).ToList();
        }
    }
}
