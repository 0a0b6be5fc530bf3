/*
 * Turns a notations element into a list of typed objects, one per recognised child, kept in
 * document order through XmlHelper.ElmListObj with Create as the factory.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Notations
    {
        public readonly object[] Values;

        public Notations(XElement root)
        {
            Values = XmlHelper.ElmListObj(root, Create, true);
        }

        static object Create(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "tied": return new Tied(e);
                case "slur": return new Slur(e);
                case "tuplet": return new Tuplet(e);
                case "glissando": return new Glissando(e);
                case "slide": return new Slide(e);
                case "ornaments": return new Ornaments(e);
                case "technical": return new Technical(e);
                case "articulations": return new Articulations(e);
                case "dynamics": return new Dynamics(e);
                case "fermata": return new Fermata(e);
                case "arpeggiate": return new Arpeggiate(e);
                // Unlike Ornaments and Technical, which wrap unknown children in EmptyPlacement,
                // this factory gives null for any child it does not name.
                default: return null;
            }
        }
    }
}
