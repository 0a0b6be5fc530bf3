/*
 * Gathers tremolo markings from notes during layout and draws them afterward. Add reads the first
 * Tremolo inside a note's ornaments. A single tremolo is queued for drawing on the note's own
 * stem. A start and stop pair on eighth or dotted-eighth notes becomes a two-note tremolo. A start
 * or stop on any other note type goes to the score's beams renderer instead. Render adds a
 * TremoloView for each queued single and pair to its note's measure canvas.
 */
using System.Collections.Generic;
using Component_MusicXml;

namespace Component_Gakufu
{
    public class TremoloRenderer
    {
        private readonly List<DoubleTremolo> doubleTremolos = new List<DoubleTremolo>();
        private readonly List<SingleTremolo> singleTremolos = new List<SingleTremolo>();
        /// <summary>
        /// The start of a two-note tremolo waits here until its stop arrives, so Add must see the
        /// start note before the stop note. Clear drops any start left unmatched.
        /// </summary>
        private DoubleTremolo latestDoubleTremolo;

        public void Add(NoteView noteView, out int tremoloCount)
        {
            tremoloCount = 0;

            foreach (Notations notations in noteView.Note.Notations)
            {
                if (notations.Values == null)
                {
                    continue;
                }

                foreach (object value in notations.Values)
                {
                    Ornaments ornaments = value as Ornaments;
                    if (ornaments == null)
                    {
                         continue;
                    }

                    foreach (object ornamentValue in ornaments.Values)
                    {
                        Tremolo tremolo = ornamentValue as Tremolo;
                        if (tremolo == null)
                        {
                            continue;
                        }

                        // The out value is the stroke count, and for beamed tremolos it also
                        // counts the note's flags: Value 3 with a flag count of 1 gives 4.
                        tremoloCount = tremolo.Value;

                        if (tremolo.Type == StartStopSingle.Single)
                        {
                            this.singleTremolos.Add(new SingleTremolo(noteView, tremolo));
                        }
                        else if (tremolo.Type == StartStopSingle.Start || tremolo.Type == StartStopSingle.Stop)
                        {
                            if (noteView.NoteType == NoteTypeValue.Eighth || noteView.NoteType == NoteTypeValue.EightDotted)
                            {
                                if (tremolo.Type == StartStopSingle.Start)
                                {
                                    // A second start before any stop replaces the pending one.
                                    latestDoubleTremolo = new DoubleTremolo { Start = noteView, Number = tremoloCount };
                                }
                                else if (tremolo.Type == StartStopSingle.Stop && latestDoubleTremolo != null)
                                {
                                    latestDoubleTremolo.End = noteView;
                                    doubleTremolos.Add(latestDoubleTremolo);
                                    latestDoubleTremolo = null;
                                }
                            }
                            else
                            {
                                BeamValue beamValue = tremolo.Type == StartStopSingle.Start ? BeamValue.Begin : BeamValue.End;
                                int flagCount = noteView.NoteType.GetFlagCount();
                                BeamsRenderer beamsRenderer = noteView.MeasureView.ScoreView.BeamsRenderer;
                                beamsRenderer.AddBeamTremolo(noteView, beamValue, flagCount, tremoloCount);
                                tremoloCount += flagCount;
                            }
                        }

                        // Only the first tremolo found on a note is handled; any later ones on the
                        // same note are not read.
                        return;
                    }
                }
            }
        }

        public void Clear()
        {
            this.singleTremolos.Clear();
            this.doubleTremolos.Clear();
            latestDoubleTremolo = null;
        }

        public void Render(MusicFont musicFont)
        {
            foreach (SingleTremolo singleTremolo in singleTremolos)
            {
                TremoloView tremoloView = new TremoloView(musicFont, singleTremolo.NoteView, singleTremolo.Tremolo);
                singleTremolo.NoteView.MeasureView.VectorCanvas.Add(tremoloView);
            }

            foreach (DoubleTremolo doubleTremolo in doubleTremolos)
            {
                TremoloView tremoloView = new TremoloView(musicFont, doubleTremolo.Start, doubleTremolo.End, doubleTremolo.Number);
                // The pair is drawn in the start note's measure canvas, using the stroke count
                // captured at the start.
                doubleTremolo.Start.MeasureView.VectorCanvas.Add(tremoloView);
            }
        }

        private class DoubleTremolo
        {
            public NoteView End;
            public int Number;
            public NoteView Start;
        }

        private class SingleTremolo
        {
            public readonly NoteView NoteView;
            public readonly Tremolo Tremolo;

            public SingleTremolo(NoteView noteView, Tremolo tremolo)
            {
                NoteView = noteView;
                Tremolo = tremolo;
            }
        }
    }
}
