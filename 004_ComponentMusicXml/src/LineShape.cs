/*
 * Line shape values straight and curved by MusicXML text.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum LineShape
    {
        [Text("straight")] Straight,
        [Text("curved")] Curved,
    }
}
