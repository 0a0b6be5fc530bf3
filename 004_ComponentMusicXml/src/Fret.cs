/*
 * Fret element; its integer value is read by IntNode.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Fret : IntNode
    {
        public Fret(XElement root) : base(root)
        {
        }
    }
}
