/*
 * Glissando element; the type attribute is read as a StartStop value.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Glissando
    {
        public StartStop Type;

        public Glissando(XElement root)
        {
            Type = XmlHelper.AtrEnum<StartStop>(root, "type");
        }
    }
}
