/*
 * Formats a metronome mark as a beat-unit letter, one " ." per dot, "=", then the per-minute
 * value. It returns null when a part is missing or the unit has no letter.
 */
namespace Component_MusicXml {
public static class MetronomeExtensions
{
	public static string ToText( this Metronome metronome )
	{
		if( metronome.BeatUnit == null || metronome.PerMinute == null ) return null;

		var beatUnit = GetBeatUnit( metronome.BeatUnit.Value );
		if( beatUnit == null ) return null;

		var sb = new System.Text.StringBuilder();
		sb.Append( beatUnit );
		// For example, a dotted quarter at 60 gives "q .=60".
		foreach( var d in metronome.BeatUnitDot ) sb.Append( " ." );
		sb.Append( "=" );
		sb.Append( metronome.PerMinute.Value );
		return sb.ToString();
	}

	static string GetBeatUnit( NoteTypeValue noteTypeValue ) => noteTypeValue switch
	{
		NoteTypeValue.Quarter => "q",
		NoteTypeValue.Half => "h",
		NoteTypeValue.Whole => "w",
		NoteTypeValue.Eighth => "e",
		NoteTypeValue.Note16 => "x",
		NoteTypeValue.Note32 => "y",
		_ => null,
	};
}
}
