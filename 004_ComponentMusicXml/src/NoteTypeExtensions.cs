/*
 * Layout helpers for note types: a horizontal advance built from base units, the flag count for
 * short notes, and whether a stem is drawn.
 */
using UnityEngine;

namespace Component_MusicXml {
public static class NoteTypeExtensions
{
	public static float GetAdvance( this NoteTypeValue noteType, bool hasDots )
	{
		// Maxima through whole ignore hasDots. Any type not listed, such as shorter notes, gets
		// 2.0, or 2.125 when dotted.
		var advance = noteType switch
		{
			NoteTypeValue.Maxima => 7.750f,
			NoteTypeValue.Long => 7.500f,
			NoteTypeValue.Breve => 7.250f,
			NoteTypeValue.Whole => 7.000f,
			NoteTypeValue.Half => hasDots ? 6.000f : 5.000f,
			NoteTypeValue.Quarter => hasDots ? 4.000f : 3.500f,
			NoteTypeValue.Eighth => hasDots ? 3.000f : 2.500f,
			NoteTypeValue.Note16 => hasDots ? 2.350f : 2.250f,
			_ => hasDots ? 2.125f : 2.000f,
		};

		// For example, an undotted quarter gives 3.5 × 37 × 1.1 = 142.45.
		return 37.0f * advance * 1.1f;
	}

	/// <summary>
	/// An eighth note has one flag and each halving adds one more; longer notes have none.
	/// </summary>
	public static int GetFlagCount( this NoteTypeValue noteTypeValue ) => noteTypeValue switch
	{
		NoteTypeValue.Eighth => 1,
		NoteTypeValue.Note16 => 2,
		NoteTypeValue.Note32 => 3,
		NoteTypeValue.Note64 => 4,
		NoteTypeValue.Note128 => 5,
		NoteTypeValue.Note256 => 6,
		NoteTypeValue.Note512 => 7,
		NoteTypeValue.Note1024 => 8,
		_ => 0,
	};

	public static bool HasStem( this NoteTypeValue noteTypeValue )
	{
		// Only maxima and whole notes are stemless; breve and long still return true.
		return noteTypeValue != NoteTypeValue.Maxima && noteTypeValue != NoteTypeValue.Whole;
	}
}
}
