/*
 * Turns MusicXML elements into typed objects, one class per schema complex type, each filled in
 * its constructor from a single XElement. Attributes are read through XmlHelper's Atr methods and
 * the AttributeGroups helpers, and child elements through its Elm methods. Nested elements are
 * passed to their own classes' constructors, so building an attributes or direction object walks
 * its whole subtree in one call. Most optional values land in nullable fields, while some values
 * read with the helpers lacking the Opt suffix go into non-nullable fields such as Clef.Sign or
 * Pedal.Type. DirectionType.Create and NameDisplay can yield objects of differing types, so code
 * reading their results must check types at runtime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Component_MusicXml
{
    #region ComplexTypes with Enum Child

    [ModelType("complexType")]
    public class AccidentalText : EnumNode<AccidentalValue>
    {
        public AccidentalText(XElement root) : base(root)
        {
        }
    }

    [ModelType("complexType")]
    public class Empty
    {
        public string ElementName;

        public Empty(XElement root)
        {
            // LocalName leaves out any namespace, so a namespaced element is recorded by its bare
            // name.
            ElementName = root.Name.LocalName;
        }

        public Empty()
        {
            // Uses an empty string rather than null, so reading ElementName on a default-built
            // instance needs no null check.
            ElementName = string.Empty;
        }
    }

    [ModelType("complexType")]
    public class EmptyPlacement : Empty
    {
        public AboveBelow? Placement;
        public Position Position;

        public EmptyPlacement(XElement root) : base(root)
        {
            // Position and Placement are read from the same element whose name the base already
            // recorded.
            Position = AttributeGroups.Position(root);
            Placement = AttributeGroups.Placement(root);
        }
    }

    [ModelType("complexType")]
    public class FormattedText : StringNode
    {
        public EnclosureShape? Enclosure;
        public FontStyle? FontStyle;
        public readonly Position Position;

        public FormattedText(XElement root) : base(root)
        {
            Position = AttributeGroups.Position(root);
            // Reads the enclosure attribute directly; AttributeGroups.Enclosure reads the same
            // attribute name.
            Enclosure = XmlHelper.AtrEnumOpt<EnclosureShape>(root, "enclosure");
            FontStyle = XmlHelper.AtrEnumOpt<FontStyle>(root, "font-style");
        }
    }
    #endregion

    [ModelType("complexType")]
    public class NameDisplay
    {
        public List<object> Values = new List<object>();

        /// <summary>
        /// Accepts an XContainer, so an XDocument can be passed as well as an element. Children are
        /// visited in document order, and only accidental-text and display-text are kept. For
        /// example, display-text, accidental-text, display-text yields FormattedText,
        /// AccidentalText, FormattedText in Values, and any other child is skipped.
        /// </summary>
        public NameDisplay(XContainer root)
        {
            foreach (var element in root.Elements())
            {
                switch (element.Name.LocalName)
                {
                    case "accidental-text":
                        Values.Add(new AccidentalText(element));
                        break;
                    case "display-text":
                        Values.Add(new FormattedText(element));
                        break;
                }
            }
        }
    }
    #region ComplexTypes that have elements
    #region ComplexTypes with no elements

    [ModelType("complexType")]
    public class PlacementText : StringNode
    {
        public AboveBelow? Placement;
        public Position Position;

        public PlacementText(XElement root) : base(root)
        {
            Position = AttributeGroups.Position(root);
            Placement = AttributeGroups.Placement(root);
        }

        /// <summary>
        /// Placement stays null here, and Position is an empty holder, so reading Position.DefaultX
        /// gives null rather than a null-reference error.
        /// </summary>
        public PlacementText(string text) : base(text)
        {
            Position = new Position();
        }
    }

    [ModelType("complexType")]
    public class TextElementData : StringNode
    {
        public TextElementData(XElement root) : base(root)
        {
        }
    }

    [ModelType("complexType")]
    public class TextFontColor : StringNode
    {
        public TextFontColor(XElement root) : base(root)
        {
        }
    }

    [ModelType("complexType")]
    public class TypedText : StringNode
    {
        public string Type;

        public TypedText(XElement root) : base(root)
        {
            var attr = root.Attribute("type");
            // The explicit string cast yields the attribute's value. Without a type attribute,
            // Type stays null.
            Type = attr != null ? (string) attr : null;
        }
    }
    #endregion
    #region ComplexTypes with no attributes

    [ModelType("complexType")]
    public class Attributes
    {
        /// <summary>
        /// The field order differs from the read order below. Each read looks only at root, so
        /// neither order matters.
        /// </summary>
        public int? Divisions;
        public readonly Clef[] Clefs;
        public readonly string[] Directives;
        public int? Instruments;
        public readonly Key[] Keys;
        public PartSymbol PartSymbol;
        public int? Staves;
        public readonly StaffDetails[] StaffDetails;
        public readonly Time[] Times;
        public readonly Transpose[] Transposes;

        public Attributes(XElement root)
        {
            Divisions = XmlHelper.ElmIntOpt(root, "divisions");
            // Repeated children, such as several key elements, become arrays in document order.
            Keys = XmlHelper.ElmListObj(root, "key", e => new Key(e));
            Times = XmlHelper.ElmListObj(root, "time", e => new Time(e));
            Staves = XmlHelper.ElmIntOpt(root, "staves");
            PartSymbol = XmlHelper.ElmObjOpt(root, "part-symbol", e => new PartSymbol(e));
            Instruments = XmlHelper.ElmIntOpt(root, "instruments");
            Clefs = XmlHelper.ElmListObj(root, "clef", e => new Clef(e));
            StaffDetails = XmlHelper.ElmListObj(root, "staff-details", e => new StaffDetails(e));
            Transposes = XmlHelper.ElmListObj(root, "transpose", e => new Transpose(e));
            // Directive children are kept as plain strings, without their attributes.
            Directives = XmlHelper.ElmListStr(root, "directive");
        }
    }

    [ModelType("complexType")]
    public class Clef
    {
        public YesNo? Additional;
        public YesNo? AfterBarline;
        public int? ClefOctaveChange;
        public int? Line;
        public int? Number;
        public Position Position;
        public ClefSign Sign;
        public SymbolSize? Size;

        /// <summary>
        /// Builds a clef in code. Number, Position, Size and both yes/no flags remain null.
        /// </summary>
        public Clef(ClefSign sign, int? line = null, int? clefOctaveChange = null)
        {
            Sign = sign;
            Line = line;
            ClefOctaveChange = clefOctaveChange;
        }

        public Clef(XElement root)
        {
            Number = XmlHelper.AtrIntOpt(root, "number");
            Additional = XmlHelper.AtrEnumOpt<YesNo>(root, "additional");
            Size = XmlHelper.AtrEnumOpt<SymbolSize>(root, "size");
            AfterBarline = XmlHelper.AtrEnumOpt<YesNo>(root, "after-barline");
            Position = AttributeGroups.Position(root);
            // The sign child is read with the non-optional helper, unlike line and
            // clef-octave-change.
            Sign = XmlHelper.ElmEnum<ClefSign>(root, "sign");
            Line = XmlHelper.ElmIntOpt(root, "line");
            ClefOctaveChange = XmlHelper.ElmIntOpt(root, "clef-octave-change");
        }
    }

    [ModelType("complexType")]
    public class Key
    {
        /// <summary>
        /// In MusicXML, positive fifths count sharps and negative fifths count flats, so -3 means
        /// three flats.
        /// </summary>
        public int? Fifths;
        public Mode? Mode;
        public int? Number;
        public Position Position;

        public Key(XElement root)
        {
            Number = XmlHelper.AtrIntOpt(root, "number");
            Position = AttributeGroups.Position(root);
            Fifths = XmlHelper.ElmIntOpt(root, "fifths");
            Mode = XmlHelper.ElmEnumOpt<Mode>(root, "mode");
        }
    }

    [ModelType("complexType")]
    public class PartSymbol : EnumNode<GroupSymbolValue>
    {
        public int? BottomStaff;
        public Position Position;
        public int? TopStaff;

        public PartSymbol(XElement root) : base(root)
        {
            TopStaff = XmlHelper.AtrIntOpt(root, "top-staff");
            BottomStaff = XmlHelper.AtrIntOpt(root, "bottom-staff");
            Position = AttributeGroups.Position(root);
        }
    }

    [ModelType("complexType")]
    public class StaffDetails
    {
        public readonly StaffTuning[] StaffTunings;
        public int? Capo;
        public int? Number;
        public ShowFrets? ShowFrets;
        public int? StaffLines;
        public float? StaffSize;
        public StaffType? StaffType;

        public StaffDetails(XElement root)
        {
            Number = XmlHelper.AtrIntOpt(root, "number");
            ShowFrets = XmlHelper.AtrEnumOpt<ShowFrets>(root, "show-frets");
            StaffType = XmlHelper.ElmEnumOpt<StaffType>(root, "staff-type");
            StaffLines = XmlHelper.ElmIntOpt(root, "staff-lines");
            // Each staff-tuning child becomes one StaffTuning, kept in document order.
            StaffTunings = XmlHelper.ElmListObj(root, "staff-tuning", e => new StaffTuning(e));
            Capo = XmlHelper.ElmIntOpt(root, "capo");
            StaffSize = XmlHelper.ElmFltOpt(root, "staff-size");
        }
    }

    [ModelType("complexType")]
    public class StaffTuning : Tuning
    {
        public int? Line;

        /// <summary>
        /// The Tuning base reads the tuning content, and this class adds only the line attribute.
        /// </summary>
        public StaffTuning(XElement root) : base(root)
        {
            Line = XmlHelper.AtrIntOpt(root, "line");
        }
    }

    [ModelType("complexType")]
    public class Time
    {
        /// <summary>
        /// Beats and BeatType stay strings, so composite values such as "3+2" pass through
        /// unchanged.
        /// </summary>
        public string Beats;
        public string BeatType;
        public int? Number;
        public Position Position;
        public string SenzaMisura;
        public TimeSeparator? Separator;
        public TimeSymbol? Symbol;

        public Time(XElement root)
        {
            Number = XmlHelper.AtrIntOpt(root, "number");
            Symbol = XmlHelper.AtrEnumOpt<TimeSymbol>(root, "symbol");
            Separator = XmlHelper.AtrEnumOpt<TimeSeparator>(root, "separator");
            Position = AttributeGroups.Position(root);
            Beats = XmlHelper.ElmStrOpt(root, "beats");
            BeatType = XmlHelper.ElmStrOpt(root, "beat-type");
            SenzaMisura = XmlHelper.ElmStrOpt(root, "senza-misura");
        }
    }

    [ModelType("complexType")]
    public class Transpose
    {
        public int Chromatic;
        public int? Diatonic;
        public bool Double;
        public int? Number;
        public int? OctaveChange;
        public Transpose(XElement root)
        {
            Number = XmlHelper.AtrIntOpt(root, "number");
            Diatonic = XmlHelper.ElmIntOpt(root, "diatonic");
            // The value is read as a float and then cast, and the cast truncates toward zero. So
            // "-1.5" gives -1 and "2.9" gives 2.
            Chromatic = (int)XmlHelper.ElmFlt(root, "chromatic");
            OctaveChange = XmlHelper.ElmIntOpt(root, "octave-change");
            // Double is true whenever a double child is present, whatever its content or
            // attributes.
            Double = root.Element("double") != null;
        }
    }
    #endregion
    #region ComplexTypes with Elements that can have Attributes
    [ModelType("complexType")]
    public class Direction
    {
        /// <summary>
        /// Each entry is whatever DirectionType.Create returned for one direction-type child. An
        /// entry can be a collection of Dynamics, a List of FormattedText, a single object or null.
        /// </summary>
        public readonly object[] DirectionTypes;
        public float? Offset;
        public AboveBelow? Placement;
        public Sound Sound;
        public int? Staff;
        public string Voice;

        public Direction(XElement root)
        {
            // Reads the placement attribute directly; AttributeGroups.Placement reads the same
            // attribute name.
            Placement = XmlHelper.AtrEnumOpt<AboveBelow>(root, "placement");
            DirectionTypes = XmlHelper.ElmListObj(root, "direction-type", DirectionType.Create);
            Offset = XmlHelper.ElmFltOpt(root, "offset");
            Voice = XmlHelper.ElmStrOpt(root, "voice");
            Staff = XmlHelper.ElmIntOpt(root, "staff");
            Sound = XmlHelper.ElmObjOpt(root, "sound", e => new Sound(e));
        }
    }
    [ModelType("complexType")]
    public static class DirectionType
    {
        /// <summary>
        /// Checks child kinds in a fixed order and returns on the first match, so only one kind is
        /// kept per direction-type. If both metronome and words are present, the Metronome is
        /// returned and the words are dropped. Dynamics returns every dynamics child, while the
        /// single-object kinds use only their first matching child. A direction-type with none of
        /// these kinds, such as segno, yields null.
        /// </summary>
        public static object Create(XElement root)
        {
            var dynamics = root.Elements("dynamics");
            if (dynamics.Any())
            {
                return XmlHelper.ElmListObj(root, "dynamics", e => new Dynamics(e));
            }
            var m = root.Element("metronome");
            if (m != null)
            {
                return new Metronome(m);
            }
            var p = root.Element("pedal");
            if (p != null)
            {
                return new Pedal(p);
            }
            var o = root.Element("octave-shift");
            if (o != null)
            {
                return new OctaveShift(o);
            }
            var s = root.Element("string-mute");
            if (s != null)
            {
                return new StringMute(s);
            }
            var w = root.Element("wedge");
            if (w != null)
            {
                return new Wedge(w);
            }
            var formattedTexts = root.Element("words");
            if (formattedTexts != null)
            {
                // Element already found a words child, so Count is at least 1 and one of the two
                // branches below returns.
                var words = root.Elements("words").ToList();
                if (words.Count == 1)
                {
                    return new FormattedText(words[0]);
                }
                if (words.Count > 1)
                {
                    // Several words children become a List<FormattedText>, not an array, so
                    // callers must handle both shapes.
                    return words.Select(e =>  new FormattedText(e)).ToList();
                }
            }
            var r = root.Element("rehearsal");
            if (r != null)
            {
                // A rehearsal mark also becomes a FormattedText, so by type alone it cannot be
                // told apart from a single words entry.
                return new FormattedText(r);
            }
            var od = root.Element("other-direction");
            if (od != null)
            {
                return new OtherDirection(od);
            }
            return null;
        }
    }
    [ModelType("complexType")]
    public class Metronome
    {
        /// <summary>
        /// Each beat-unit-dot child adds one entry, so the array length equals the number of dots.
        /// Two children mean a double-dotted beat unit.
        /// </summary>
        public readonly Empty[] BeatUnitDot;
        public NoteTypeValue? BeatUnit;
        public PerMinute PerMinute;
        public Position Position;

        public Metronome(XElement root)
        {
            Position = AttributeGroups.Position(root);
            BeatUnit = XmlHelper.ElmEnumOpt<NoteTypeValue>(root, "beat-unit");
            BeatUnitDot = XmlHelper.ElmListObj(root, "beat-unit-dot", e => new Empty(e));
            // per-minute is kept as text through StringNode, so values such as "c. 60" are not
            // parsed into numbers.
            PerMinute = XmlHelper.ElmObjOpt(root, "per-minute", e => new PerMinute(e));
        }
    }

    [ModelType("complexType")]
    public class OctaveShift
    {
        public int Number;
        public Position Position;
        public int Size;
        public UpDownStopContinue Type;

        public OctaveShift(XElement root)
        {
            // The type attribute is read with the non-optional helper, while the others may be
            // absent.
            Type = XmlHelper.AtrEnum<UpDownStopContinue>(root, "type");
            // A missing number defaults to 1 and a missing size to 8, so a bare octave-shift with
            // only a type gets Number 1 and Size 8.
            Number = XmlHelper.AtrIntOpt(root, "number") ?? 1;
            Size = XmlHelper.AtrIntOpt(root, "size") ?? 8;
            Position = AttributeGroups.Position(root);
        }
    }

    [ModelType("complexType")]
    public class OtherDirection : StringNode
    {
        public Position Position;

        public OtherDirection(XElement root) : base(root)
        {
            Position = AttributeGroups.Position(root);
        }
    }

    [ModelType("complexType")]
    public class Pedal
    {
        public YesNo? Line;
        public Position Position;
        public YesNo? Sign;
        public StartStopChangeContinue Type;

        public Pedal(XElement root)
        {
            Type = XmlHelper.AtrEnum<StartStopChangeContinue>(root, "type");
            Line = XmlHelper.AtrEnumOpt<YesNo>(root, "line");
            Sign = XmlHelper.AtrEnumOpt<YesNo>(root, "sign");
            Position = AttributeGroups.Position(root);
        }
    }

    [ModelType("complexType")]
    public class PerMinute : StringNode
    {
        public PerMinute(XElement root) : base(root)
        {
        }
    }

    [ModelType("complexType")]
    public class StringMute
    {
        public Position Position;
        public OnOff Type;

        public StringMute(XElement root)
        {
            Type = XmlHelper.AtrEnum<OnOff>(root, "type");
            Position = AttributeGroups.Position(root);
        }
    }

    [ModelType("complexType")]
    public class Wedge
    {
        public float? DashLength;
        public LineType? LineType;
        public YesNo? Niente;
        public int? Number;
        public Position Position;
        public float? SpaceLength;
        public float? Spread;
        public WedgeType Type;

        public Wedge(XElement root)
        {
            // Wedge reads dash-length and space-length into flat fields instead of through
            // DashedFormatting.
            Type = XmlHelper.AtrEnum<WedgeType>(root, "type");
            Number = XmlHelper.AtrIntOpt(root, "number");
            Spread = XmlHelper.AtrFltOpt(root, "spread");
            Niente = XmlHelper.AtrEnumOpt<YesNo>(root, "niente");
            LineType = XmlHelper.AtrEnumOpt<LineType>(root, "line-type");
            DashLength = XmlHelper.AtrFltOpt(root, "dash-length");
            SpaceLength = XmlHelper.AtrFltOpt(root, "space-length");
            Position = AttributeGroups.Position(root);
        }
    }
    #endregion
    #region ComplexTypes that are under Harmony Element

    [ModelType("complexType")]
    public class Bass
    {
        public int BassAlter;
        public Step BassStep;

        public Bass(XElement root)
        {
            BassStep = XmlHelper.ElmEnum<Step>(root, "bass-step");
            // A missing bass-alter counts as 0, and a fractional alter is truncated toward zero,
            // so 0.5 becomes 0 and -1.5 becomes -1.
            BassAlter = (int)(XmlHelper.ElmFltOpt(root, "bass-alter") ?? 0f);
        }
    }

    [ModelType("complexType")]
    public class Degree
    {
        public int DegreeAlter;
        public DegreeTypeValue DegreeType;
        public int DegreeValue;

        public Degree(XElement root)
        {
            DegreeValue = XmlHelper.ElmInt(root, "degree-value");
            // degree-alter uses the non-optional float helper and the same truncating cast, so
            // -1.5 becomes -1.
            DegreeAlter = (int)XmlHelper.ElmFlt(root, "degree-alter");
            DegreeType = XmlHelper.ElmEnum<DegreeTypeValue>(root, "degree-type");
        }
    }

    public class Harmony
    {
        public readonly Degree[] Degrees;
        public Bass Bass;
        public Kind Kind;
        public float? Offset;
        public Root Root;
        public int? Staff;

        public Harmony(XElement root)
        {
            // The type is written in full because the Root field in scope shares its name.
            Root = XmlHelper.ElmObjOpt(root, "root", e => new Component_MusicXml.Root(e));
            // Kind is read with the non-optional ElmObj, while root and bass use ElmObjOpt.
            Kind = XmlHelper.ElmObj(root, "kind", e => new Kind(e));
            Bass = XmlHelper.ElmObjOpt(root, "bass", e => new Bass(e));
            // Each degree child becomes one Degree, in document order.
            Degrees = XmlHelper.ElmListObj(root, "degree", e => new Degree(e));
            Offset = XmlHelper.ElmFltOpt(root, "offset");
            Staff = XmlHelper.ElmIntOpt(root, "staff");
        }
    }

    [ModelType("complexType")]
    public class Kind : EnumNode<KindValue>
    {
        public YesNo? ParenthesesDegrees;
        public YesNo? StackDegrees;
        public YesNo? UseSymbols;

        public Kind(XElement root) : base(root)
        {
            UseSymbols = XmlHelper.AtrEnumOpt<YesNo>(root, "use-symbols");
            StackDegrees = XmlHelper.AtrEnumOpt<YesNo>(root, "stack-degrees");
            ParenthesesDegrees = XmlHelper.AtrEnumOpt<YesNo>(root, "parentheses-degrees");
        }
    }

    [ModelType("complexType")]
    public class Root
    {
        public int RootAlter;
        public Step RootStep;

        public Root(XElement root)
        {
            RootStep = XmlHelper.ElmEnum<Step>(root, "root-step");
            // Follows the same rule as Bass: a missing root-alter gives 0 and fractional values
            // truncate toward zero.
            RootAlter = (int)(XmlHelper.ElmFltOpt(root, "root-alter") ?? 0f);
        }
    }
    #endregion
    #region Attribute Only ComplexType

    [ModelType("complexType")]
    public class Extend
    {
        public Position Position;
        public StartStopContinue? Type;

        public Extend(XElement root)
        {
            // Type is nullable here, unlike the Type fields of Pedal and Wedge, which use the
            // non-optional helper.
            Type = XmlHelper.AtrEnumOpt<StartStopContinue>(root, "type");
            Position = AttributeGroups.Position(root);
        }
    }
    #endregion
    #endregion
}
