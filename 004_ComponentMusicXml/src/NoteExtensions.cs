/*
 * Reads playing and display facts from a note: the guitar string and fret from its technical
 * notations, whether its notehead is a slash or an x, and its zero-based staff index.
 */
namespace Component_MusicXml {
public static class NoteExtensions
{
	public static bool GetGuitarStringFret( this Note note, out int guitarString, out int guitarFret )
	{
		guitarString = 0;
		guitarFret = 0;
		if( note == null ) return false;
		if( note.Notations == null ) return false;

		var hasString = false;
		var hasFret = false;

		// Scans every notation and technical entry, so a later string or fret entry overwrites an
		// earlier one.
		foreach( var notation in note.Notations )
		{
			foreach( var v in notation.Values )
			{
				if( !( v is Technical ) ) continue;
				var technical = (Technical)v;
				foreach( var p in technical.Values )
				{
					if( p is IntrumentString )
					{
						guitarString = ( (IntrumentString)p ).Value;
						hasString = true;
					}
					else if( p is Fret )
					{
						guitarFret = ( (Fret)p ).Value;
						hasFret = true;
					}
					else if( p is EmptyPlacement ep && ep.ElementName == "open-string" )
					{
						// An open-string mark counts as fret 0.
						guitarFret = 0;
						hasFret = true;
					}
				}
			}
		}
		// Both values must be found. A string without a fret returns false, even though the out
		// values still hold what was read.
		return hasString && hasFret;
	}

	public static bool IsPercussive( this Note note )
	{
		if( note.Notehead == null ) return false;
		switch( note.Notehead.Value )
		{
			case NoteheadValue.Slash: return true;
			case NoteheadValue.X: return true;
		}
		return false;
	}

	/// <summary>
	/// Staff numbers start at 1 and a missing staff means the first, so the result here is 0.
	/// </summary>
	public static int StaffOrDefault( this Note note ) => ( note.Staff ?? 1 ) - 1;
}
}
