/*
 * Reads a part-group element: its start or stop type attribute and, when present, a group-symbol
 * child, otherwise GroupSymbol stays null.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class PartGroup
    {
        public GroupSymbol GroupSymbol;
        public StartStop Type;

        public PartGroup(XElement root)
        {
            Type = XmlHelper.AtrEnum<StartStop>(root, "type");
            GroupSymbol = XmlHelper.ElmObjOpt(root, "group-symbol", e => new GroupSymbol(e));
        }
    }
}
