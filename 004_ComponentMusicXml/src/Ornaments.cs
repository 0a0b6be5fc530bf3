/*
 * Turns an ornaments element into typed objects, one per child in document order; several element
 * names share one class, such as the four turn variants in HorizontalTurn.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Ornaments
    {
        public readonly object[] Values;

        public Ornaments(XElement root)
        {
            Values = XmlHelper.ElmListObj(root, Create, true);
        }

        static object Create(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "mordent":
                case "inverted-mordent": return new Mordent(e);
                case "turn":
                case "delayed-turn":
                case "inverted-turn":
                case "delayed-inverted-turn": return new HorizontalTurn(e);
                case "tremolo": return new Tremolo(e);
                case "wavy-line": return new WavyLine(e);
                // Every other ornament becomes an EmptyPlacement, so each child still yields an
                // object.
                default: return new EmptyPlacement(e);
            }
        }
    }
}
