/*
 * Holds the notes of one staff inside a measure column, putting regular notes straight into the
 * layout and setting grace notes aside per voice. The owning column calls
 * FixMultiVoiceNoteheadCollisions and then LayoutGraceNotes once regular notes are in place,
 * because grace layout measures the staff's left extent with SizeToFit after any shift. NextStaff
 * and PreviousStaff chain this staff index across columns and are set by the column's link pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Component_Vector;

namespace Component_Gakufu
{
    public class MeasureColumnStaffView : VectorGroup
    {
        public MeasureColumnView Column;
        public MeasureColumnStaffView NextStaff;
        public MeasureColumnStaffView PreviousStaff;
        public int StaffIndex;
        public readonly List<NoteView> Notes = new List<NoteView>();

        /// <summary>
        /// Grace notes are keyed by voice and kept out of Items here; LayoutGraceNotes adds them
        /// once their x positions are known.
        /// </summary>
        private readonly Dictionary<int, List<NoteView>> graceNotesPerVoice = new Dictionary<int, List<NoteView>>();

        public float MinPadding => Notes.Count == 0 ? 0f : Notes.Max(n => n.MinPadding);

        public void Add(NoteView noteView)
        {
            if (noteView.IsGrace)
            {
                List<NoteView> voices;

                if (!graceNotesPerVoice.TryGetValue(noteView.Voice, out voices))
                {
                    voices = new List<NoteView>();
                    graceNotesPerVoice[noteView.Voice] = voices;
                }

                voices.Add(noteView);
            }
            else
            {
                Notes.Add(noteView);
                Items.Add(noteView);
            }
        }

        /// <summary>
        /// Only the voice pairs 1/2 and 3/4 are compared, each through the first note found for
        /// that voice; notes of other voices are never shifted.
        /// </summary>
        public void FixMultiVoiceNoteheadCollisions()
        {
            if (Notes.Count <= 1)
            {
                return;
            }

            var v2 = Notes.FirstOrDefault(n => n.Voice == 2);
            var v1 = Notes.FirstOrDefault(n => n.Voice == 1);
            ResolveCollision(v1, v2);

            var v4 = Notes.FirstOrDefault(n => n.Voice == 4);
            var v3 = Notes.FirstOrDefault(n => n.Voice == 3);
            ResolveCollision(v3, v4);
        }

        public void LayoutGraceNotes()
        {
            if (graceNotesPerVoice.Count == 0)
            {
                return;
            }

            SizeToFit();

            var left = LeftWidth;

            foreach (var notes in graceNotesPerVoice.Values)
            {
                var x = -left;
                NoteView previousView = null;
                var lastNote = notes[0];
                var firstNote = notes[notes.Count - 1];

                // notes[Count - 1] is placed first, nearest the main notes, so an upward flagged
                // note there gets 20 extra units of clearance.
                if (firstNote.Direction == NoteDirection.Up && firstNote.HasFlag)
                {
                    x -= 20f;
                }

                for (var i = notes.Count - 1; i >= 0; i--)
                {
                    var noteView = notes[i];
                    noteView.SizeToFit();
                    // Each step moves left by this note's right width, a 20-unit gap and the
                    // previous note's left width; e.g. right width 10 after a note with left width
                    // 12 gives x -= 42.
                    x -= noteView.RightWidth + 20f + (previousView != null ? previousView.LeftWidth : 0f);
                    noteView.Position.x = x;
                    Items.Add(noteView);
                    previousView = noteView;
                }

                // When notes[0] has a positive tick, a clear-colored sprite is placed 10 units
                // left of its left edge, at the height of its first notehead.
                if (lastNote.Tick > 0)
                {
                    var graceNoteLinkSprite = firstNote.MeasureView.ScoreView.MusicFont.WhiteSprite;
                    var p = lastNote.FirstNotehead.Position + lastNote.Position - new Vector2(lastNote.LeftWidth + 10, 0);
                    var graceNoteLink = new VectorSprite(graceNoteLinkSprite, p, Vector2.one, Vector2.zero) { Color = UnityEngine.Color.clear };
                    Items.Add(graceNoteLink);
                }
            }

            SizeToFit();
        }

        private static void ResolveCollision(NoteView a, NoteView b)
        {
            if (a == null || b == null)
            {
                return;
            }

            var top = a.BottomNoteLine;
            var bottom = b.TopNoteLine;

            // b shifts right by 37 only when its top line is within 0.75 of a's bottom line and
            // not equal to it; e.g. with a bottom of 3, b's top 2 returns early, while 2.5 shifts
            // b.
            if (bottom < top - 0.75f)
            {
                return;
            }

            if (Mathf.Approximately(top, bottom))
            {
                return;
            }

            const int offset = 37;
            b.Position.x += offset;
        }
    }
}
