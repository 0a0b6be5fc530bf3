/*
 * Collects notes that begin a slide or glissando and later draws a straight or wavy line from each
 * one to an ending note. AddIfNeeded records only start markings, and Render finds the end by
 * position. The start note's rank among the slide-bearing noteheads on its staff picks the
 * notehead of the same rank on the next staff, or in the next measure's first column. The line
 * ends are then nudged away from level heights and away from exact multiples of the space height.
 * A line that crosses to another system is split into two pieces, one on each measure's canvas.
 */
using System.Collections.Generic;
using System.Linq;
using Component_MusicXml;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
    public class SlidesRenderer
    {
        private readonly List<SlidesData> slidesList = new List<SlidesData>();
        private readonly List<SlidesData> tempGlissando = new List<SlidesData>();

        public void AddIfNeeded(NoteheadView noteheadView)
        {
            Note note = noteheadView.Note;
            if (note.Notations == null)
            {
                return;
            }

            foreach (Notations notations in note.Notations)
            {
                if (notations.Values == null)
                {
                    return;
                }

                foreach (object value in notations.Values)
                {
                    Slide slide = value as Slide;
                    if (slide != null)
                    {
                        // Stop markings are not recorded here; the ending note is chosen later in
                        // Render.
                        if (slide.Type == StartStop.Start)
                        {
                            Add(noteheadView, false);
                        }
                    }

                    Glissando glissando = value as Glissando;
                    if (glissando != null)
                    {
                        if (glissando.Type == StartStop.Start)
                        {
                            Add(noteheadView, true);
                        }
                    }
                }
            }
        }

        public void Clear()
        {
            this.slidesList.Clear();
            this.tempGlissando.Clear();
        }

        public void Render(MusicFont musicFont)
        {
            foreach (SlidesData slidesData in slidesList)
            {
                NoteheadView startNote = slidesData.StartingNote;
                // index is the start note's first position in this list, and -1 means it was not
                // found there.
                List<NoteheadView> noteheadViews = CalculateSlides(startNote.NoteView.StaffView.Notes, startNote.StaffIndex);
                int index = noteheadViews.FindIndex(n => n == startNote);

                // With no next staff, the end is looked for in the next measure's first column;
                // with no next measure either, EndingNote stays null and the slide is skipped
                // below.
                if (startNote.NoteView.StaffView.NextStaff == null)
                {
                    if (startNote.NoteView.Column.MeasureView.NextMeasureView != null)
                    {
                        List<NoteheadView> nextStaffHeads = CalculateSlides(startNote.NoteView.Column.MeasureView.NextMeasureView.Columns[0].Notes, startNote.StaffIndex);
                        // An empty candidate list or a start note missing from its own list leaves
                        // the slide undrawn.
                        if (nextStaffHeads.Count == 0 || index < 0)
                        {
                            continue;
                        }
                        // The end takes the same rank in the next list, or the first entry when
                        // that rank is missing: with index 2 and two candidates, nextStaffHeads[0]
                        // is used; with three, nextStaffHeads[2].
                        slidesData.EndingNote = index > (nextStaffHeads.Count - 1) ? nextStaffHeads[0] : nextStaffHeads[index];
                    }
                }
                else
                {
                    List<NoteheadView> nextStaffHeads = CalculateSlides(startNote.NoteView.StaffView.NextStaff.Notes, startNote.StaffIndex);
                    if (nextStaffHeads.Count == 0 || index < 0)
                    {
                        continue;
                    }
                    slidesData.EndingNote = index > (nextStaffHeads.Count - 1) ? nextStaffHeads[0] : nextStaffHeads[index];
                }

                if (slidesData.EndingNote == null)
                {
                    continue;
                }

                // The line ends sit 10 units right of the start note and 10 units left of the end
                // note, using column-relative x plus the column position.
                Vector2 startPosition = new Vector2(startNote.NoteView.Column.Position.x + startNote.NoteView.Right + 10, startNote.Position.y);
                Vector2 endPosition = new Vector2(slidesData.EndingNote.NoteView.Column.Position.x + slidesData.EndingNote.NoteView.Left - 10, slidesData.EndingNote.Position.y);
                // Level ends are pushed half a space in opposite directions to give the line a
                // slope; an end pitch at or above the start's, including an equal pitch, takes the
                // first branch.
                if (Mathf.Approximately(startPosition.y, endPosition.y))
                {
                    if (startNote.Note.Pitch.ToNoteNumber() <= slidesData.EndingNote.Note.Pitch.ToNoteNumber())
                    {
                        startPosition.y += musicFont.SpaceHeight * 0.5f;
                        endPosition.y -= musicFont.SpaceHeight * 0.5f;
                    }
                    else
                    {
                        startPosition.y -= musicFont.SpaceHeight * 0.5f;
                        endPosition.y += musicFont.SpaceHeight * 0.5f;
                    }
                }
                float startDirection = slidesData.StartingNote.NoteView.Direction >= 0 ? 1 : -1;
                float endDirection = slidesData.EndingNote.NoteView.Direction >= 0 ? 1 : -1;
                // A y that is an exact multiple of the space height moves a quarter space against
                // the note's direction sign: with space height 20, y 40 and direction 1, y becomes
                // 35.
                if (Mathf.Approximately(startPosition.y % musicFont.SpaceHeight, 0f))
                {
                    startPosition.y += musicFont.SpaceHeight * -0.25f * startDirection;
                }
                if (Mathf.Approximately(endPosition.y % musicFont.SpaceHeight, 0f))
                {
                    endPosition.y += musicFont.SpaceHeight * -0.25f * endDirection;
                }

                // Records whether the line runs from higher to lower y, which sets the nudge
                // applied to the second piece.
                float lineDirection = startPosition.y >= endPosition.y ? 1 : -1;

                MeasureView startMeasureView = startNote.NoteView.Column.MeasureView;
                MeasureView endMeasureView = slidesData.EndingNote.NoteView.Column.MeasureView;
                bool multiMeasure = false;
                if (startMeasureView != endMeasureView)
                {
                    // On another system, the first piece stops a quarter space before the start
                    // measure's right edge, and the rest is drawn in the end measure.
                    if (startMeasureView.System != endMeasureView.System)
                    {
                        endPosition.x = startMeasureView.Width - (musicFont.SpaceHeight * 0.25f);
                        multiMeasure = true;
                    }
                    else
                    {
                        // In the same system, the end x is moved into the start measure's
                        // coordinates by adding that measure's width: a width of 300 and an end x
                        // of 40 give 340.
                        endPosition.x += startNote.NoteView.Column.MeasureView.Width;
                    }
                }

                // The VectorItem cast gives both branches of the conditional a common type.
                startNote.NoteView.Column.MeasureView.VectorCanvas.Add(slidesData.IsWavy ? GlissandoView.Create(musicFont, startPosition, endPosition) : (VectorItem)SlideView.Create(musicFont, startPosition, endPosition));
                if (multiMeasure)
                {
                    // The second piece is one space long and ends a quarter space before the
                    // ending note's left edge. It starts at the end height, moved an eighth of a
                    // space in lineDirection.
                    startPosition.y = endPosition.y;
                    endPosition.x = slidesData.EndingNote.NoteView.Left + slidesData.EndingNote.NoteView.Column.Position.x - (musicFont.SpaceHeight * 0.25f);
                    startPosition.x = endPosition.x - (musicFont.SpaceHeight * 1f);
                    startPosition.y += lineDirection * musicFont.SpaceHeight * 0.125f;

                    slidesData.EndingNote.NoteView.Column.MeasureView.VectorCanvas.Add(slidesData.IsWavy ? GlissandoView.Create(musicFont, startPosition, endPosition) : (VectorItem)SlideView.Create(musicFont, startPosition, endPosition));
                }
            }
        }

        private void Add(NoteheadView noteheadView, bool isWavy)
        {
            SlidesData slidesData = new SlidesData(noteheadView, isWavy);
            this.slidesList.Add(slidesData);
        }

        /// <summary>
        /// Returns the slide- or glissando-bearing noteheads of the given staff, from every NoteView
        /// in the list. A notehead can be added once for each Notations entry that has a slide.
        /// </summary>
        private List<NoteheadView> CalculateSlides(List<NoteView> notes, int staffIndex)
        {
            List<NoteheadView> noteheads = new List<NoteheadView>();
            foreach (NoteView noteView in notes)
            {
                if (noteView.StaffView.StaffIndex != staffIndex)
                {
                    continue;
                }

                foreach (NoteheadView notehead in noteView.Noteheads)
                {
                    if (notehead.Note.Notations == null)
                    {
                        continue;
                    }

                    foreach (Notations notations in notehead.Note.Notations)
                    {
                        if (notations.Values == null)
                        {
                            continue;
                        }

                        if (notations.Values.OfType<Slide>().Any() || notations.Values.OfType<Glissando>().Any())
                        {
                            noteheads.Add(notehead);
                        }
                    }
                }
            }

            return noteheads;
        }

        private class SlidesData
        {
            /// <summary>
            /// Stays null until Render finds a matching notehead for the start.
            /// </summary>
            public NoteheadView EndingNote;
            public bool IsWavy;
            public NoteheadView StartingNote;

            public SlidesData(NoteheadView noteheadView, bool isWavy)
            {
                IsWavy = isWavy;
                StartingNote = noteheadView;
            }
        }
    }
}
