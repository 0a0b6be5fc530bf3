/*
 * Parses a trimmed, comma-separated list of ending numbers into Values, or leaves Values null when
 * the trimmed text is empty.
 */
namespace Component_MusicXml {
[ModelType( "simpleType" )]
public class EndingNumber
{
	public readonly int[] Values;

	public EndingNumber( string value )
	{
		value = value.Trim();
		if( string.IsNullOrEmpty( value ) )
		{
			Values = null;
		}
		else
		{
			string[] values = value.Split( new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries );
			int count = values.Length;
			Values = new int[count];
			for( int i = 0; i < count; ++i )
			{
				// A piece such as " 2" still parses, because int.Parse accepts surrounding
				// whitespace.
				Values[i] = int.Parse( values[i] );
			}
		}
	}
}
}
