/*
 * Reads the part list as a mixed sequence in document order: score-part children become ScorePart,
 * part-group children PartGroup, and any other child null.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class PartList
    {
        public readonly object[] Elements;

        public PartList(XElement root)
        {
            Elements = XmlHelper.ElmListObj<object>(root, e => e.Name.LocalName == "score-part" ? new ScorePart(e) : e.Name.LocalName == "part-group" ? new PartGroup(e) : null, true);
        }
    }
}
