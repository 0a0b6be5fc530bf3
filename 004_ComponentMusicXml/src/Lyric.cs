/*
 * Lyric element: number and name attributes, position attributes, an optional extend child, and
 * its children in document order as objects built by Create.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Lyric
    {
        public readonly object[] Values;
        public Extend Extend;
        public string Name;
        public string Number;
        public Position Position;

        public Lyric(XElement root)
        {
            Number = XmlHelper.AtrStrOpt(root, "number");
            Name = XmlHelper.AtrStrOpt(root, "name");
            Position = AttributeGroups.Position(root);
            Values = XmlHelper.ElmListObj(root, Create, true);
            Extend = XmlHelper.ElmObjOpt(root, "extend", e => new Extend(e));
        }

        /// <summary>
        /// Maps a child by local name: syllabic to a Syllabic with Single as the fallback, text to
        /// TextElementData, elision to TextFontColor, and any other child to null.
        /// </summary>
        static object Create(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "syllabic": return TextEnum<Syllabic>.TryParse((string)e, Syllabic.Single);
                case "text": return new TextElementData(e);
                case "elision": return new TextFontColor(e);
                default: return null;
            }
        }
    }
}
