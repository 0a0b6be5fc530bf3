/*
 * Builds and lays out a whole rendered score inside a Unity component. Load clears the previous
 * score and creates one MeasureView per measure, linked through NextMeasureView. It then runs the
 * measure passes and the tuplet adjustment, positions lyrics, and places the measures in one row
 * or in page-width systems. After that, each renderer draws its collected items and the measure
 * bounds are refreshed. Reload repeats Load with the stored font, data, transpose and mode.
 */
using System.Collections.Generic;
using System.Linq;

using Component_MusicXml;
using Component_Vector;

using UnityEngine;

namespace Component_Gakufu
{
    public class ScoreView : MonoBehaviour
    {
        public enum LayoutMode
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// The renderers are created once and reused for every load. Clear empties them instead of
        /// replacing them.
        /// </summary>
        public readonly BendRenderer           BendRenderer           = new BendRenderer();
        public readonly DirectionsRenderer     DirectionsRenderer     = new DirectionsRenderer();
        public readonly OctaveShiftsRenderer   OctaveShiftsRenderer   = new OctaveShiftsRenderer();
        public readonly SlidesRenderer         SlidesRenderer         = new SlidesRenderer();
        public readonly StrummingRenderer      StrummingRenderer      = new StrummingRenderer();
        public readonly TremoloRenderer TremolosRenderer = new TremoloRenderer();
        public readonly VibratoRenderer        VibratoRenderer        = new VibratoRenderer();
        public readonly BeamsRenderer          BeamsRenderer          = new BeamsRenderer();
        public readonly LyricsRenderer         LyricsRenderer         = new LyricsRenderer();
        /// <summary>
        /// Kept in score order. Tuning labels are always added to index 0.
        /// </summary>
        public readonly List<MeasureView> Measures = new List<MeasureView>();
        public readonly OrnamentsRenderer OrnamentsRenderer = new OrnamentsRenderer();
        public readonly SlursRenderer     SlursRenderer     = new SlursRenderer();
        public readonly TiesRenderer      TiesRenderer      = new TiesRenderer();
        public readonly TupletsRenderer TupletsRenderer = new TupletsRenderer();
        public Material  ScoreMaterial;
        public Color?    SecondaryColor;
        bool initialized;

        public string MetronomeMark { get; set; }

        public LayoutMode  Layout    { get; set; }
        public ScoreViewMode Mode   { get; private set; }
        public MusicFont   MusicFont { get; private set; }
        public ScoreData   ScoreData { get; private set; }
        public int         Transpose { get; private set; }


        /// <summary>
        /// Width depends on screen orientation and size. For example, 1920x1080 (landscape) gives
        /// 5000 and 1080x1920 gives 2500. A square screen counts as portrait.
        /// </summary>
        public static float PageWidth
        {
            get
            {
                int width  = Screen.width;
                int height = Screen.height;
                bool isLandscape      = width > height;
                if (isLandscape)
                {
                    return width < 1750
                               ? 3500
                               : 5000;
                }
                return width < 1750
                           ? 2500
                           : 3500;
            }
        }

