/*
 * Turns each loaded CSV line into a list of chord names styled for display and keeps them in
 * Chords, which is rebuilt every time CsvData finishes a load or a clear.
 */
using System.Collections.Generic;

namespace Ongaku.Data
{
    public class ChordsData: CsvData
    {
        #region Public Fields

        public readonly List<List<string>> Chords = new List<List<string>>();

        #endregion


        #region Protected Methods

        protected override void AfterLoad()
        {
            this.Chords.Clear();

            // Every source line yields one list, even a blank one, so Chords indexes match CSV
            // line indexes; cells after the first empty one on a line are dropped.
            foreach(List<string> line in this.Lines)
            {
                List<string> loadedLine = new List<string>();
                this.Chords.Add(loadedLine);

                foreach(string chord in line)
                {
                    if(string.IsNullOrEmpty(chord))
                    {
                        break;
                    }

                    string styled = ChordsData.StyleChord(chord);
                    loadedLine.Add(styled);
                }
            }
        }

        #endregion


        #region Private Methods

        private static string StyleChord(string chord)
        {
            int length = chord.Length;

            if(length == 0)
            {
                return chord;
            }

            // Only the first character is capitalized; "am7" becomes "Am7".
            if(char.IsLower(chord[0]))
            {
                chord = char.ToUpper(chord[0])
                      + chord.Substring(1,
                                        length - 1);
            }

            // The replacements run in this order, and every lowercase b becomes ♭; "Bbmaj7"
            // becomes "B♭M7".
            chord = chord.Replace("Sus",
                                  "sus");
            chord = chord.Replace("maj",
                                  "M");
            chord = chord.Replace("aug",
                                  "+");
            chord = chord.Replace("dim",
                                  "°");
            chord = chord.Replace("#",
                                  "♯");
            chord = chord.Replace("b",
                                  "♭");

            // The check ignores case, so "nc" also becomes "N.C.".
            if(chord.ToUpperInvariant() == "NC")
            {
                chord = "N.C.";
            }

            return chord;
        }

        #endregion
    }
}
