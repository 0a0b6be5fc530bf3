/*
 * Arpeggiate element; the optional direction attribute is read into UpDown, which may be null.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Arpeggiate
    {
        public UpDown? UpDown;

        public Arpeggiate(XElement root)
        {
            UpDown = XmlHelper.AtrEnumOpt<UpDown>(root, "direction");
        }
    }
}
