/*
 * Wraps a stem element whose value maps to StemValue through EnumNode.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Stem : EnumNode<StemValue>
    {
        public Stem(XElement root) : base(root)
        {
        }
    }
}
