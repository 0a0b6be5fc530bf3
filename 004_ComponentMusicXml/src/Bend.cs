/*
 * Bend technique: an optional bend-alter amount, and PreBend is true when a pre-bend child element
 * is present.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Bend
    {
        public float? BendAlter;
        public bool PreBend;

        public Bend(XElement root)
        {
            BendAlter = XmlHelper.ElmFltOpt(root, "bend-alter");
            PreBend = root.Element("pre-bend") != null;
        }
    }
}
