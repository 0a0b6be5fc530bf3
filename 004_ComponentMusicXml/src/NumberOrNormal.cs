/*
 * Marks a simple type that is declared with no members and no parsing.
 */
namespace Component_MusicXml
{
    [ModelType("simpleType")]
    public class NumberOrNormal
    {
    }
}
