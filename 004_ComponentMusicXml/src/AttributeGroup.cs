/*
 * Reads MusicXML attribute groups off one XElement and returns them either as plain values or as
 * small holder objects. Groups made of a single attribute come back directly as a nullable enum,
 * float or string. Groups of several attributes are gathered into BendSound, DashedFormatting or
 * Position, and those constructors do the reading. Element classes call these methods from their
 * own constructors on the element they are parsing, so each value comes from that element's
 * attributes and never from its children.
 */
using System.Xml.Linq;

namespace Component_MusicXml
{
    public static class AttributeGroups
    {
        #region ComplexTypes

        [ModelType("attributeGroup")]
        public static BendSound BendSound(XElement root)
        {
            // Reads only attributes on root, and the BendSound constructor does all of that work.
            // This method gives it a name matching the schema group.
            return new BendSound(root);
        }

        public static object Bezier()
        {
            return null;
        }

        [ModelType("attributeGroup")]
        public static string Color(XElement root)
        {
            return XmlHelper.AtrStrOpt(root, "color");
        }

        [ModelType("attributeGroup")]
        public static DashedFormatting DashedFormatting(XElement root)
        {
            return new DashedFormatting(root);
        }

        [ModelType("attributeGroup")]
        public static YesNo? Directive(XElement root)
        {
            // The result is nullable, so callers must treat a missing directive as a third state
            // besides yes and no.
            return XmlHelper.AtrEnumOpt<YesNo>(root, "directive");
        }

        public static string DocumentAttributes()
        {
            return null;
        }

        public static object ElementPosition()
        {
            return null;
        }

        [ModelType("attributeGroup")]
        public static EnclosureShape? Enclosure(XElement root)
        {
            return XmlHelper.AtrEnumOpt<EnclosureShape>(root, "enclosure");
        }

        public static object Font()
        {
            return null;
        }

        public static object GroupNameText()
        {
            return null;
        }

        [ModelType("attributeGroup")]
        public static LeftCenterRight? HAlign(XElement root)
        {
            // HAlign and Justify both produce LeftCenterRight but read different attributes,
            // "halign" and "justify". One element can carry the two independently.
            return XmlHelper.AtrEnumOpt<LeftCenterRight>(root, "halign");
        }

        public static object ImageAttributes()
        {
            return null;
        }

        [ModelType("attributeGroup")]
        public static LeftCenterRight? Justify(XElement root)
        {
            return XmlHelper.AtrEnumOpt<LeftCenterRight>(root, "justify");
        }

        public static NumberOrNormal LetterSpacing()
        {
            return null;
        }

        public static object LevelDisplay()
        {
            return null;
        }

        public static NumberOrNormal LineHeight()
        {
            return null;
        }

        [ModelType("attributeGroup")]
        public static LineShape? LineShape(XElement root)
        {
            return XmlHelper.AtrEnumOpt<LineShape>(root, "line-shape");
        }

        [ModelType("attributeGroup")]
        public static LineType? LineType(XElement root)
        {
            return XmlHelper.AtrEnumOpt<LineType>(root, "line-type");
        }

        public static object LinkAttributes()
        {
            return null;
        }

        public static object MeasureAttributes()
        {
            return null;
        }

        [ModelType("attributeGroup")]
        public static OverUnder? Orientation(XElement root)
        {
            return XmlHelper.AtrEnumOpt<OverUnder>(root, "orientation");
        }

        public static object PartAttributes()
        {
            return null;
        }

        public static object PartNameText()
        {
            return null;
        }

        [ModelType("attributeGroup")]
        public static AboveBelow? Placement(XElement root)
        {
            return XmlHelper.AtrEnumOpt<AboveBelow>(root, "placement");
        }

        [ModelType("attributeGroup")]
        public static Position Position(XElement root)
        {
            return new Position(root);
        }

        public static object PrintAttributes()
        {
            return null;
        }

        [ModelType("attributeGroup")]
        public static YesNo? PrintObject(XElement root)
        {
            return XmlHelper.AtrEnumOpt<YesNo>(root, "print-object");
        }

        public static object Printout()
        {
            return null;
        }

