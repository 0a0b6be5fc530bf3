/*
 * Holds a pitch as step, octave and alteration, built either directly or from a pitch element.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Pitch
    {
        public int Alter;
        public int Octave;
        public Step Step;

        public Pitch(Step step, int octave, int alter)
        {
            Step = step;
            Octave = octave;
            Alter = alter;
        }

        public Pitch(XElement root)
        {
            Step = XmlHelper.ElmEnum<Step>(root, "step");
            // A missing alter means 0, and a fractional one is truncated toward zero, so -1.5
            // gives -1.
            Alter = (int)(XmlHelper.ElmFltOpt(root, "alter") ?? 0f);
            Octave = XmlHelper.ElmInt(root, "octave");
        }
    }
}
