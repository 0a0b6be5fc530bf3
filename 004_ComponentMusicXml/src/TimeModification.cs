/*
 * Reads only the required actual-notes count of a time-modification element.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class TimeModification
    {
        public int ActualNotes;

        public TimeModification(XElement root)
        {
            ActualNotes = XmlHelper.ElmInt(root, "actual-notes");
        }
    }
}
