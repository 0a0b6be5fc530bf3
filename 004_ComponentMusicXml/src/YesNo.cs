/*
 * Yes/No flag; Yes is value zero, so default(YesNo) is Yes.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public enum YesNo
    {
        [Text("yes")]
        Yes,
        [Text("no")]
        No,
    }


}
