/*
 * Reads a tuplet's optional bracket, number and placement, each null when absent, and its required
 * start or stop type.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Tuplet
    {
        public YesNo? Bracket;
        public int? Number;
        public AboveBelow? Placement;
        public StartStop Type;

        public Tuplet(XElement root)
        {
            Bracket = XmlHelper.AtrEnumOpt<YesNo>(root, "bracket");
            Number = XmlHelper.AtrIntOpt(root, "number");
            Placement = AttributeGroups.Placement(root);
            Type = XmlHelper.AtrEnum<StartStop>(root, "type");
        }
    }
}
