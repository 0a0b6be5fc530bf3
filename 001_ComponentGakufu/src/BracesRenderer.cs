/*
 * Draws a brace or bracket at the left of a measure for each brace group of staves, spanning from
 * the group's first staff top to its last staff bottom. Once all groups are placed, the measure's
 * left margin grows by the widest symbol plus LeftIndent, and every symbol shifts right by that
 * same amount.
 */
using System.Collections.Generic;
using Component_MusicXml;
using Component_Vector;

namespace Component_Gakufu
{
    public static class BracesRenderer
    {
        private const float LeftIndent = 4f;

        public static void Render(MeasureView measureView, MusicFont musicFont, PartsData staves)
        {
            var groups = staves.BraceGroups;
            var list = new List<VectorItem>();

            var offset = 0f;
            foreach (var group in groups)
            {
                var firstStaff = staves[group.Offset];
                var lastStaff = staves[group.Offset + group.Count - 1];
                var topY = firstStaff.Top;
                var barHeight = lastStaff.Bottom - firstStaff.Top;

                // A one-line staff adds a space on that side of the span, so the symbol reaches
                // past its single line.
                if (firstStaff.Lines == 1)
                {
                    topY -= musicFont.SpaceHeight;
                    barHeight += musicFont.SpaceHeight;
                }

                if (lastStaff.Lines == 1)
                {
                    barHeight += musicFont.SpaceHeight;
                }

                // Groups with no symbol, or with a symbol other than a brace or bracket, add
                // nothing and do not widen the margin.
                if (group.Type == null || group.Type.Value == GroupSymbolValue.None)
                {
                    continue;
                }

                VectorItem barSymbolView = null;
                if (group.Type.Value == GroupSymbolValue.Brace)
                {
                    barSymbolView = new BraceView(musicFont, barHeight);
                }
                else if (group.Type.Value == GroupSymbolValue.Bracket)
                {
                    barSymbolView = new BracketView(musicFont, barHeight);
                }
                else
                {
                    continue;
                }

                barSymbolView.Position.y = topY;

                list.Add(barSymbolView);
                measureView.VectorCanvas.Add(barSymbolView);

                // The widest symbol sets the shared offset.
                var width = barSymbolView.LeftWidth + LeftIndent;

                if (width > offset)
                {
                    offset = width;
                }
            }

            if (offset > 0)
            {
                measureView.AddLeftMargin(offset);
                foreach (var barSymbolView in list)
                {
                    barSymbolView.Position.x += offset;
                }
            }
        }
    }
}
