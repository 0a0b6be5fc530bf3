/*
 * Line styles solid, dashed, dotted and wavy by MusicXML text.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum LineType
    {
        [Text("solid")] Solid,
        [Text("dashed")] Dashed,
        [Text("dotted")] Dotted,
        [Text("wavy")] Wavy,
    }
}
