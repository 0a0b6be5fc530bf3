/*
 * Turns a technical element into typed objects in document order; string, fret and bend get their
 * own classes.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Technical
    {
        public readonly object[] Values;

        public Technical(XElement root)
        {
            Values = XmlHelper.ElmListObj(root, Create, true);
        }

        static object Create(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "string": return new IntrumentString(e);
                case "fret": return new Fret(e);
                case "bend": return new Bend(e);
                // Every other technical mark becomes an EmptyPlacement rather than a null.
                default: return new EmptyPlacement(e);
            }
        }
    }
}
