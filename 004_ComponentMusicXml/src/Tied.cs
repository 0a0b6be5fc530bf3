/*
 * Reads a tie's optional number and orientation, both null when absent, and its required start,
 * stop or continue type.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Tied
    {
        public int? Number;
        public OverUnder? Orientation;
        public StartStopContinue Type;

        public Tied(XElement root)
        {
            Number = XmlHelper.AtrIntOpt(root, "number");
            Orientation = AttributeGroups.Orientation(root);
            Type = XmlHelper.AtrEnum<StartStopContinue>(root, "type");
        }
    }
}
