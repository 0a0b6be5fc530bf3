/*
 * Splits text on commas into Values, dropping empty pieces but keeping any spaces around each
 * piece.
 */
namespace Component_MusicXml {
[ModelType( "simpleType" )]
public class CommaSeparatedText
{
	public readonly string[] Values;

	public CommaSeparatedText( string value )
	{
		Values = value.Split( new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries );
	}
}
}
