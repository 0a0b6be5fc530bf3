/*
 * Adds OTHER.ChromaticsPerOctave semitones for each octave-change to the chromatic shift.
 */
namespace Component_MusicXml {
public static class TransposeExtensions
{
	public static int ChromaticWithOctave( this Transpose transpose )
	{
		var chromatic = transpose.Chromatic;
		if( transpose.OctaveChange != null ) chromatic += OTHER.ChromaticsPerOctave * transpose.OctaveChange.Value;
		return chromatic;
	}
}
}
