/*
 * Identification element; the constructor reads nothing, so the object carries no data.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Identification
    {
        public Identification(XElement root)
        {
        }
    }
}
