/*
 * Forward element; reads duration as a float and truncates it to an int.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Forward
    {
        public int Duration;

        public Forward(XElement root)
        {
            Duration = (int)XmlHelper.ElmFlt(root, "duration");
        }
    }
}