        [ModelType("attributeGroup")]
        public static YesNo? PrintSpacing(XElement root)
        {
            return XmlHelper.AtrEnumOpt<YesNo>(root, "print-spacing");
        }

        public static Position PrintStyle(XElement root)
        {
            return new Position(root);
        }

        public static Position PrintStyleAlign(XElement root)
        {
            return new Position(root);
        }

        public static object TextDecoration()
        {
            return null;
        }

        [ModelType("attributeGroup")]
        public static TextDirection? TextDirection(XElement root)
        {
            // The attribute read is "dir", not a name derived from the method.
            return XmlHelper.AtrEnumOpt<TextDirection>(root, "dir");
        }

        public static object TextFormatting()
        {
            return null;
        }

        [ModelType("attributeGroup")]
        public static float? TextRotation(XElement root)
        {
            return XmlHelper.AtrFltOpt(root, "rotation");
        }

        public static object TrillSound()
        {
            return null;
        }

        [ModelType("attributeGroup")]
        public static VAlign? VAlign(XElement root)
        {
            // VAlign and VAlignImage read the same "valign" attribute but parse it into different
            // enums. Which values are accepted depends on which method the caller picks.
            return XmlHelper.AtrEnumOpt<VAlign>(root, "valign");
        }

        [ModelType("attributeGroup")]
        public static VAlignImage? VAlignImage(XElement root)
        {
            return XmlHelper.AtrEnumOpt<VAlignImage>(root, "valign");
        }

        [ModelType("attributeGroup")]
        public static Position XPosition(XElement root)
        {
            return new Position(root);
        }
        [ModelType("attributeGroup")]
        public static Position YPosition(XElement root)
        {
            return new Position(root);
        }
        #endregion
    }

    public class BendSound
    {
        /// <summary>
        /// Each field holds the attribute with the matching hyphenated name, such as first-beat for
        /// FirstBeat. All four are nullable.
        /// </summary>
        public YesNo? Accelerate;
        public float? Beats;
        public float? FirstBeat;
        public float? LastBeat;

        public BendSound(XElement root)
        {
            // Each attribute is read on its own from root, so the order of these assignments does
            // not affect the result.
            Accelerate = XmlHelper.AtrEnumOpt<YesNo>(root, "accelerate");
            Beats = XmlHelper.AtrFltOpt(root, "beats");
            FirstBeat = XmlHelper.AtrFltOpt(root, "first-beat");
            LastBeat = XmlHelper.AtrFltOpt(root, "last-beat");
        }
    }

    public class DashedFormatting
    {
        /// <summary>
        /// Holds the dash-length and space-length attributes. Wedge reads the same two attributes
        /// into its own fields instead of using this class.
        /// </summary>
        public float? DashLength;
        public float? SpaceLength;

        public DashedFormatting(XElement root)
        {
            DashLength = XmlHelper.AtrFltOpt(root, "dash-length");
            SpaceLength = XmlHelper.AtrFltOpt(root, "space-length");
        }
    }
    /// <summary>
    /// Coordinate holder that most element classes embed, filled from default-x, default-y,
    /// relative-x and relative-y.
    /// </summary>
    public class Position
    {
        public float? DefaultX;
        public float? DefaultY;
        public float? RelativeX;
        public float? RelativeY;

        public Position(XElement root)
        {
            DefaultX = XmlHelper.AtrFltOpt(root, "default-x");
            DefaultY = XmlHelper.AtrFltOpt(root, "default-y");
            RelativeX = XmlHelper.AtrFltOpt(root, "relative-x");
            RelativeY = XmlHelper.AtrFltOpt(root, "relative-y");
        }

        /// <summary>
        /// Leaves all four coordinates null. It is used where an element is built from plain text
        /// rather than XML, as in PlacementText(string).
        /// </summary>
        public Position()
        {
        }

        public override string ToString()
        {
            // Null coordinates print as empty text. For example, an element with only
            // default-x="10" gives "DefaultX: 10, DefaultY: , RelativeX: , RelativeY: ".
            return $"DefaultX: {DefaultX}, DefaultY: {DefaultY}, RelativeX: {RelativeX}, RelativeY: {RelativeY}";
        }
    }
}
