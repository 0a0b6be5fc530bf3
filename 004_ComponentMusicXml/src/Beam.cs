/*
 * Beam element: a BeamValue from its text through EnumNode, plus the optional number attribute,
 * which may be null.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Beam : EnumNode<BeamValue>
    {
        public int? Number;

        public Beam(XElement root) : base(root)
        {
            Number = XmlHelper.AtrIntOpt(root, "number");
        }
    }
}
