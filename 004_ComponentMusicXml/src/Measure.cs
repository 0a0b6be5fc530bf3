/*
 * Builds one measure from its XML element: each recognised child becomes a typed object in
 * document order, and the part id is borrowed from the enclosing element.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Measure
    {
        public readonly object[] Elements;
        public string PartId;

        public Measure(XElement root)
        {
            // The id comes from the parent element, so a measure element parsed without a parent
            // leaves PartId null.
            PartId = root.Parent != null ? XmlHelper.AtrStrOpt(root.Parent, "id") : null;
            Elements = XmlHelper.ElmListObj(root, Create, true);
        }

        static object Create(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "note": return new Note(e);
                case "backup": return new Backup(e);
                case "forward": return new Forward(e);
                case "direction": return new Direction(e);
                case "attributes": return new Attributes(e);
                case "harmony": return new Harmony(e);
                case "barline": return new Barline(e);
                default: return null;
            }
        }
    }
}
