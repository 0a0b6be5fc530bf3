/*
 * Lays out a time signature either as numerator and denominator texts placed one space height
 * before and after the origin on the y axis, each centred against the wider of the two, or as a
 * single sprite when the symbol is common or cut.
 */
using Component_MusicXml;
using UnityEngine;
using Component_Vector;

namespace Component_Gakufu
{
    /// <summary>
    /// A numeric time signature drawn as two text lines, or a single symbol sprite for common or
    /// cut time.
    /// </summary>
    public class TimeSignatureView : VectorGroup
    {
        public TimeSignatureView(MusicFont renderer, string numerator, string denominator, TimeSymbol? timeSymbol)
        {
            if (timeSymbol != TimeSymbol.Common && timeSymbol != TimeSymbol.Cut)
            {
                var font = renderer.TimeSignature.Font;
                var ppi = renderer.SpaceHeight;

                var w1 = font.MeasureText(numerator);
                var w2 = font.MeasureText(denominator);

                // Only the narrower text is indented, by half the width difference; e.g. numerator
                // width 20 and denominator width 30 give l1 = 5 and l2 = 0.
                var l1 = Mathf.Max(0f, (w2 - w1) / 2);
                var l2 = Mathf.Max(0f, (w1 - w2) / 2);

                Items.Add(new VectorText(font, numerator, 1.0f, TextAlignment.Left, VerticalTextAlignment.Top) { Position = new Vector2(l1, -ppi) });
                Items.Add(new VectorText(font, denominator, 1.0f, TextAlignment.Left, VerticalTextAlignment.Top) { Position = new Vector2(l2, +ppi) });
            }
            else
            {
                var sprite = renderer.TimeSignature.GetSprite(timeSymbol);
                Items.Add(new VectorSprite(sprite, Vector2.zero));
            }
        }
    }
}
