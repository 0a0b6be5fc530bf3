/*
 * Maps the four text direction codes ltr, rtl, lro and rlo to an enum.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum TextDirection
    {
        [Text("ltr")] Ltr,
        [Text("rtl")] Rtl,
        [Text("lro")] Lro,
        [Text("rlo")] Rlo,
    }
}
