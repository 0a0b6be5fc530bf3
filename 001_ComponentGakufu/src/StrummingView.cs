/*
 * Draws a strumming mark as text in the guitar-strings font at 0.8 scale. IsStrumming accepts only
 * the four bow placement names below, matched exactly and case-sensitively.
 */
using System.Linq;
using Component_Vector;

namespace Component_Gakufu
{
    public class StrummingView : VectorText
    {
        private const float Scale = 0.8f;
        
        private static readonly string[] StrummingNotation =
        {
            "Up-bow above",
            "Down-bow above",
            "Up-bow below",
            "Down-bow below"
        };

        public StrummingView(MusicFont musicFont, string text):base(musicFont.GuitarStrings.Font, text, Scale)
        {
        }

        public static bool IsStrumming(string text)
        {
            return StrummingNotation.Contains(text);
        }
    }
}
