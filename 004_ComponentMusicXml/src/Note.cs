/*
 * Parses one note element into typed fields. Each optional child becomes its object or stays null,
 * marker children become booleans by their mere presence, and repeatable children such as dots,
 * beams, notations and lyrics become arrays. Pitch, Unpitched and Rest are each read
 * independently, so the code itself does not force exactly one of them.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    [ModelType("complexType")]
    public class Note
    {
        public readonly Beam[] Beams;
        public readonly EmptyPlacement[] Dots;
        public readonly Lyric[] Lyrics;
        public readonly Notations[] Notations;
        public Accidental Accidental;
        public bool Chord;
        public bool Cue;
        public int? Duration;
        public Grace Grace;
        public Notehead Notehead;
        public Pitch Pitch;
        public Position Position;
        public Rest Rest;
        public int? Staff;
        public Stem Stem;
        public TimeModification TimeModification;
        public NoteType Type;
        public Unpitched Unpitched;
        public string Voice;

        public Note(XElement root)
        {
            Position = AttributeGroups.Position(root);
            Grace = XmlHelper.ElmObjOpt(root, "grace", e => new Grace(e));
            // Cue and Chord are empty marker elements, so only whether they exist matters and
            // never their content.
            Cue = root.Element("cue") != null;
            Chord = root.Element("chord") != null;
            Pitch = XmlHelper.ElmObjOpt(root, "pitch", e => new Pitch(e));
            Unpitched = XmlHelper.ElmObjOpt(root, "unpitched", e => new Unpitched(e));
            Rest = XmlHelper.ElmObjOpt(root, "rest", e => new Rest(e));
            // The duration is read as a float and cast to int, truncating toward zero, so 2.9
            // becomes 2; an absent element stays null.
            Duration = (int?)XmlHelper.ElmFltOpt(root, "duration");
            Voice = XmlHelper.ElmStrOpt(root, "voice");
            Type = XmlHelper.ElmObjOpt(root, "type", e => new NoteType(e));
            // Each dot child adds one entry, so a double-dotted note has two.
            Dots = XmlHelper.ElmListObj(root, "dot", e => new EmptyPlacement(e));
            Accidental = XmlHelper.ElmObjOpt(root, "accidental", e => new Accidental(e));
            TimeModification = XmlHelper.ElmObjOpt(root, "time-modification", e => new TimeModification(e));
            Stem = XmlHelper.ElmObjOpt(root, "stem", e => new Stem(e));
            Notehead = XmlHelper.ElmObjOpt(root, "notehead", e => new Notehead(e));
            Staff = XmlHelper.ElmIntOpt(root, "staff");
            Beams = XmlHelper.ElmListObj(root, "beam", e => new Beam(e));
            Notations = XmlHelper.ElmListObj(root, "notations", e => new Notations(e));
            Lyrics = XmlHelper.ElmListObj(root, "lyric", e => new Lyric(e));
        }
    }
}
