/*
 * Reads an unpitched note's optional display step and octave, each null when its child element is
 * absent.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Unpitched
    {
        public int? DisplayOctave;
        public Step? DisplayStep;

        public Unpitched(XElement root)
        {
            DisplayOctave = XmlHelper.ElmIntOpt(root, "display-octave");
            DisplayStep = XmlHelper.ElmEnumOpt<Step>(root, "display-step");
        }
    }
}
