/*
 * Builds tremolo strokes as vector items. The single-note form stacks tremolo sprites beyond the
 * stem end. The two-note form draws parallel bars between two notes, centred on the midpoint of
 * each note's outer noteheads.
 */
using Component_MusicXml;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
    public class TremoloView : VectorGroup
    {
        public TremoloView(MusicFont musicFont, NoteView noteView, Tremolo tremolo)
        {
            Sprite sprite = musicFont.Notations.TremoloSprite;

            int direction = noteView.Direction;
            Vector2 stemEnd = noteView.StemEnd;

            float x = noteView.Column.Position.x + noteView.Position.x + stemEnd.x;
            // The first stroke sits 0.85 space past the stem end, and each later one 0.6 space
            // further: with space height 20, direction 1 and Value 3, the y offsets are +17, +29
            // and +41. Direction values other than 1 go the other way.
            float y = direction == 1 ? stemEnd.y + musicFont.SpaceHeight * 0.85f : stemEnd.y - musicFont.SpaceHeight * 0.85f;
            float offset = 0;
            for (int i = 0; i < tremolo.Value; i++)
            {
                Items.Add(new VectorSprite(sprite, new Vector2(x, y + offset)));

                offset = direction == 1 ? offset + musicFont.SpaceHeight * 0.6f : offset - musicFont.SpaceHeight * 0.6f;
            }

            this.SizeToFit();
        }

        public TremoloView(MusicFont musicFont, NoteView startNote, NoteView endNote, int count)
        {
            float padding = musicFont.SpaceHeight * 0.7f;

            float x1 = startNote.Column.Position.x + startNote.Right + padding;
            float x2 = endNote.Column.Position.x + endNote.Left - padding;

            // Each end's y lies halfway between the first and last notehead of its chord.
            float y1 = (startNote.Noteheads[0].Position.y + startNote.Noteheads[startNote.Noteheads.Count - 1].Position.y) * 0.5f;
            float y2 = (endNote.Noteheads[0].Position.y + endNote.Noteheads[endNote.Noteheads.Count - 1].Position.y) * 0.5f;

            float thickness = musicFont.SpaceHeight * 0.5f;
            Vector2 start = new Vector2(x1, y1);
            Vector2 end = new Vector2(x2, y2);

            // The anti-alias sprite is used only for sloped bars.
            Sprite sprite = !Mathf.Approximately(start.y, end.y) ? musicFont.AntiAliasLineSprite : null;

            // Bars are spaced 0.75 space apart and centred on the midline: with space height 20
            // and count 3, they sit at -15, 0 and +15.
            float tremoloOffset = (count - 1) * musicFont.SpaceHeight * 0.75f * -0.5f;
            for (int i = 0; i < count; i++)
            {
                Vector2 tremoloOffsetVector = new Vector2(0, i * musicFont.SpaceHeight * 0.75f + tremoloOffset);
                
                VectorLine vectorLine = VectorLine.Horizontal(start + tremoloOffsetVector, end + tremoloOffsetVector, thickness);
                vectorLine.Sprite = sprite;

                Items.Add(vectorLine);
            }

            this.SizeToFit();
        }
    }
}
