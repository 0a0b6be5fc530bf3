/*
 * Four vertical alignment values tagged as a simpleType, each matched to lowercase text.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum VAlign
    {
        [Text("top")]
        Top,
        [Text("middle")]
        Middle,
        [Text("bottom")]
        Bottom,
        [Text("baseline")]
        Baseline,
    }


}
