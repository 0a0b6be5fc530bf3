/*
 * Helpers for key signatures counted in fifths, positive for sharps and negative for flats.
 * Transpose shifts a fifths count by seven per semitone, and Normalize folds the result back into
 * -7..7 by steps of twelve. GetName and GetStep use that folded value as an index into their name
 * and tonic tables. GetTarget picks a per-clef table of staff positions for drawing a signature's
 * sharps or flats.
 */
using System;
using UnityEngine;

namespace Component_MusicXml {
public static class KeyExtensions
{
	public static string GetName( this Key key, int transpose )
	{
		// A key with no fifths counts as zero accidentals.
		int fifths = Transpose( key.Fifths ?? 0, transpose );
		bool minor = key.Mode != null && key.Mode.Value == Mode.Minor;
		string fifthsText = GetFifthsText( fifths, minor );
		string modeText = GetModeText( minor );
		return fifthsText + " " + modeText;
	}

	//────────────────
	public static Step GetStep( int fifths, int transpose )
	{
		fifths = Transpose( fifths, transpose );
		// Negative fifths index the flat table by their size, so fifths must already lie in -7..7.
		return fifths >= 0 ? NoteSteps.Sharps[fifths] : NoteSteps.Flats[-fifths];
	}

	//────────────────
	public static float[] GetTarget( ClefSign sign, int line, int fifths, int previousFifths )
	{
		var isShearp = fifths != 0 ? fifths > 0 : previousFifths > 0; // 常設記号がフラット0つとかシャープ0つだったりしたら、前小節を参照する。

		// Only the G2, F4, C3 and C4 clefs have tables; any other clef gets null. Each table holds
		// seven staff positions, one for each accidental slot.
		if( sign == ClefSign.G && line == 2 ) return isShearp ? g2Sharps : g2Flats;
		if( sign == ClefSign.F && line == 4 ) return isShearp ? f4Sharps : f4Flats;
		if( sign == ClefSign.C && line == 3 ) return isShearp ? c3Sharps : c3Flats;
		if( sign == ClefSign.C && line == 4 ) return isShearp ? c4Sharps : c4Flats;
		return null;
	}

	//────────────────
	static readonly float[] g2Sharps = new float[] { 5.0f, 3.5f, 5.5f, 4.0f, 2.5f, 4.5f, 3.0f, };
	static readonly float[] g2Flats = new float[] { 3.0f, 4.5f, 2.5f, 4.0f, 2.0f, 3.5f, 1.5f, };
	static readonly float[] f4Sharps = new float[] { 4.0f, 2.5f, 4.5f, 3.0f, 1.5f, 3.5f, 2.0f, };
	static readonly float[] f4Flats = new float[] { 2.0f, 3.5f, 1.5f, 3.0f, 1.0f, 2.5f, 0.5f, };
	static readonly float[] c3Sharps = new float[] { 4.5f, 3.0f, 5.0f, 3.5f, 2.0f, 4.0f, 2.5f, };
	static readonly float[] c3Flats = new float[] { 2.5f, 4.0f, 2.0f, 3.5f, 1.5f, 3.0f, 1.0f, };
	static readonly float[] c4Sharps = new float[] { 2.0f, 4.0f, 2.5f, 4.5f, 3.0f, 5.0f, 3.5f, };
	static readonly float[] c4Flats = new float[] { 3.5f, 5.0f, 3.0f, 4.5f, 2.5f, 4.0f, 2.0f, };

	//────────────────
	public static int Normalize( this int fifths, bool allowSevenAccidentals = true )
	{
		var value = fifths;
		// Twelve fifths return to the same pitch class, so folding by 12 keeps the key's sound;
		// for example 9 becomes -3. With allowSevenAccidentals false, ±7 also folds, so 7 becomes
		// -5.
		if( allowSevenAccidentals )
		{
			while( value > +7 ) value -= 12;
			while( value < -7 ) value += 12;
		}
		else
		{
			while( value >= +7 ) value -= 12;
			while( value <= -7 ) value += 12;
		}
		return value;
	}

	//────────────────
	public static int Transpose( this int fifths, int transpose )
	{
		// Seven fifths per semitone moves the key: key 0 raised two semitones gives 14, which
		// normalizes to 2.
		return Math.Abs( transpose ) % OTHER.ChromaticsPerOctave == 0
			? KeyExtensions.Normalize( fifths ) // オクターブ単位の移調は調が変わらない
			: KeyExtensions.Normalize( fifths + ( transpose * 7 ) );
	}

	//────────────────
	static string GetFifthsText( int fifths, bool minor )
	{
		// The index must lie within 0..7, which the Normalize range guarantees.
		if( minor ) return fifths >= 0 ? NoteNames.MinorSharps[fifths] : NoteNames.MinorFlats[-fifths];
		else return fifths >= 0 ? NoteNames.MajorSharps[fifths] : NoteNames.MajorFlats[-fifths];
	}

	//────────────────
	static string GetModeText( bool minor ) => minor ? "minor" : "major";

	//════════════════
	static class NoteNames
	{
		/// <summary>
		/// The index is the number of sharps or flats.
		/// </summary>
		public static readonly string[] MajorSharps = new string[] { "C", "G", "D", "A", "E", "B", "F#", "C#", };
		public static readonly string[] MajorFlats = new string[] { "C", "F", "Bb", "Eb", "Ab", "Db", "Gb", "Cb", };

		public static readonly string[] MinorSharps = new string[] { "A", "E", "B", "F#", "C#", "G#", "D#", "A#", };
		public static readonly string[] MinorFlats = new string[] { "A", "D", "G", "C", "F", "Bb", "Eb", "Ab", };
	}

	static class NoteSteps
	{
		/// <summary>
		/// These are tonic letters only; the sign of fifths supplies the accidental, so index 7 is
		/// C for both seven sharps and seven flats.
		/// </summary>
		public static readonly Step[] Sharps = new Step[] { Step.C, Step.G, Step.D, Step.A, Step.E, Step.B, Step.F, Step.C };
		public static readonly Step[] Flats = new Step[] { Step.C, Step.F, Step.B, Step.E, Step.A, Step.D, Step.G, Step.C };
	}
}
}
