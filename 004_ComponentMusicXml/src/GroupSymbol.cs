/*
 * Group symbol element; its value comes from the element text through EnumNode.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class GroupSymbol : EnumNode<GroupSymbolValue>
    {
        public GroupSymbol(XElement root) : base(root)
        {
        }
    }
}
