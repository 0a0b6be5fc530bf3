/*
 * VAlign without Baseline: three vertical alignments, each with its lowercase text.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum VAlignImage
    {
        [Text("top")]
        Top,
        [Text("middle")]
        Middle,
        [Text("bottom")]
        Bottom,
    }


}
