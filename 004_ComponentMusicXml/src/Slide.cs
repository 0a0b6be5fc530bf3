/*
 * Reads a slide's required type attribute as start or stop.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Slide
    {
        public StartStop Type;

        public Slide(XElement root)
        {
            Type = XmlHelper.AtrEnum<StartStop>(root, "type");
        }
    }
}
