/*
 * Wraps a note type element whose value maps to NoteTypeValue through EnumNode.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class NoteType : EnumNode<NoteTypeValue>
    {
        public NoteType(XElement root) : base(root)
        {
        }
    }
}
