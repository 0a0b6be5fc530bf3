/*
 * Maps a note number to one of twelve Indian sargam syllables by counting semitones above a tonic
 * taken from the key's fifths and the transposition.
 */
using System.Text;
using Component_MusicXml;

namespace Component_Gakufu
{
	public static class IndianHelper
	{
		private static readonly string[] IndianNames = new string[]
		{
			"S", "r", "R", "g", "G", "m", "M", "P", "d", "D", "n", "N"
		};

		public static string GetNoteName(int note, int fifths, int transpose)
		{
			var start = 48 + (fifths*7 + transpose).Normalize(true);
			// The two loops fold the note into [start, start + 12), so index is always 0 to 11;
			// with start 48, note 74 becomes 62 and then 50, giving index 2, "R".
			while (note < start)
			{
				note += 12;
			}
			var ceil = start + 12;

			while (note >= ceil)
			{
				note -= 12;
			}

			var index = (note - start);
			var builder = new StringBuilder();
			builder.Append(IndianNames[index]);
			return builder.ToString();
		}
	}
}
