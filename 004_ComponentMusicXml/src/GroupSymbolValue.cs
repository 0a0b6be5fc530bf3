/*
 * Symbols joining a group of staves, matched by their MusicXML text.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum GroupSymbolValue
    {
        [Text("none")] None,
        [Text("brace")] Brace,
        [Text("line")] Line,
        [Text("bracket")] Bracket,
        [Text("square")] Square,
    }
}
