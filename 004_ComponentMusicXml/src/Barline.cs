/*
 * Barline built from XML or from a style and location. From XML, the location defaults to Right
 * when the attribute is missing, the bar style may be null, and Repeat comes from an optional
 * repeat child. The other constructor leaves Repeat null.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Barline
    {
        public BarStyle? BarStyle;
        public RightLeftMiddle Location;
        public Repeat Repeat;

        public Barline(BarStyle barStyle, RightLeftMiddle location)
        {
            BarStyle = barStyle;
            Location = location;
        }

        public Barline(XElement root)
        {
            Location = XmlHelper.AtrEnumOpt<RightLeftMiddle>(root, "location") ?? RightLeftMiddle.Right;
            BarStyle = XmlHelper.ElmEnumOpt<BarStyle>(root, "bar-style");
            Repeat = XmlHelper.ElmObjOpt(root, "repeat", e => new Repeat(e));
        }
    }
}
