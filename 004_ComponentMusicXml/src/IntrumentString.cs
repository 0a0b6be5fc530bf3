/*
 * String number element; its integer value is read by IntNode.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class IntrumentString : IntNode
    {
        public IntrumentString(XElement root) : base(root)
        {
        }
    }
}
