/*
 * Grace note marker; the optional slash yes/no attribute is read into Slash.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Grace
    {
        public YesNo? Slash;

        public Grace(XElement root)
        {
            Slash = XmlHelper.AtrEnumOpt<YesNo>(root, "slash");
        }
    }
}
