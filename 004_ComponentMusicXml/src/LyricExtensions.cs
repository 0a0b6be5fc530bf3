/*
 * Reads lyric data: a name|number key built from whichever parts exist, the first Syllabic value
 * (Single when there is none), and text made by joining the text elements, with an underscore for
 * each TextFontColor entry.
 */
using System.Text;

namespace Component_MusicXml {
public static class LyricExtensions
{
	public static string GetNameAndNumber( this Lyric lyric )
	{
		if( lyric.Name == null ) return lyric.Number;
		if( lyric.Number == null ) return lyric.Name;
		return ( lyric.Name ?? string.Empty ) + "|" + ( lyric.Number ?? string.Empty );
	}

	public static Syllabic GetSyllabic( this Lyric lyric )
	{
		foreach( object obj in lyric.Values ) if( obj is Syllabic ) return (Syllabic)obj;
		return Syllabic.Single;
	}

	public static string GetText( this Lyric lyric )
	{
		var sb = new StringBuilder();
		foreach( var obj in lyric.Values )
		{
			if( obj is TextElementData data ) sb.Append( data.Value );
			if( obj is TextFontColor t ) sb.Append( "_" );
		}
		return sb.ToString();
	}
}
}
