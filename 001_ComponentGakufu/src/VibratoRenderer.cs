/*
 * Pairs wavy-line start and stop markings into vibrato spans and draws them. Add keys open spans
 * by staff index and wavy-line number. A start opens a span unless one is already open for that
 * key. A stop closes the open span, or makes a one-note span if none is open, and other types are
 * ignored. Render places each closed span beside its notes and passes it to
 * MeasureView.RenderMultiMeasureSpan, whose callback adds a VibratoView to each measure it is
 * given. Starts that are never stopped are not drawn.
 */
using System.Collections.Generic;
using Component_MusicXml;
using Component_Vector;
using UnityEngine;

namespace Component_Gakufu
{
    public class VibratoRenderer
    {
        private readonly Dictionary<string, Vibrato> tempVibratos = new Dictionary<string, Vibrato>();
        private readonly List<Vibrato> vibratos = new List<Vibrato>();

        public void Add(NoteheadView noteheadView, WavyLine wavyLine)
        {
            // A missing number counts as 1, so staff 2 with number 1 gives the key "2_1".
            int num = wavyLine.Number ?? 1;
            string key = CalculateKey(noteheadView, num);
            if (wavyLine.Type == StartStopContinue.Start)
            {
                if (!this.tempVibratos.ContainsKey(key))
                {
                    Vibrato vibrato = new Vibrato(wavyLine);
                    vibrato.NoteheadViewStart = noteheadView;
                    this.tempVibratos[key] = vibrato;
                }
            }
            else if(wavyLine.Type == StartStopContinue.Stop)
            {
                if (this.tempVibratos.ContainsKey(key))
                {
                    Vibrato vibrato = this.tempVibratos[key];
                    this.tempVibratos.Remove(key);
                    vibrato.NoteheadViewEnd = noteheadView;
                    this.vibratos.Add(vibrato);
                }
                else
                {
                    Vibrato vibrato = new Vibrato(wavyLine);
                    vibrato.NoteheadViewStart = noteheadView;
                    vibrato.NoteheadViewEnd = noteheadView;
                    this.vibratos.Add(vibrato);
                }
            }
        }

        public void Clear()
        {
            this.tempVibratos.Clear();
            this.vibratos.Clear();
        }

        public void Render(MusicFont musicFont)
        {
            foreach (Vibrato vibrato in this.vibratos)
            {
                // x sums the notehead, note and column offsets to get a measure-relative position.
                float x1 = vibrato.NoteheadViewStart.Position.x + vibrato.NoteheadViewStart.NoteView.Position.x + vibrato.NoteheadViewStart.NoteView.Column.Position.x;
                float x2 = vibrato.NoteheadViewEnd.Position.x + vibrato.NoteheadViewEnd.NoteView.Position.x + vibrato.NoteheadViewEnd.NoteView.Column.Position.x;

                float y = Mathf.Min(vibrato.NoteheadViewStart.Position.y, vibrato.NoteheadViewEnd.Position.y);
                // y goes one space beyond the smaller notehead height, or one space beyond the
                // staff top when that height is not below Top - 0.1: with Top 0 and space height
                // 20, a y of 40 gives -20 and a y of -50 gives -70.
                y = (y > vibrato.NoteheadViewStart.Staff.Top - 0.1f ? vibrato.NoteheadViewStart.Staff.Top - musicFont.SpaceHeight : y - musicFont.SpaceHeight);

                // A one-note span, or two ends at the same x, gets a fixed width of 18.5 units.
                float width = Mathf.Approximately(x1, x2) ? 18.5f : x2 - x1;

                MeasureView.RenderMultiMeasureSpan(vibrato.NoteheadViewStart.NoteView.MeasureView, new Vector2(x1, y), vibrato.NoteheadViewEnd.NoteView.MeasureView, new Vector2(x1 + width, y),
                        -musicFont.SpaceHeight * 1.25f, -musicFont.SpaceHeight * 1.5f, (m, s, e, i, c) =>
                        {
                            // Each segment's width is its end x minus its start x, and it is
                            // positioned at its start point.
                            VibratoView vibratoView = new VibratoView(musicFont, e.x - s.x);
                            vibratoView.Position = s;
                            m.VectorCanvas.Add(vibratoView);
                });
            }
        }

        private string CalculateKey(NoteheadView noteheadView, int wavyLineNumber)
        {
            return noteheadView.StaffIndex + "_" + wavyLineNumber;
        }

        private class Vibrato
        {
            public NoteheadView NoteheadViewEnd;
            public NoteheadView NoteheadViewStart;
            public WavyLine WavyLine;

            public Vibrato(WavyLine wavyLine)
            {
                this.WavyLine = wavyLine;
            }
        }
    }
}
