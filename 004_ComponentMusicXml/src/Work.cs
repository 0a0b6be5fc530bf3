/*
 * Accepts a work element but reads nothing from it.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Work
    {
        public Work(XElement root)
        {
        }
    }
}
