/*
 * Lays out a row of sharps, flats or naturals for a key signature after transposing the fifths
 * count. If the transposed key has no accidentals and there is no previous key, nothing is drawn.
 * If it has none after another key, naturals cancel that key's accidentals. Each glyph's vertical
 * slot comes from KeyExtensions.GetTarget.
 */
using UnityEngine;
using Component_Vector;
using Component_MusicXml;

namespace Component_Gakufu
{
    public class KeySignatureView: VectorGroup
    {
        public KeySignatureView(MusicFont renderer, int fifths, Clef clef, int? previousFifths, int transpose)
        {
            fifths = fifths.Transpose(transpose);
            if(fifths == 0 && !previousFifths.HasValue)
            {
                return;
            }

            var previous = (previousFifths.HasValue ? previousFifths.Value : 0).Transpose(transpose);
            var sprite = GetAccidentalSprite(renderer, fifths);
            var target = KeyExtensions.GetTarget(clef.Sign, clef.LineOrDefault(), fifths, previous);
            if(target == null)
            {
                return;
            }

            // Naturals get a 6-unit gap between glyphs; sharps and flats get 2.
            var margin = fifths == 0 ? 6 : 2;
            var space = sprite.GetSize().x + margin;
            // When cancelling, the count comes from the previous key, so a previous key of -3
            // gives three naturals. The count is clamped to at most 7.
            for(int i = 0, count = Mathf.Clamp(Mathf.Abs(fifths == 0 ? previous : fifths), 0, 7); i < count; ++i)
            {
                var accidental = new VectorSprite(sprite, new Vector2(i * space, 0));
                // A target value of 5 lands at y 0, and each step away from 5 moves the glyph by
                // one SpaceHeight.
                accidental.Position.y = (5f - target[i]) * renderer.SpaceHeight;
                this.Items.Add(accidental);
            }

            this.SizeToFit();
        }

        static Sprite GetAccidentalSprite(MusicFont renderer, int fifths)
        {
            if(fifths == 0)
            {
                return renderer.Accidentals.NaturalSprite;
            }

            if(fifths > 0)
            {
                return renderer.Accidentals.SharpSprite;
            }

            return renderer.Accidentals.FlatSprite;
        }
    }
}
