/*
 * Turn ornament: placement is handled by EmptyPlacement, plus an optional slash yes/no attribute.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class HorizontalTurn : EmptyPlacement
    {
        public YesNo? Slash;

        public HorizontalTurn(XElement root) : base(root)
        {
            Slash = XmlHelper.AtrEnumOpt<YesNo>(root, "slash");
        }
    }
}
