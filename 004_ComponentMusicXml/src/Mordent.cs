/*
 * Holds a mordent or inverted mordent, parsed entirely by EmptyPlacement.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Mordent : EmptyPlacement
    {
        public Mordent(XElement root) : base(root)
        {
        }
    }
}
