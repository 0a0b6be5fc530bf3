using System.Collections.Generic;
using System.Text;

namespace Component_MusicXml {
public static class HarmonyExtensions
{
	/// <summary>
	/// Builds a chord symbol as root, kind, optional degree list, then " / " and bass. Returns null
	/// when there is no harmony or no root.
	/// </summary>
	public static string GetText( this Harmony harmony, int transpose, int key )
	{
		if( harmony == null ) return null;
		if( harmony.Root == null ) return null;
		
		var sb = new StringBuilder();
		AppendPitch( sb, harmony.Root.RootStep, harmony.Root.RootAlter, transpose, key );

		// Copied so GetDegreesText can rewrite the kind (aug with ♯7 becomes maj7) before the kind
		// text is chosen.
		var kindValue = harmony.Kind.Value;

		// 【Degree】 9th chord: The Degree element shouldn't always be included but should remain optional for documents that distinguish between 9th, 11th, and 13th chords.

		// 【Degree】Harmony degree-alter element: For both Chord Symbols and Roman Numerals, a degree may need to be altered from its default chord or scale position.

		// 【Degree】Harmony degree elements: If both the Chord Symbol and Roman Numeral areneeded, the Frame or Numeral element should be used.While the Chord Symbol component of the degree is optional, it should be included when directly encoding existing chord symbols that use vertical stacking.

		// 【Degree】Harmony degree-value element: The degree-valueis typically 1–7, but other chords can include the 9, 11, and 13 degrees.The degree-value also has an optional default - y attribute.

		// 【Degree】Harmony degree-value element: When Roman numerals are used, the degree - value element is an alternate for specifying the root of the chord.It is used when the Roman numerals imply a change of key.

		string degrees = GetDegreesText( harmony.Degrees, ref kindValue );
		// Kind text must be appended after GetDegreesText, which may have changed kindValue.
		sb.Append( GetKindText( kindValue ) );
		if( string.IsNullOrEmpty( degrees ) == false ) { sb.Append( " " ); sb.Append( degrees ); }

		if( harmony.Bass != null )
		{
			sb.Append( " / " );
			AppendPitch( sb, harmony.Bass.BassStep, harmony.Bass.BassAlter, transpose, key );
		}

		return sb.ToString();
	}

	//────────────────
	static void AppendPitch( StringBuilder stringBuilder, Step step, int alter, int transpose, int key )
	{
		Step newStep;
		int newAlter;

		// Both root and bass go through the same transposer, so they shift by the same number of
		// fifths.
		HarmonyTransposer.Transpose( step, alter, transpose, key, out newStep, out newAlter );
		stringBuilder.Append( newStep );
		string alterText = GetAlterText( newAlter );
		stringBuilder.Append( alterText );
	}

	//────────────────
	static string GetAlterText( int alter ) => alter switch
	{
		1 => "♯",
		-1 => "♭",
		2 => "Ψ",
		-2 => "Π",
		3 => "♯Ψ",
		-3 => "♭Π",
		_ => null,
	};

	//────────────────
	// e.g. " (♯5 omit 3 ♯9)"
	static string GetDegreesText( Degree[] degrees, ref KindValue kindValue )
	{
		if( degrees == null ) return null;
		if( degrees.Length == 0 ) return null;

		var useParenthese = true;
		var texts = new List<string>();
		foreach( Degree degree in degrees )
		{
			var sb = new StringBuilder();

			if( kindValue == KindValue.Augmented
				&& degree.DegreeValue == 7
				&& degree.DegreeAlter == 1
			)
			{
				// aug + ♯7 -> maj7 ♯5
				kindValue = KindValue.MajorSeventh;
				texts.Add( "♯5" );
				continue;
			}

			// Plain "add" is written only for an unaltered added degree other than 7; an added 7
			// or an altered degree shows just its alteration and number.
			if( degree.DegreeType == DegreeTypeValue.Subtract ) sb.Append( "omit " );
			else if( degree.DegreeType == DegreeTypeValue.Add && degree.DegreeValue != 7 && degree.DegreeAlter == 0 ) sb.Append( "add " );

			sb.Append( GetAlterText( degree.DegreeAlter ) );
			sb.Append( degree.DegreeValue );

			// Always true, because the degree number is appended; every degree yields one entry.
			if( sb.Length > 0 ) texts.Add( sb.ToString() );
		}

		// Matching is on the exact finished strings, so "omit 3" plus "add 4" only becomes sus4
		// when both had no alteration.
		if( texts.Contains( "omit 3" ) )
		{
			if( texts.Contains( "add 4" ) )
			{
				texts.Remove( "omit 3" );
				texts.Remove( "add 4" );
				texts.Insert( 0, "sus4" );
			}
			else if( texts.Contains( "add 2" ) )
			{
				texts.Remove( "omit 3" );
				texts.Remove( "add 2" );
				texts.Insert( 0, "sus2" );
			}
		}

		// 【私のガバルール】 ♭9 ♯9 ♭5 ♯5 があったら alt に置き換える
		if( texts.Contains( "♭9" ) && texts.Contains( "♯9" ) && texts.Contains( "♭5" ) && texts.Contains( "♯5" ) )
		{
			texts.Remove( "♭9" );
			texts.Remove( "♯9" );
			texts.Remove( "♭5" );
			texts.Remove( "♯5" );
			texts.Add( "alt" );
		}

		// Walks backward and replaces entries in place, so indexes stay valid.
		for( int i = texts.Count - 1; i >= 0; i-- )
		{
			string text = texts[i];
			switch( text )
			{
				// 【私のガバルール】 maj6 (add9) はdim7に酷似していて分かりにくい。 (9)入りだと、⌒般的な和音表記の「括弧+数字」なので、ギターリストが間違える
				case "add 9":
					if( kindValue == KindValue.MajorSixth || kindValue == KindValue.MinorSixth )
					{
						texts[i] = "/9";
						useParenthese = false; // ( を除去
					}
					break;
			}
		}

		string joined = string.Join( " ", texts.ToArray() );

		// 【私のガバルール】 ( 7 ) しないよう、 ( ) を除去
		if( joined == "7" ) useParenthese = false;

		return useParenthese ? " (" + joined + ")" : joined;
	}

	//────────────────
	static string GetKindText( KindValue kindValue ) => kindValue switch
	{
		KindValue.Major => null,
		KindValue.Minor => " m",
		KindValue.Augmented => "+",
		KindValue.Diminished => "°",

		KindValue.Dominant => " 7",
		KindValue.MajorSeventh => "Δ7",
		KindValue.MinorSeventh => " m7",
		KindValue.DiminishedSeventh => "°7",
		KindValue.AugmentedSeventh => "+7",
		KindValue.HalfDiminished => "ø7",
		KindValue.MajorMinor => " mΔ7",
		KindValue.MajorSixth => "6",
		KindValue.MinorSixth => " m6",

		KindValue.DominantNinth => "9",
		KindValue.MajorNinth => "Δ9",
		KindValue.MinorNinth => " m9",
		KindValue.DominantEleventh => "11",
		KindValue.MajorEleventh => "Δ11",
		KindValue.MinorEleventh => " m11",
		KindValue.DominantThirteenth => "13",
		KindValue.MajorThirteenth => "Δ13",
		KindValue.MinorThirteenth => " m13",

		KindValue.SuspendedSecond => " sus2",
		KindValue.SuspendedFourth => " sus4",
		KindValue.Power => "5",

		_ => null,
	};
}
}
