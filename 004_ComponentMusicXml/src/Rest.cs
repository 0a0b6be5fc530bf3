/*
 * Reads a rest's optional measure attribute; Measure stays null when the attribute is absent.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Rest
    {
        public YesNo? Measure;

        public Rest(XElement root)
        {
            Measure = XmlHelper.AtrEnumOpt<YesNo>(root, "measure");
        }
    }
}
