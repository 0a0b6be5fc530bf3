/*
 * Maps time signature symbol words to an enum; the last member, None, carries no Text attribute.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum TimeSymbol
    {
        [Text("common")] Common,
        [Text("cut")] Cut,
        [Text("single-number")] SingleNumber,
        [Text("note")] Note,
        [Text("dotted-note")] DottedNote,
        [Text("normal")] Normal,
        None,
    }
}
