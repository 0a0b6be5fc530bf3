/*
 * Maps pitches to staff positions and to semitone numbers (octave × 12, plus the letter's offset,
 * plus alter), and transposes them. ToLine measures a step's distance from the clef's reference
 * pitch: half a line per letter and 3.5 lines per octave, added to the reference line. Transpose
 * respells the pitch through HarmonyTransposer and recomputes the octave from the shifted semitone
 * number.
 */
namespace Component_MusicXml {
public static class PitchExtensions
{
	//────────────────
	public static float ToLine( this Unpitched unpitched, Clef clef, bool ignoreOctave = false )
	{
		// Unpitched notes with no display position default to B4.
		var step = unpitched.DisplayStep ?? Step.B;
		var octave = unpitched.DisplayOctave ?? 4;
		return ToLine( step, octave, clef, ignoreOctave );
	}

	//────────────────
	public static float ToLine( this Pitch pitch, Clef clef, bool ignoreOctave = false )
	{
		return ToLine( pitch.Step, pitch.Octave, clef, ignoreOctave );
	}

	//────────────────
	public static int ToNoteNumber( this Pitch pitch ) => ( pitch.Octave * 12 ) + PitchToBase[(int)pitch.Step] + pitch.Alter;
	public static int ToNoteNumber( this Tuning tuning ) => ( tuning.TuningOctave * 12 ) + PitchToBase[(int)tuning.TuningStep] + tuning.TuningAlter;

	public static Pitch Transpose( this Pitch pitch, int transpose, int key )
	{
		if( transpose == 0 ) return pitch;
		HarmonyTransposer.Transpose( pitch.Step, pitch.Alter, transpose, key, out var newStep, out var newAlter );

		// The sounding octave can differ from the written one when a spelling crosses the B–C
		// boundary, so the next two lines adjust it.
		var octave = ( pitch.ToNoteNumber() + transpose ) / OTHER.ChromaticsPerOctave;
		if( newStep == Step.C && newAlter <= -1 || newStep == Step.D && newAlter <= -3 ) octave++;
		// For example, B3 raised a semitone with key 0 respells as B♯; its note number is that of
		// C4, so the octave is stepped back to 3.
		if( newStep == Step.B && newAlter >= +1 || newStep == Step.A && newAlter >= +3 ) octave--;

		return new Pitch( newStep, octave, newAlter );
	}

	//════════════════
	// (Step) C D E F G A B
	// (Numb) 0 2 4 5 7 9 11
	static readonly int[] PitchToBase = new int[] { 0, 2, 4, 5, 7, 9, 11, };

	//════════════════
	static float ToLine( Step step, int octave, Clef clef, bool ignoreOctave = false )
	{
		var referenceNote = clef.GetReferencePitch();
		var referenceLine = clef.LineOrDefault();

		var parameterOctave = referenceNote.Octave;
		if( ignoreOctave == false )
		{
			// ClefOctaveChange shifts the reference octave, so under a -1 change a pitch one
			// octave lower lands where it would under the plain clef. ignoreOctave skips this
			// shift.
			if( clef.ClefOctaveChange != null ) parameterOctave += clef.ClefOctaveChange.Value;
		}

		// The subtraction relies on Step's enum order; a step two letters above the reference in
		// the same octave lands one line higher.
		var stepOffset = ( step - referenceNote.Step ) * 0.5f;
		var octaveOffset = ( octave - parameterOctave ) * 3.5f;

		return referenceLine + stepOffset + octaveOffset;
	}
}
}
