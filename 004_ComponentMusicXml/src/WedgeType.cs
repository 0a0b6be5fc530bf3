/*
 * Four wedge values; default(WedgeType) is Crescendo, the first member, with value zero.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum WedgeType
    {
        [Text("crescendo")]
        Crescendo,
        [Text("diminuendo")]
        Diminuendo,
        [Text("stop")]
        Stop,
        [Text("continue")]
        Continue,
    }


}
