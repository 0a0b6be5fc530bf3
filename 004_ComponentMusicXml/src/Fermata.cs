/*
 * Fermata element; its shape comes from the element text through EnumNode.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Fermata : EnumNode<FermataShape>
    {
        public Fermata(XElement root) : base(root)
        {
        }
    }
}
