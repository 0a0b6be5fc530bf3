/*
 * Maps numbers and letters to an enum through Text attributes.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum ShowFrets
    {
        [Text("numbers")] Numbers,
        [Text("letters")] Letters,
    }
}
