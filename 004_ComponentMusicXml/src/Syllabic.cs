/*
 * Maps lyric syllable positions to an enum; None has no Text attribute.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum Syllabic
    {
        [Text("single")] Single,
        [Text("begin")] Begin,
        [Text("end")] End,
        [Text("middle")] Middle,
        None,
    }
}
