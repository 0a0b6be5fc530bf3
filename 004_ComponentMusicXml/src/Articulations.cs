/*
 * Articulations as a list of child objects: from XML, each child becomes an EmptyPlacement; the
 * other constructor wraps a single PlacementText.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Articulations
    {
        public readonly object[] Values;

        public Articulations(PlacementText text)
        {
            Values = new object[] { text };
        }

        public Articulations(XElement root)
        {
            Values = XmlHelper.ElmListObj(root, e => new EmptyPlacement(e), true);
        }
    }
}
