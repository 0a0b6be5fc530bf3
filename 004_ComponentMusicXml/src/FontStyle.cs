/*
 * Font style values for the MusicXML texts "normal" and "italic".
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum FontStyle
    {
        [Text("normal")] Normal,
        [Text("italic")] Italic,
    }
}
