/*
 * Reads a notehead shape through EnumNode and adds the optional filled and parentheses yes/no
 * attributes, which stay null when absent.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Notehead : EnumNode<NoteheadValue>
    {
        public YesNo? Filled;
        public YesNo? Parentheses;

        public Notehead(XElement root) : base(root)
        {
            Filled = XmlHelper.AtrEnumOpt<YesNo>(root, "filled");
            Parentheses = XmlHelper.AtrEnumOpt<YesNo>(root, "parentheses");
        }
    }
}
