/*
 * Draws direction words as text in the educational font at 0.45 scale, optionally framed, and
 * decides which texts count as words.
 */
using Component_MusicXml;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
    public class WordsView : VectorGroup
    {
        private const float Scale = 0.45f;

        public WordsView(MusicFont musicFont, string text, EnclosureShape? enclosure)
        {
            VectorText vectorText = new VectorText(musicFont.EducationalFont, text, Scale);
            this.Items.Add(vectorText);

            // Only rectangle and square enclosures draw a frame; other shapes show the bare text.
            if (enclosure != null)
            {
                switch (enclosure.Value)
                {
                    case EnclosureShape.Rectangle:
                    case EnclosureShape.Square:
                        this.AddRectangleEnclosure(musicFont, vectorText);
                        break;
                }
            }

            this.SizeToFit();
        }

        public static bool IsWords(string text)
        {
            // Null text, and text containing "=" together with "qaa" or "qs", are rejected; of the
            // rest, only the empty string also returns false.
            if (text == null || IsMetricModulation(text))
            {
                return false;
            }

            return !string.IsNullOrEmpty(text);
        }

        private static bool IsMetricModulation(string text)
        {
            if (!text.Contains("="))
            {
                return false;
            }

            return text.Contains("qaa") || text.Contains("qs");
        }

        private void AddRectangleEnclosure(MusicFont musicFont, VectorItem item)
        {
            float thickness = 4;

            // The frame corners sit 10 units outside the text's extents on every side.
            Vector2 left = new Vector2(-item.LeftWidth - 10, -item.TopHeight - 10);
            Vector2 right = new Vector2(item.RightWidth + 10, -item.TopHeight - 10);
            Vector2 left2 = new Vector2(-item.LeftWidth - 10, item.BottomHeight + 10);
            Vector2 right2 = new Vector2(item.RightWidth + 10, item.BottomHeight + 10);

            // The vertical sides are shifted inward by half the 4-unit thickness so they stay
            // within the span of the horizontal lines.
            Vector2 offset = new Vector2(thickness * 0.5f, 0);

            this.Items.Add(VectorLine.Horizontal(left, right, thickness));
            this.Items.Add(VectorLine.Horizontal(left2, right2, thickness));
            this.Items.Add(VectorLine.Vertical(left + offset, left2 + offset, thickness));
            this.Items.Add(VectorLine.Vertical(right - offset, right2 - offset, thickness));
        }
    }
}