        /// <summary>
        /// Looks through every notation on the note for WavyLine entries inside Ornaments and hands
        /// each one to VibratoRenderer. Notation entries with null Values are skipped.
        /// </summary>
        public void CreateOrnamentIfNeeded(NoteheadView noteheadView)
        {
            Notations[] notations = noteheadView.Note.Notations;
            foreach (Notations notation in notations)
            {
                if (notation.Values == null)
                {
                    continue;
                }
                foreach (object o in notation.Values)
                {
                    var ornaments = o as Ornaments;
                    if(ornaments == null) continue;
                    foreach (object ornament in ornaments.Values)
                    {
                        var wavyLine = ornament as WavyLine;
                        if (wavyLine != null)
                        {
                            VibratoRenderer.Add(noteheadView, wavyLine);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the renderers not cleared in Clear itself, and also resets MetronomeMark.
        /// </summary>
        private void ScoreViewGuitarClear()
        {
            DirectionsRenderer.Clear();
            OctaveShiftsRenderer.Clear();
            SlidesRenderer.Clear();
            StrummingRenderer.Clear();
            VibratoRenderer.Clear();
            TremolosRenderer.Clear();
            BendRenderer.Clear();
            MetronomeMark = null;
        }
        /// <summary>
        /// Directions are drawn first, then the other renderers in a fixed order.
        /// </summary>
        private void ScoreViewGuitarRender(MusicFont musicFont)
        {
            DirectionsRenderer.Render(musicFont);
            OctaveShiftsRenderer.Render(musicFont);
            SlidesRenderer.Render(musicFont);
            StrummingRenderer.Render(musicFont);
            VibratoRenderer.Render(musicFont);
            TremolosRenderer.Render(musicFont);
            BendRenderer.Render(musicFont);
        }

        /// <summary>
        /// For each staff that has tunings, a TAB staff gets one label per string at the first
        /// measure's left margin. Any other staff gets a single concatenated "Tuning: " line, which
        /// is also logged. Measures must not be empty when tunings exist.
        /// </summary>
        private void TuningRender()
        {
            for (int i = 0; i < ScoreData.Staves.Count; i++)
            {
                Tuning[] tunings = ScoreData.Tunings.GetTunings(i);
                if (tunings == null) continue;
                StaffData staffData = ScoreData.Staves[i];
                if (staffData.ClefSign == ClefSign.TAB)
                {
                    // Bracketed TAB staves move their labels 24 further left.
                    float offset = staffData.IsBracketed ? -24 : 0;
                    for (int t = 0; t < tunings.Length; t++)
                    {
                        VectorText tuning = new VectorText(MusicFont.TextFont, tunings[t].TuningStep.ToString(),scale:1f/3f,alignment:TextAlignment.Center, verticalAlignment:VerticalTextAlignment.Center);
                        tuning.Position.x = Measures[0].leftMargin - 20 + offset;
                        tuning.Position.y = staffData.LineToY(t+1);
			     Measures[0].VectorCanvas.Add(tuning);
                    }
                }
                else
                {
                    string str = "Tuning: ";
                    for (int t = 0; t < tunings.Length; t++)
                    {
                        str += tunings[t].TuningStep.ToString();
                    }
                    Debug.Log(str);
                                           VectorText tuning = new VectorText(MusicFont.TextFont, str,scale:0.3f, alignment:TextAlignment.Left, verticalAlignment:VerticalTextAlignment.Bottom);
                        tuning.Position.x = Measures[0].leftMargin + 10;
                        // Placed 60 above the staff top, starting 10 right of the margin.
                        tuning.Position.y = staffData.Top - 60;
			     Measures[0].VectorCanvas.Add(tuning);
                }
            }
        }

        public void Reload()
        {
            Load(MusicFont, ScoreData, Transpose, Mode);
        }

        public void Load(MusicFont musicFont, ScoreData scoreData, int transpose, ScoreViewMode mode = ScoreViewMode.Normal)
        {
            // Clear runs first. With null scoreData the view stays empty, but Transpose and Mode
            // still take the new values.
            Clear();

            Transpose = transpose;
            Mode = mode;
            if (scoreData == null)
            {
                return;
            }
            MusicFont = musicFont;
            ScoreData = scoreData;

            // Layout
            scoreData.Staves.CalculateVerticalLayout(musicFont.SpaceHeight);

            // Each measure is linked to the one after it; the last one's NextMeasureView is not
            // set here.
            MeasureView prevMeasureView = null;
            foreach (MeasureData measureData in scoreData.Measures)
            {
                MeasureView measureView = MeasureView.Create(this, measureData);
                Measures.Add(measureView);

                if (prevMeasureView != null)
                {
                    prevMeasureView.NextMeasureView = measureView;
                }
                prevMeasureView = measureView;
            }

            // Tuplets are adjusted before the first per-measure pass.
            TupletsRenderer.Adjust(musicFont);

            foreach (MeasureView measureView in Measures)
            {
                measureView.After1();
            }

            // Lyrics are placed after After1 and before layout; only their local y changes.
            UpdateLyricPositions();

            if (Layout == LayoutMode.Horizontal)
            {
                HorizontalLayout();
            }
            else
            {
                VerticalLayout();
            }

            // After2 runs once measure positions and widths are final.
            foreach (MeasureView measureView in Measures)
            {
                measureView.After2();
            }
            LedgerLinesRenderer.Render(this, musicFont);
            ParenthesesRenderer.Render(this, musicFont);
            BeamsRenderer.Render(musicFont);
            TiesRenderer.Render(musicFont);
            SlursRenderer.Render(musicFont);
            TupletsRenderer.Render(musicFont);
            LyricsRenderer.Render(musicFont);
            OrnamentsRenderer.Render(musicFont);

            // The guitar renderers and tuning labels draw after the standard renderers.
            ScoreViewGuitarRender(musicFont);
            TuningRender();

            // Bounds and redraw run last so every item added above is included.
            foreach (MeasureView measureView in Measures)
            {
                measureView.UpdateBounds();
                measureView.VectorCanvas.Invalidate();
            }
        }

        /// <summary>
        /// Resets the stored data, destroys all measure objects and any other children, then clears
        /// every renderer.
        /// </summary>
        void Clear()
        {
            MusicFont = null;
            ScoreData = null;
            Transpose = 0;

            Mode = ScoreViewMode.Normal;

            foreach (MeasureView measureView in Measures)
            {
                // Destroy is deferred to the end of the frame, but the list is emptied right away.
                Destroy(measureView.gameObject);
            }
            Measures.Clear();

            foreach (Transform child in transform)
            {
                Destroy(child.gameObject);
            }

            BeamsRenderer.Clear();
            TiesRenderer.Clear();
            SlursRenderer.Clear();
            TupletsRenderer.Clear();
            LyricsRenderer.Clear();
            OrnamentsRenderer.Clear();

            ScoreViewGuitarClear();
        }

        /// <summary>
        /// Puts every measure in one row at y 0, with x adding up widths. The component's height is
        /// the tallest measure.
        /// </summary>
        void HorizontalLayout()
        {
            float x = 0;
            float y = 0;
            float maxHeight = 0;
            if (Measures.Count > 0)
            {
                Measures[0].ConvertToSystemStart();
            }
            foreach (MeasureView measureView in Measures)
            {
                float width = measureView.Width;
                if (measureView.Height > maxHeight)
                {
                    maxHeight = measureView.Height;
                }
                measureView.RectTransform.anchoredPosition = new Vector2(x, y);
                x += width;
            }

            var rectTransform = GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(x, maxHeight);
        }

        /// <summary>
        /// The first pass finds, for each staff index, the lowest column-staff bottom plus
        /// lyricOffset. The second pass sets each lyric to the larger of that and the staff bottom
        /// plus 1.75 times lyricOffset, then adds a lane height per LaneIndex. For example, with
        /// SpaceHeight 10 both offsets are 17.5. Column bottoms up to 130 give 147.5, and staff
        /// bottom 100 gives 130.625. Lane 1 then lands at 165. OverrideY, when set, replaces all of
        /// this.
        /// </summary>
        void UpdateLyricPositions()
        {
            float lyricOffset = MusicFont.SpaceHeight * 1.75f;

            var measureBottoms = new Dictionary<int, float>();
            foreach (MeasureView measureView in Measures)
            {
                foreach (MeasureColumnView measureColumnView in measureView.Columns)
                {
                    foreach (MeasureColumnStaffView staffView in measureColumnView.Staves)
                    {
                        float bottom = staffView.Bottom + lyricOffset;
                        // Keeps the largest bottom seen per staff; the first value seen for a
                        // staff is always stored.
                        if (!measureBottoms.TryGetValue(staffView.StaffIndex, out float max) || bottom > max)
                        {
                            measureBottoms[staffView.StaffIndex] = bottom;
                        }
                    }
                }
            }

            float laneHeight = MusicFont.SpaceHeight * 1.75f;
            foreach (MeasureView measureView in Measures)
            {
                foreach (LyricView lyricView in measureView.LyricViews)
                {
                    int staffIndex = lyricView.NoteView.GlobalStaffIndex;
                    float max = measureBottoms[staffIndex];
                    float staffBottom = ScoreData.Staves[staffIndex].Bottom;
                    float scoreBottom = staffBottom + lyricOffset * 1.75f;
                    if (lyricView.OverrideY == null)
                    {
                        lyricView.Position.y =  Mathf.Max(max, scoreBottom);
                        lyricView.Position.y += laneHeight * lyricView.LaneIndex;
                    }
                    else
                    {
                        lyricView.Position.y = lyricView.OverrideY.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Breaks measures into systems greedily. Then it stacks the systems downward, spreads each
        /// system's spare width across its measures, and sizes the component to the page.
        /// </summary>
        void VerticalLayout()
        {
            // Create systems
            float pageWidth = PageWidth;
            var systems = new List<List<MeasureView>>();

            var system = new List<MeasureView>();
            float systemWidth = 0;

            float x = 0;


            if (Measures.Count > 0)
            {
                Measures[0].ConvertToSystemStart();
            }

            foreach (MeasureView measureView in Measures)
            {
                float measureWidth = measureView.Width;
                // For example, with pageWidth 2500 and widths 1000, 1000 and 800, the running 2800
                // exceeds 2700, so the third measure starts a new system. A first measure wider
                // than 2700 pushes an empty system, which the stretch pass skips.
                if (systemWidth + measureWidth > pageWidth + 200) // allow a little, so it may be shrunk
                {
                    systems.Add(system);

                    system = new List<MeasureView>();
                    systemWidth = 0;
                    x = 0;
                    measureView.ConvertToSystemStart();
                }
                system.Add(measureView);

                measureView.RectTransform.anchoredPosition = new Vector2(x, 0);
                x += measureWidth;
                systemWidth += measureWidth;
            }
            systems.Add(system);

            // Label systems
            for (int systemIndex = 0; systemIndex < systems.Count; systemIndex++)
            {
                foreach (MeasureView measureView in systems[systemIndex])
                {
                    measureView.System = systemIndex;
                }
            }

            // Layout
            float y = -20;

            const float systemSpace = 96 + 120;
            // Find sizes first
            var systemHeights = new float[systems.Count];
            var systemTops = new float[systems.Count];
            var systemBottoms = new float[systems.Count];
            for (int systemIndex = 0; systemIndex < systems.Count; systemIndex++)
            {
                // top and bottom start at 0, so only content above the top (a negative Top) or a
                // Bottom below 0 widens a system.
                float maxHeight = 0;
                float top = 0;
                float bottom = 0;
                foreach (MeasureView measureView in systems[systemIndex])
                {
                    var height = measureView.Height;
                    if (height > maxHeight)
                    {
                        maxHeight = height;
                    }

                    var t = measureView.Top;
                    if (t < top)
                        top = t;
                    var b = measureView.Bottom;
                    if (b > bottom)
                        bottom = b;
                }
                systemHeights[systemIndex]  =  maxHeight;
                systemTops[systemIndex]     =     top;
                systemBottoms[systemIndex]  =  bottom;
            }
            // Moves the first system down by however far it reaches above.
            y -= Mathf.Max(0, -systemTops[0]);
            for (int systemIndex = 0; systemIndex < systems.Count; systemIndex++)
            {
                if (systemIndex > 0)
                {
                    // Steps past the previous system (its height or its bottom, whichever is
                    // larger), then past the next system's overhang above, then adds the fixed 216
                    // gap.
                    y -= Mathf.Max(systemHeights[systemIndex - 1], systemBottoms[systemIndex - 1]);
                    y -= Mathf.Max(0, -systemTops[systemIndex]);
                    y -= systemSpace;
                }

                foreach (MeasureView measure in systems[systemIndex])
                {
                    measure.RectTransform.anchoredPosition += new Vector2(0, y);
                }
            }
            // Adds the last system's extent so that -y is the total height.
            y -= Mathf.Max(systemHeights[systems.Count - 1], systemBottoms[systems.Count - 1]);

            // Stretch and condense, horizontally
            foreach (List<MeasureView> sys in systems)
            {
                if (sys.Count == 0)
                    continue;
                if (sys.Count == 1)
                {
                    MeasureView ms = sys[0];
                    // A lone measure grows or shrinks to exactly the page width.
                    ms.Grow(pageWidth - ms.Width);
                }
                else
                {
                    float total = 0.0f;
                    foreach (MeasureView ms in sys)
                        total += ms.Width;

                    // This is the total slack, shared equally below and possibly negative, which
                    // condenses the measures. For example, pageWidth 2500 and widths 1000 and 1200
                    // give 300 in total, so each measure grows by 150.
                    float each = pageWidth - total;
                    float pCount = 1.0f / (sys.Count);
                    float offset = each * pCount;

                    foreach (MeasureView ms in sys)
                        ms.Grow(offset);

                    // Widths changed, so each measure after the first is repositioned right after
                    // its predecessor, keeping its y.
                    for (int i = 1; i < sys.Count; i++)
                    {
                        MeasureView prev = sys[i - 1];
                        var ms = sys[i].RectTransform;
                        ms.anchoredPosition = new Vector2(prev.RectTransform.anchoredPosition.x + prev.Width,
                                                          ms.anchoredPosition.y);
                    }
                }
            }

            var rectTransform = GetComponent<RectTransform>();
            rectTransform.sizeDelta = new Vector2(pageWidth, -y);
        }
    }
}
