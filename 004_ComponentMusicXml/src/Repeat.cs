/*
 * Reads a repeat mark's required direction attribute as backward or forward.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Repeat
    {
        public BackwardForward Direction;

        public Repeat(XElement root)
        {
            Direction = XmlHelper.AtrEnum<BackwardForward>(root, "direction");
        }
    }
}
