/*
 * Values for the degree-type texts add, alter and subtract.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum DegreeTypeValue
    {
        [Text("add")] Add,
        [Text("alter")] Alter,
        [Text("subtract")] Subtract,
    }
}
