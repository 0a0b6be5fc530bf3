/*
 * Transposes a spelled pitch around the circle of fifths by as many fifths as the key signature
 * moves. A pitch becomes one number: its letter's index in F C G D A E B, plus seven per sharp and
 * minus seven per flat. Adding the key's change and splitting the number back gives the new letter
 * and accidental.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Component_MusicXml {
public static class HarmonyTransposer
{
	//────────────────
	public static void Transpose( Step step, int alter, int transpose, int key, out Step newStep, out int newAlter )
	{
		if( transpose == 0 )
		{
			newStep = step;
			newAlter = alter;
			return;
		}

		int newKey = KeyExtensions.Transpose( key, transpose );
		int changedFifths = newKey - key;

		int number = ToNumber( step, alter );
		number += changedFifths;

		ToStepAlter( number, out newStep, out newAlter );
	}

	//────────────────
	static int ToNumber( Step step, int alter ) => (7 * alter) + letterToNumber[step];

	//────────────────
	static void ToStepAlter( int number, out Step step, out int alter )
	{
		var tempNumber = number;
		while( tempNumber < 0 ) tempNumber += 7;

		step = numberToLetter[tempNumber % 7];
		// Floor, not truncation, keeps flats right: number -1 maps to letter B (index 6 after
		// adding 7) with alter floor(-1/7) = -1, giving B♭.
		alter = Mathf.FloorToInt( number / 7.0f );
	}

	//════════════════
	static readonly Dictionary<Step, int> letterToNumber = new()
	{
		{ Step.F, 0 }, { Step.C, 1 }, { Step.G, 2 }, { Step.D, 3 }, { Step.A, 4 }, { Step.E, 5 }, { Step.B, 6 },
	};

	//────────────────
	static readonly Step[] numberToLetter = new Step[]
	{
		Step.F, Step.C, Step.G, Step.D, Step.A, Step.E, Step.B,
	};
}
}
