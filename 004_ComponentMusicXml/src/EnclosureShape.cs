/*
 * Enclosure shape values matched by their MusicXML texts, with None for "none".
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum EnclosureShape
    {
        [Text("rectangle")] Rectangle,
        [Text("square")] Square,
        [Text("oval")] Oval,
        [Text("circle")] Circle,
        [Text("bracket")] Bracket,
        [Text("triangle")] Triangle,
        [Text("diamond")] Diamond,
        [Text("none")] None,
    }
}
