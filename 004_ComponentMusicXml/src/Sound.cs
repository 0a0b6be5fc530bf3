/*
 * Accepts a sound element but reads nothing from it.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Sound
    {
        public Sound(XElement root)
        {
        }
    }
}
