/*
 * Reads a tremolo through IntNode and reads its type attribute, which falls back to Single when
 * absent.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Tremolo : IntNode
    {
        public StartStopSingle Type;

        public Tremolo(XElement root) : base(root)
        {
            Type = XmlHelper.AtrEnumOpt<StartStopSingle>(root, "type") ?? StartStopSingle.Single;
        }
    }
}
