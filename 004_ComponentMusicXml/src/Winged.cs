/*
 * Five wing styles; hyphenated texts such as "double-curved" map to PascalCase members like
 * DoubleCurved.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum Winged
    {
        [Text("none")]
        None,
        [Text("straight")]
        Straight,
        [Text("curved")]
        Curved,
        [Text("double-straight")]
        DoubleStraight,
        [Text("double-curved")]
        DoubleCurved,
    }


}
