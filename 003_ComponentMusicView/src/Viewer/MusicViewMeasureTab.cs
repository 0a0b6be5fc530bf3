/*
 * Lays out and draws one measure of guitar or bass tablature as a UI graphic. Initialize fetches
 * the measure's notation, builds horizontal buckets, sums them into the measure width, places
 * chord labels (and tuning labels on the first measure), then records draw commands.
 * PrepareRenderingCommands turns staff lines, bar lines, fret numbers, rhythm sprites, ties and
 * triplet brackets into a list that OnPopulateMesh replays whenever Unity rebuilds the mesh. A tie
 * crossing the bar line reads lastNoteDistanceFromEnd from the preceding tab measure, so measures
 * need to be initialized from left to right.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Component_MusicView.Helpers;
using Component_MusicView.Notation;

namespace Component_MusicView.Viewer
{
    public class MusicViewMeasureTab : MusicViewMeasure
    {
        /// <summary>
        /// Built by PrepareRenderingCommands and replayed in order on every mesh rebuild; cleared
        /// at the start of each preparation so commands never pile up.
        /// </summary>
        private readonly List<RenderCommand> commands = new List<RenderCommand>();

        #region Editor

        /// <summary>
        /// Template that is cloned for each harmony, then destroyed at the end of Initialize, so
        /// Initialize can run only once per instance.
        /// </summary>
        [SerializeField]
        private Text chordPrototype;

        /// <summary>
        /// Kept only when the measure changes time signature; otherwise destroyed along with the
        /// numerator label.
        /// </summary>
        [SerializeField]
        private Text denominatorLabel;

        [SerializeField]
        private Text measureNumberLabel;

        [SerializeField]
        private Text numeratorLabel;

        [SerializeField]
        private Text tuningPrototype;
        #endregion
        
        private bool isBass;
        private bool isLastMeasure;
        /// <summary>
        /// Horizontal distance from this measure's last chord to its right edge, read by the next
        /// measure to draw a tie back into this one.
        /// </summary>
        private float lastNoteDistanceFromEnd;
        private int measureNumber;
        private MusicNotationMeasure notationMeasure;
        /// <summary>
        /// Null when the preceding measure is not a tab measure, which turns off ties across the
        /// bar line.
        /// </summary>
        private MusicViewMeasureTab previousMeasure;
        /// <summary>
        /// Pixel-adjusted rect captured when commands are prepared; every draw position is offset
        /// from its min corner.
        /// </summary>
        private Rect rect;

        #region Properties

        /// <summary>
        /// Unity's Graphic textures the generated mesh with the Blank sprite's texture; this is
        /// null until Initialize assigns musicView.
        /// </summary>
        public override Texture mainTexture
        {
            get
            {
                if (musicView != null)
                {
                    return musicView.TabSprites.Blank.texture;
                }
                return null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Measure numbers are 1-based: measure - 1 selects the notation, 1 marks the first measure
        /// and notation.Count marks the last. Returns the final width, which may have been widened
        /// by chord spacing.
        /// </summary>
        public override float Initialize(MusicView musicView, MusicViewMeasure previousMeasure, float x, MusicNotationSong notation, int measure, int channel, int transpose, float scaleFactor, bool isBass, bool isTransposed)
        {
            // Initialize variables.
            this.measureNumber = measure;
            this.musicView = musicView;
            useLegacyMeshGeneration = false;
            this.isLastMeasure = this.measureNumber == notation.Count;
            this.previousMeasure = previousMeasure as MusicViewMeasureTab;

            // Update the measure position and size.
            RectTransform rt = GetComponent<RectTransform>();

            // Cache the notation measure object.
            notationMeasure = notation.GetNotation(channel, transpose, measure - 1, isBass);

            float extraClefSpace = 0;

            // If this is a new signature, add the signature lables.
            if (notationMeasure.IsTimeSignatureChange)
            {
                // Two-digit numerators reserve more room: 12/8 reserves 74 units and shifts both
                // labels 18 right, whereas 3/4 reserves 64 and shifts them 12.
                int charWidth = (notationMeasure.TimeSignature.Numerator >= 10) ? 74 : 64;
                float numeratorClefOffset = (notationMeasure.TimeSignature.Numerator >= 10) ? 18f : 12f;

                extraClefSpace += charWidth;
                numeratorLabel.text = notationMeasure.TimeSignature.Numerator.ToString();
                denominatorLabel.text = notationMeasure.TimeSignature.Denominator.ToString();

                numeratorLabel.transform.localPosition += new Vector3(numeratorClefOffset, 0, 0);
                denominatorLabel.transform.localPosition += new Vector3(numeratorClefOffset, 0, 0);
            }
            else
            {
                Destroy(numeratorLabel.gameObject);
                Destroy(denominatorLabel.gameObject);
            }

            // Create divisions.
            float noteDivisions = notationMeasure.TabSudvisions;
            width = 0;

            MusicViewMeasureBucket lastBucket = null;
            for (int i = 0; i < noteDivisions; i++)
            {
                float bucketLeft = 0;
                float bucketRight = 6;
                float bucketCenter = 26;

                var b = new MusicViewMeasureBucket { Center = bucketCenter, Left = bucketLeft, Right = bucketRight, DisplacementStart = i / noteDivisions };
                if (lastBucket != null) lastBucket.DisplacementEnd = b.DisplacementStart;
                Buckets.Add(b);

                lastBucket = b;
            }

            if (lastBucket != null) lastBucket.DisplacementEnd = 1;

            // Extra width needed for the first two notes in the measure after a clef change.
            Buckets[0].Left += 12 + extraClefSpace;
            Buckets[Buckets.Count - 1].Right += 12;
            // The last note's right padding goes 6 + 12 - 18 = 0, and a 15-unit bucket spanning
            // displacement 1 to 1 makes room for the final bar line.
            if (isLastMeasure)
            {
                // Half empty space of the bucket for the last note. Add end mark.
                Buckets[Buckets.Count - 1].Right -= 18;
                var bucket = new MusicViewMeasureBucket { Center = 15, Left = 0, Right = 15, DisplacementStart = 1, DisplacementEnd = 1 };
                Buckets.Add(bucket);
            }

            // Calculate the X position of the chord.
            width = 0;
            foreach (MusicViewMeasureBucket bucket in Buckets)
            {
                width += bucket.Size;
            }

            // Width and contentWidth are passed by reference so chord spacing can widen the
            // measure; the returned positions are indexed in step with Harmonies.
            float[] chordPositions = ChordSpaceHelper.Calculate(notationMeasure, CalculatePositionX, ref width, ref contentWidth, chordPrototype, Buckets);

            // Position and size are applied only after chord spacing so the RectTransform gets the
            // final width.
            rt.anchoredPosition = new Vector2(x, rt.anchoredPosition.y);
            rt.sizeDelta = new Vector2(width, rt.sizeDelta.y);

            this.x = x;
            // The height is read after resizing; CalculatePositionY and CreateTuning divide it
            // among the strings.
            height = rt.rect.height;
            measureNumberLabel.text = measure.ToString();

            this.isBass = isBass;

            // Create chords.
            for (int i = 0; i < notationMeasure.Harmonies.Count; i++)
            {
                var harmony = notationMeasure.Harmonies[i];
                CreateChord(harmony.Chord, harmony.Displacement, chordPositions[i]);
            }

            // Create tuning labels.
            if (measure == 1)
            {
                CreateTuning((this.isBass) ? GuitarHelper.BassTuning : GuitarHelper.StandardTuning);
            }

            // Destory prototypes.
            Destroy(chordPrototype.gameObject);
            Destroy(tuningPrototype.gameObject);

            // Create rendering commands and then mark the mesh as dirty.
            PrepareRenderingCommands();
            SetAllDirty();

            // Inform the manager of the width of this bar.
            return width;
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            for (var i = 0; i < commands.Count; i++)
            {
                commands[i].Execute(vh);
            }
        }

        /// <summary>
        /// Spreads the strings evenly from 0 to height: with 6 lines and height 100, string 2 sits
        /// at 2 * 100 / 5 = 40.
        /// </summary>
        private float CalculatePositionY(int guitarString)
        {
            // Calculate the y position of a single guitar string.
            return (guitarString * height) / (musicView.LineCount - 1);
        }

        private void CreateChord(string text, float displacement, float x)
        {
            // Create the UI control.
            var chord = Instantiate(chordPrototype.gameObject).GetComponent<Text>();
            // Cloned under the prototype's parent, with the same local position, then moved 8
            // units left of the computed chord X.
            chord.transform.SetParent(chordPrototype.transform.parent, false);
            chord.transform.localPosition = chordPrototype.transform.localPosition;

            // Apply the X position.
            chord.transform.localPosition = new Vector3(x - 8, chord.transform.localPosition.y, chord.transform.localPosition.z);
            chord.text = text;
        }

        private void CreateTuning(int[] tuning)
        {
            // One label per tuning entry, spaced like the strings. With 6 entries and height 100
            // the step is 20, and the offsets truncate to 0, 20, 40… minus 1, giving -1, 19, 39,
            // 59, 79, 99.
            float stringStep = height / (tuning.Length - 1);
            for (int i = 0; i < tuning.Length; i++)
            {
                var note = Instantiate(tuningPrototype.gameObject).GetComponent<Text>();
                note.transform.SetParent(tuningPrototype.transform.parent, false);
                note.transform.localPosition = tuningPrototype.transform.localPosition;

                float guitarStringPosition = (int)(stringStep * i) - 1;
                note.transform.localPosition = new Vector3(note.transform.localPosition.x, note.transform.localPosition.y + guitarStringPosition, note.transform.localPosition.z);
                note.text = MusicNotationHelper.GetNoteName(tuning[i]);
            }
        }

        /// <summary>
        /// The first measure gets a 2-wide line at its left edge. The last measure gets a 6-wide
        /// line at width - 3 and a 2-wide line at width - 11 as an end mark. Every other measure
        /// gets a single 2-wide line at the right edge.
        /// </summary>
        private void DrawBarLines()
        {
            if (measureNumber == 1)
            {
                commands.Add(RenderCommand.DrawLineV(rect.min + new Vector2(1, 0), rect.height, 2, color, musicView.TabSprites.Blank));
            }

            if (isLastMeasure)
            {
                commands.Add(RenderCommand.DrawLineV(rect.min + new Vector2(rect.width - 3, 0), rect.height, 6, color, musicView.TabSprites.Blank));
                commands.Add(RenderCommand.DrawLineV(rect.min + new Vector2(rect.width - 1 - 10, 0), rect.height, 2, color, musicView.TabSprites.Blank));
            }
            else
            {
                commands.Add(RenderCommand.DrawLineV(rect.min + new Vector2(rect.width - 1, 0), rect.height, 2, color, musicView.TabSprites.Blank));
            }
        }

        private void DrawStaffLines()
        {
            // Same spacing as CalculatePositionY, so fret numbers land on these lines: height 100
            // and 6 lines give a step of 20.
            float step = (rect.height) / (musicView.LineCount - 1);

            for (int i = 0; i < musicView.LineCount; i++)
            {
                commands.Add(RenderCommand.DrawLineH(rect.min + new Vector2(0, i * step), rect.width, 2, color, musicView.TabSprites.Blank));
            }
        }

        /// <summary>
        /// Fixed Y for rhythm sprites and ties; triplet brackets sit a further 20 beyond it.
        /// </summary>
        private float DurationY()
        {
            return -20;
        }

        private void PrepareRenderingCommands()
        {
            commands.Clear();
            // Without notation the command list stays empty and nothing is drawn.
            if (notationMeasure == null)
            {
                return;
            }

            rect = GetPixelAdjustedRect();
            DrawStaffLines();
            DrawBarLines();

            foreach (var chord in notationMeasure.Chords)
            {
                // Tied and hidden chords get no fret number, so a tied note shows its number only
                // once.
                if (chord.TiePrevious != null)
                {
                    continue;
                }

                if (chord.HideFromTab)
                {
                    continue;
                }

                // Calculate the position of the chord.
                float x = CalculatePositionX(chord.Displacement);

                foreach (var note in chord.Notes)
                {
                    // Bass mode reads BassNote and guitar mode reads GuitarNote; a string of -1
                    // means that instrument has no position for the note.
                    if ((isBass && note.BassNote.GuitarString == -1) || (!isBass && note.GuitarNote.GuitarString == -1))
                    {
                        continue;
                    }

                    // Draw the point in the guitar string with the fret number.
                    if (isBass)
                    {
                        // The fret is taken modulo the number sprite count, so the index always
                        // stays inside the Numbers array.
                        commands.Add(RenderCommand.DrawSprite(musicView.TabSprites.Numbers[note.BassNote.GuitarFret % musicView.TabSprites.Numbers.Length], rect.min + new Vector2(x, CalculatePositionY(note.BassNote.GuitarString)), new Vector2(26f, 26f), WhiteColor32));
                    }
                    else
                    {
                        commands.Add(RenderCommand.DrawSprite(musicView.TabSprites.Numbers[note.GuitarNote.GuitarFret % musicView.TabSprites.Numbers.Length], rect.min + new Vector2(x, CalculatePositionY(note.GuitarNote.GuitarString)), new Vector2(26f, 26f), WhiteColor32));
                    }
                }
            }

            // Draw rests.
            if (notationMeasure.Chords.Count == 0 || notationMeasure.Chords.All(n => n.Duration.IsRest))
            {
                commands.Add(RenderCommand.DrawSprite(musicView.TabSprites.Rests[0], rect.min + new Vector2(rect.size.x / 2, -28), musicView.TabSprites.Rests[0].GetSize() * 0.5f, color));
                return;
            }

            foreach (var chord in notationMeasure.Chords)
            {
                // One duration index selects from Rests or Notes, so both arrays must cover every
                // index the notation produces.
                int noteIndex = chord.Duration.FullNoteIndex;
                var sprite = chord.Duration.IsRest ? musicView.TabSprites.Rests[noteIndex] : musicView.TabSprites.Notes[noteIndex];

                var baseOffset = Vector2.zero;
                // Rests 0 and 1 are lowered 8 units and note 0 is lowered 6, on top of the shared
                // 2-unit rise.
                if (chord.Duration.IsRest)
                {
                    if (noteIndex == 0 || noteIndex == 1)
                    {
                        baseOffset.y = -8;
                    }
                }
                else
                {
                    if (noteIndex == 0)
                    {
                        baseOffset.y = -6;
                    }
                }

                var pos = new Vector2(CalculatePositionX(chord.Displacement), DurationY());
                var noteSpecificOffset = new Vector2(0, 2);
                if (chord.Duration.BaseDuration > 0.75f) noteSpecificOffset.x -= 2;

                // Render note.
                commands.Add(RenderCommand.DrawSprite(sprite, rect.min + pos + baseOffset + noteSpecificOffset, sprite.GetSize() * 0.5f, color));

                // Render dot.
                if (chord.Duration.IsDot)
                {
                    // The dot sits 8 units right of and 8 below the note sprite, with the same
                    // note-specific offset.
                    var dotOffset = new Vector2(8, -8);
                    commands.Add(RenderCommand.DrawSprite(musicView.TabSprites.Dot, rect.min + pos + dotOffset + noteSpecificOffset, musicView.TabSprites.Dot.GetSize() * 0.5f, color));
                }

                // Draw tie.
                if (chord.TieNext != null)
                {
                    // The tie stops 10 units before the next chord: a chord at 40 tied to one at
                    // 100 gives a width of 90 - 40 = 50.
                    var closingPosition = new Vector2(CalculatePositionX(chord.TieNext.Displacement) - 10, DurationY());
                    float width = closingPosition.x - pos.x;
                    commands.Add(RenderCommand.DrawTie(rect.min + pos + new Vector2(2, -12), width, 4, -1, 1, color, musicView.TabSprites.Blank));
                }

                // Draw cross tie.
                if (chord.TieWithPreviousMeasure && previousMeasure != null)
                {
                    var measurePos = pos;
                    measurePos.x -= 10;

                    var lastMeasureClosePosition = new Vector2(-previousMeasure.lastNoteDistanceFromEnd, DurationY());
                    float width = lastMeasureClosePosition.x - measurePos.x;
                    commands.Add(RenderCommand.DrawTie(rect.min + measurePos + new Vector2(2, -12), width, 4, -1, 1, color, musicView.TabSprites.Blank));
                }
            }

            if (notationMeasure.Chords.Count > 0)
            {
                var lastChord = notationMeasure.Chords[notationMeasure.Chords.Count - 1];
                // Uses the measure's width field, not the tie widths declared inside the loop.
                lastNoteDistanceFromEnd = width - CalculatePositionX(lastChord.Displacement);
            }

            // Draw triplets.
            foreach (var triplet in notationMeasure.TripletGroups)
            {
                // The bracket starts 6 units left of the first chord. Its endpoints are rounded to
                // whole pixels, but lineWidth uses the unrounded span.
                var start = new Vector2(CalculatePositionX(triplet.FirstChord.Displacement) - 6, DurationY() - 20);
                var end = new Vector2(CalculatePositionX(triplet.LastChord.Displacement), DurationY() - 20);

                var fixedStartingPoint = rect.min + start;
                fixedStartingPoint.x = Mathf.RoundToInt(fixedStartingPoint.x);

                var fixedEndPoint = rect.min + end;
                fixedEndPoint.x = Mathf.RoundToInt(fixedEndPoint.x);

                float lineWidth = end.x - start.x;
                float bracketWidth = 1;

                // The two halves leave a 20-unit gap in the middle for the triplet mark: a span of
                // 100 draws 0–40 and 60–100, with the mark at 50.
                commands.Add(RenderCommand.DrawLineH(fixedStartingPoint, lineWidth * 0.5f - 10, bracketWidth, color, musicView.TabSprites.Blank));
                commands.Add(RenderCommand.DrawLineH(fixedStartingPoint + new Vector2(lineWidth * 0.5f + 10, 0), lineWidth * 0.5f - 10, bracketWidth, color, musicView.TabSprites.Blank));
                commands.Add(RenderCommand.DrawLineV(fixedStartingPoint + new Vector2(bracketWidth * 0.5f, 0), 4, bracketWidth, color, musicView.TabSprites.Blank));
                commands.Add(RenderCommand.DrawLineV(fixedEndPoint - new Vector2(bracketWidth * 0.5f, 0), 4, bracketWidth, color, musicView.TabSprites.Blank));

                commands.Add(RenderCommand.DrawSprite(musicView.TabSprites.Triplet, fixedStartingPoint + new Vector2(lineWidth * 0.5f, 0), musicView.TabSprites.Triplet.GetSizeForHeight(8), color));
            }
        }
        #endregion
    }
}
