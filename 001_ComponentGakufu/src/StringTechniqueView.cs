/*
 * Draws a string playing-technique marking as text in the font's text face at 0.45 scale, and
 * tells callers whether a direction text is one of the listed techniques.
 */
using System.Linq;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
    public class StringTechniqueView: VectorText
    {
        private const float Scale = 0.45f;
        /// <summary>
        /// Matching uses exact, case-sensitive string equality, so "Pizz." or "pizz. " do not
        /// match. Entries listed twice change nothing, because the check only tests membership.
        /// </summary>
        private static readonly string[] AllowedTechniques = new[] {"sul pont.",
                                                                    "sul tasto",
                                                                    "pizz.",
                                                                    "tremolo",
                                                                    "flautando",
                                                                    "arco",
                                                                    "con sord.",
                                                                    "div.",
                                                                    "divisi",
                                                                    "l.v.",
                                                                    "mute",
                                                                    "nat.",
                                                                    "open",
                                                                    "pizz.",
                                                                    "senza sord.",
                                                                    "solo",
                                                                    "sul pont.",
                                                                    "sul tasto",
                                                                    "tre corde",
                                                                    "tremolo",
                                                                    "tutti",
                                                                    "una corda",
                                                                    "unis.",
                                                                    "golpe",
                                                                    "let ring",
                                                                    "P.M."};

        /// <summary>
        /// Any text is accepted here; whether it is a listed technique is a separate check through
        /// IsStringTechnique.
        /// </summary>
        public StringTechniqueView(MusicFont musicFont, string text):base(musicFont.TextFont, text, Scale)
        {
        }

        public static bool IsStringTechnique(string text)
        {
            // A null text returns false, since the array holds no null entry.
            return AllowedTechniques.Contains(text);
        }
    }
}
