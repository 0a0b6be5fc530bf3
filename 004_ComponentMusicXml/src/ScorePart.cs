/*
 * Reads the id attribute of a score-part element and nothing else.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class ScorePart
    {
        public string Id;

        public ScorePart(XElement root)
        {
            Id = XmlHelper.AtrStr(root, "id");
        }
    }
}
