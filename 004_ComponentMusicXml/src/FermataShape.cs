/*
 * Fermata shapes; member names are lowercase, with underscores where the MusicXML text has a
 * hyphen, e.g. double_angled for "double-angled".
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum FermataShape
    {
        [Text("normal")] normal,
        [Text("angled")] angled,
        [Text("square")] square,
        [Text("double-angled")] double_angled,
        [Text("double-square")] double_square,
        [Text("double-dot")] double_dot,
        [Text("half-curve")] half_curve,
        [Text("curlew")] curlew,
    }
}
