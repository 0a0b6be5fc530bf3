/*
 * Accidental element: the value comes through EnumNode, plus an optional parentheses yes/no
 * attribute.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Accidental : EnumNode<AccidentalValue>
    {
        public YesNo? Parentheses;

        public Accidental(XElement root) : base(root)
        {
            Parentheses = XmlHelper.AtrEnumOpt<YesNo>(root, "parentheses");
        }
    }
}
