/*
 * Accidental values, each tied to its exact MusicXML text by the Text attribute. DoubleSharp and
 * SharpSharp, and DoubleFlat and FlatFlat, are separate values with separate texts.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum AccidentalValue
    {
        [Text("other")] Other,
        [Text("sharp")] Sharp,
        [Text("natural")] Natural,
        [Text("flat")] Flat,
        [Text("double-sharp")] DoubleSharp,
        [Text("sharp-sharp")] SharpSharp,
        [Text("flat-flat")] FlatFlat,
        [Text("natural-sharp")] NaturalSharp,
        [Text("natural-flat")] NaturalFlat,
        [Text("double-flat")] DoubleFlat,
        [Text("triple-sharp")] TripleSharp,
        [Text("triple-flat")] TripleFlat,
    }
}
