/*
 * Shows a song's measures as a horizontal strip, keeps a marker and per-measure highlight in step
 * with playback, and scrolls the strip. Rebuild fills the measures list in one of two ways: from
 * the ScoreView's own measures when the channel has a MusicXML score or tab for the current mode,
 * or otherwise from one prefab instance per song measure. It then lays out the loop area, the
 * marker and the scroll. Initialize must run first, because Update does nothing until it has the
 * isPlaying and currentPosition callbacks. Taps map through measure X ranges either to a Seek tick
 * or to a wider measure loop, and drags scroll by hand and pause auto scroll.
 */
using System;
using System.Collections.Generic;
using Component_Gakufu;
using Component_MusicView.Notation;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Component_MusicView.Viewer
{
    /// <summary>
    /// Shows a song's channel as score, tab or lyrics bars side by side in its content, moves a marker with
    /// the playback position and scrolls to keep it in view. MusicXML scores and tabs of the channel are shown
    /// through the Gakufu ScoreView instead of the MIDI notation. Positions are 1-based measures plus the
    /// fraction inside the measure (3.5 is halfway through the third).
    /// </summary>
    public class MusicView : MonoBehaviour, IPointerClickHandler, IBeginDragHandler, IDragHandler
    {
        /// <summary>
        /// NextZoom cycles through these in order (1, 1.25, 1.5, 0.75, then back to 1); Initialize
        /// starts at 1 on tablets and 1.25 otherwise.
        /// </summary>
        static readonly float[] ZoomLevels = { 1f, 1.25f, 1.5f, 0.75f };

        public ScoreSprites ScoreSprites;
        public TabSprites TabSprites;

        [SerializeField] RectTransform content;
        [SerializeField] Text keyNameLabel;
        [SerializeField] RectTransform loopArea;
        [SerializeField] MusicViewMeasureLyrics lyricsMeasurePrefab;
        [SerializeField] RectTransform marker;
        [SerializeField] MusicFont musicFont;
        [SerializeField] MusicViewMeasureScore scoreMeasurePrefab;
        [SerializeField] ScoreView scoreView;
        [SerializeField] MusicViewMeasureTab tabMeasurePrefab;

        /// <summary>
        /// Index i holds song measure i + 1, with X in the content's unscaled units. Prefab entries
        /// belong to this view and are destroyed on rebuild; ScoreView adapters are not.
        /// </summary>
        readonly List<IMusicViewMeasure> measures = new List<IMusicViewMeasure>();
        bool autoScroll = true;
        /// <summary>
        /// Playback position at Time.time == baseTime; Update extrapolates from this pair until the
        /// next audio report.
        /// </summary>
        float basePosition = 1;
        float baseTime;
        Func<float> currentPosition;
        bool isLoopingMeasure;
        Func<bool> isPlaying;
        int loopEnd;
        int loopStart;
        /// <summary>
        /// Null keeps each prefab's own colour.
        /// </summary>
        Color? measureColor;
        ScoreNoteNameMode noteNameMode = ScoreNoteNameMode.None;
        float position = 1;
        /// <summary>
        /// Set by the audio thread after it writes reportedPosition, and cleared by Update when it
        /// adopts that value.
        /// </summary>
        volatile bool reported;
        float reportedPosition = 1;
        /// <summary>
        /// Left edge of the visible window in unscaled content units; ApplyScroll clamps it.
        /// </summary>
        float scroll;
        float speed = 1;
        int transpose;
        /// <summary>
        /// Fling speed in content units per second, set by dragging and decayed in Update.
        /// </summary>
        float velocity;
        int zoomIndex;

        public event Action<long> Seek;
        /// <summary>
        /// Arguments are active, loop start tick, loop end tick; LoopMeasure gives the same loop as
        /// 1-based measure numbers.
        /// </summary>
        public event Action<bool, long, long> Loop;
        public event Action<bool, int, int> LoopMeasure;
        public event Action OnTapped;

        public int Channel { get; private set; } = 1;

        public MusicViewMode CurrentMode { get; set; }

        public bool HideKeyName
        {
            set
            {
                if (keyNameLabel != null)
                {
                    keyNameLabel.gameObject.SetActive(!value);
                }
            }
        }

        public bool IsLoopingAll { get; private set; }

        /// <summary>
        /// 4 in bass modes, otherwise 6.
        /// </summary>
        public int LineCount => CurrentMode.IsBass() ? 4 : 6;

        public MusicNotationSong Notation { get; private set; }

        public ScoreNoteNameMode NoteNameMode
        {
            get => noteNameMode;
            set
            {
                noteNameMode = value;
                // ScoreView measures are rebuilt to take the new mode, because it is only passed
                // to ScoreView.Load.
                if (scoreView != null && scoreView.gameObject.activeSelf)
                {
                    Rebuild();
                }

                // Prefab score measures switch in place; adapters are not MusicViewMeasureScore,
                // so they are skipped.
                foreach (var measure in measures)
                {
                    (measure as MusicViewMeasureScore)?.SetNoteNameMode(value);
                }
            }
        }

        public float Speed
        {
            set => speed = value;
        }

        public float Zoom => ZoomLevels[zoomIndex];

        /// <summary>
        /// Visible width in unscaled units: a 1000 px wide view at zoom 1.25 shows 800 units.
        /// </summary>
        float ViewWidth => GetComponent<RectTransform>().rect.width / Zoom;

        public void ChangeColor(Color color)
        {
            measureColor = color;
            Rebuild();
        }

        /// <summary>
        /// Puts the marker a quarter of the view from the left edge; for example, marker x 2000
        /// with ViewWidth 800 gives scroll 1800, before clamping.
        /// </summary>
        public void FocusOnMarker()
        {
            velocity = 0;
            autoScroll = true;
            scroll = PositionToX(position) - ViewWidth * 0.25f;
            ApplyScroll();
        }

        public void Initialize(bool isTablet, Func<bool> isPlaying, Func<float> currentPosition, Func<int> currentBeats)
        {
            this.isPlaying = isPlaying;
            this.currentPosition = currentPosition;
            // The zoom only takes effect at the next ApplyScroll or Rebuild.
            zoomIndex = isTablet ? 0 : 1;
        }

        public void NextZoom()
        {
            // ApplyScroll rescales the content and re-clamps scroll, since ViewWidth changes with
            // the zoom.
            zoomIndex = (zoomIndex + 1) % ZoomLevels.Length;
            ApplyScroll();
        }

        /// <summary>
        /// Runs on the audio thread: it only takes the new playback position for the next frame.
        /// </summary>
        public void OnAudioProcessed()
        {
            // reportedPosition is written before the volatile flag so Update, once it sees the
            // flag, reads this value.
            reportedPosition = currentPosition();
            reported = true;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Manual scrolling takes over until ResumeAutoScroll, FocusOnMarker or Stop.
            autoScroll = false;
            velocity = 0;
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Converts screen pixels to content units; dragging right (positive delta) lowers
            // scroll.
            var distance = eventData.delta.x / Zoom;
            scroll -= distance;
            // Max avoids dividing by a zero frame time. Example: delta 20 px at zoom 1 over 0.016
            // s gives velocity -1250.
            velocity = -distance / Mathf.Max(Time.deltaTime, 0.001f);
            ApplyScroll();
        }

        /// <summary>
        /// A tap seeks to the tapped time; while one measure is looped it widens the loop to the tapped
        /// measure instead.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // The local point is in the content's unscaled space, the same space as measure X.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(content, eventData.position, eventData.pressEventCamera, out var point);
            // Taps outside every measure, or on a measure past the song's measure list, are
            // ignored.
            var index = measures.FindIndex(m => point.x >= m.X && point.x < m.X + m.Width);
            if (index < 0 || Notation == null || index >= Notation.Song.Measures.Count)
            {
                return;
            }

            // A measure loop only grows: loop 3..3, tap measure 6 gives 3..6, then tap measure 1
            // gives 1..6.
            if (isLoopingMeasure)
            {
                OnTapped?.Invoke();
                loopStart = Mathf.Min(loopStart, index + 1);
                loopEnd = Mathf.Max(loopEnd, index + 1);
                RaiseLoop();
                return;
            }

            var songMeasure = Notation.Song.Measures[index];
            // Bisection turns the x inside the bar into a 0..1 time fraction.
            var displacement = measures[index].GetDisplacementInMeasure(point.x - measures[index].X);
            // EndTick is inclusive, hence the +1: a measure spanning ticks 0..1919 at displacement
            // 0.5 seeks to tick 960.
            Seek?.Invoke(songMeasure.StartTick + (long)(displacement * (songMeasure.EndTick - songMeasure.StartTick + 1)));
            OnTapped?.Invoke();
        }

        public void ResumeAutoScroll()
        {
            autoScroll = true;
        }

        /// <summary>
        /// Position and scroll go back to the start; the loop flags and range stay as they were.
        /// </summary>
        public void SetNotation(MusicNotationSong notation)
        {
            Notation = notation;
            position = basePosition = 1;
            scroll = 0;
            Rebuild();
        }

        public void SetTranspose(int value)
        {
            transpose = value;
            Rebuild();
        }

        /// <summary>
        /// The channel chooses which score, tab and notes Rebuild shows.
        /// </summary>
        public void Show(int channel)
        {
            Channel = channel;
            Rebuild();
        }

        public void StartLoopingAll()
        {
            if (Notation == null)
            {
                return;
            }

            isLoopingMeasure = false;
            IsLoopingAll = true;
            loopStart = 1;
            // Covers measures 1 through Notation.Count, the same count Rebuild uses for prefab
            // measures.
            loopEnd = Notation.Count;
            RaiseLoop();
        }

        public void StartLoopingMeasure()
        {
            if (Notation == null)
            {
                return;
            }

            isLoopingMeasure = true;
            IsLoopingAll = false;
            // Loops the measure holding the marker, clamped to the song: position 3.7 gives 3, and
            // position 0.4 gives 1.
            loopStart = loopEnd = Mathf.Clamp(Mathf.FloorToInt(position), 1, Notation.Count);
            RaiseLoop();
        }

        /// <summary>
        /// Playback stopped: back to the start with auto scroll; a loop stays.
        /// </summary>
        public void Stop()
        {
            // Drops any pending audio report so it cannot override the stopped position.
            reported = false;
            // Without Initialize there is no callback, so the position falls back to 1.
            position = basePosition = currentPosition?.Invoke() ?? 1;
            velocity = scroll = 0;
            autoScroll = true;
            UpdateMarker();
            ApplyScroll();
        }

        public void StopLooping()
        {
            // loopStart and loopEnd are kept, but UpdateLoopArea hides the area once both flags
            // are false.
            isLoopingMeasure = IsLoopingAll = false;
            Loop?.Invoke(false, 0, 0);
            LoopMeasure?.Invoke(false, 0, 0);
            UpdateLoopArea();
        }

        /// <summary>
        /// The view size changed, so the measures are laid out again and the marker is brought back
        /// into view.
        /// </summary>
        public void UpdateResolution()
        {
            Rebuild();
            FocusOnMarker();
        }

        public void ZeroVelocity()
        {
            velocity = 0;
        }

        /// <summary>
        /// Content width is the right edge of the last measure. Scroll is clamped to
        /// 0..contentWidth - ViewWidth (e.g. 5000 and 800 give at most 4200), or to 0 when the
        /// content is narrower than the view.
        /// </summary>
        void ApplyScroll()
        {
            var last = measures.Count > 0 ? measures[measures.Count - 1] : null;
            var contentWidth = last != null ? last.X + last.Width : 0;
            scroll = Mathf.Clamp(scroll, 0, Mathf.Max(0, contentWidth - ViewWidth));
            content.localScale = new Vector3(Zoom, Zoom, 1);
            content.sizeDelta = new Vector2(contentWidth, content.sizeDelta.y);
            // Multiplied by Zoom because the content is scaled while scroll is in unscaled units.
            content.anchoredPosition = new Vector2(-scroll * Zoom, content.anchoredPosition.y);
        }

        /// <summary>
        /// Maps a position to content x. For example, 3.5 gives index 2 and fraction 0.5. Past the
        /// end, such as 10.2 with 8 measures, it gives the right edge of the last measure; below 1
        /// it gives the left edge of the first.
        /// </summary>
        float PositionToX(float value)
        {
            if (measures.Count == 0)
            {
                return 0;
            }

            var index = Mathf.Clamp(Mathf.FloorToInt(value) - 1, 0, measures.Count - 1);
            var measure = measures[index];
            return measure.X + measure.CalculatePositionX(Mathf.Clamp(value - (index + 1), 0, 1));
        }

        /// <summary>
        /// Callers check for null Notation first. Measure numbers are turned into ticks by the
        /// song.
        /// </summary>
        void RaiseLoop()
        {
            Loop?.Invoke(true, Notation.Song.GetMeasureStart(loopStart), Notation.Song.GetMeasureEnd(loopEnd));
            LoopMeasure?.Invoke(true, loopStart, loopEnd);
            UpdateLoopArea();
        }

        /// <summary>
        /// Builds every bar of the channel for the current mode, transpose and colour.
        /// </summary>
        void Rebuild()
        {
            // Only prefab measures are destroyed here; adapter measures are replaced when
            // ScoreView.Load runs.
            foreach (var measure in measures)
            {
                if (measure is MusicViewMeasure)
                {
                    Destroy(measure.GameObject);
                }
            }

            measures.Clear();
            var mode = CurrentMode;
            // Score modes use the channel's score XML, tab modes its tab XML, and any other mode
            // (lyrics) uses none.
            var xml = Notation == null ? null : mode.IsScore() ? Notation.GetScore(Channel) : mode.IsTab() ? Notation.GetTab(Channel) : null;
            // The tab transpose is added only in tab modes.
            var tabTranspose = mode.IsTab() && Notation != null ? Notation.GetTabTranspose(Channel) : 0;
            if (scoreView != null)
            {
                // The ScoreView is loaded even with null XML, and is hidden in that case.
                scoreView.gameObject.SetActive(xml != null);
                scoreView.Load(musicFont, xml, transpose + tabTranspose,
                               noteNameMode == ScoreNoteNameMode.Indian ? ScoreViewMode.Indian :
                               noteNameMode == ScoreNoteNameMode.Western ? ScoreViewMode.Western : ScoreViewMode.Normal);
                if (xml != null)
                {
                    scoreView.Measures.ForEach(m => measures.Add(new GakufuMeasureAdapter(m)));
                }
            }

            // An empty list here means the ScoreView supplied nothing, so prefab measures are
            // built instead.
            if (Notation != null && measures.Count == 0)
            {
                MusicViewMeasure prefab = mode.IsScore() ? scoreMeasurePrefab : mode.IsTab() ? tabMeasurePrefab : (MusicViewMeasure)lyricsMeasurePrefab;
                MusicViewMeasure previous = null;
                var x = 0f;
                for (var i = 1; i <= Notation.Count; i++)
                {
                    var measure = Instantiate(prefab, content, false);
                    measure.color = measureColor ?? measure.color;
                    // Each Initialize gets the running left edge and the previous measure, and
                    // returns its width, so measures sit edge to edge. Transposed score modes add
                    // 12 to the transpose value.
                    x += measure.Initialize(this, previous, x, Notation, i, Channel, transpose + tabTranspose + (mode.IsTransposedScore() ? 12 : 0),
                                            Zoom, mode.IsBass(), mode.IsTransposedScore());
                    (measure as MusicViewMeasureScore)?.SetNoteNameMode(noteNameMode);
                    measures.Add(measure);
                    previous = measure;
                }
            }

            if (keyNameLabel != null && Notation != null)
            {
                // The label shows the key at tick 0 shifted by the user transpose only, spelled
                // with flats when SharpsFlats is negative and suffixed "m" when MajorMinor is 1.
                var key = Songs.KeySignature.Transpose(Notation.Song.GetKeySignatureAt(0), transpose);
                keyNameLabel.text = MusicNotationHelper.GetNoteName(key.BaseNote, key.SharpsFlats < 0) + (key.MajorMinor == 1 ? "m" : "");
            }

            // These run after the list is refilled because all three read the new measure
            // positions and widths.
            UpdateLoopArea();
            UpdateMarker();
            ApplyScroll();
        }

        void Update()
        {
            // Nothing happens until there is a notation with measures and Initialize has supplied
            // the callbacks.
            if (Notation == null || Notation.Count == 0 || currentPosition == null)
            {
                return;
            }

            var playing = isPlaying();
            if (playing)
            {
                // Each audio report resets the base and the clock, so between reports the position
                // is extrapolated from the latest one.
                if (reported)
                {
                    reported = false;
                    basePosition = reportedPosition;
                    baseTime = Time.time;
                }

                var songMeasure = Notation.Song.Measures[Mathf.Clamp(Mathf.FloorToInt(basePosition) - 1, 0, Notation.Song.Measures.Count - 1)];
                var tick = songMeasure.StartTick + (long)((basePosition - Mathf.Floor(basePosition)) * (songMeasure.EndTick - songMeasure.StartTick));
                // Measures per second = tempo / 60 × speed / beats per measure. With tempo 120,
                // speed 1 and 4 beats this is 0.5, so 1.5 s after base 3.0 the position is 3.75.
                var measuresPerSecond = Notation.Song.GetTempoAt(tick) / 60f * speed / songMeasure.TimeSignature.Beats;
                position = basePosition + (Time.time - baseTime) * measuresPerSecond;
            }
            else
            {
                // When not playing, the position follows the callback directly.
                position = basePosition = currentPosition();
            }

            UpdateMarker();
            // Auto scroll applies only while playing; otherwise any fling keeps moving the view.
            if (playing && autoScroll)
            {
                scroll = PositionToX(position) - ViewWidth * 0.25f;
            }
            else
            {
                scroll += velocity * Time.deltaTime;
                // The fling decays by 1 - 4·dt each frame, about 0.933 at 60 fps, and stops at
                // once if dt is 0.25 s or more.
                velocity *= Mathf.Max(0, 1 - 4 * Time.deltaTime);
            }

            ApplyScroll();
        }

        void UpdateLoopArea()
        {
            // The area shows only while looping with a range inside the built measures, so a range
            // longer than a newly loaded song hides it.
            var looping = (isLoopingMeasure || IsLoopingAll) && loopStart >= 1 && loopEnd <= measures.Count;
            if (loopArea == null)
            {
                return;
            }

            loopArea.gameObject.SetActive(looping);
            if (looping)
            {
                var first = measures[loopStart - 1];
                var last = measures[loopEnd - 1];
                loopArea.anchoredPosition = new Vector2(first.X, loopArea.anchoredPosition.y);
                // Spans from the first loop measure's left edge to the last loop measure's right
                // edge.
                loopArea.sizeDelta = new Vector2(last.X + last.Width - first.X, loopArea.sizeDelta.y);
            }
        }

        /// <summary>
        /// Puts the marker at the position; bars before it show fully highlighted, bars after it not at all.
        /// </summary>
        void UpdateMarker()
        {
            if (marker != null)
            {
                marker.anchoredPosition = new Vector2(PositionToX(position), marker.anchoredPosition.y);
            }

            // Position 3.25 gives current index 2: indices 0 and 1 get 1, index 2 gets 0.25, and
            // later measures get -1.
            var current = Mathf.FloorToInt(position) - 1;
            for (var i = 0; i < measures.Count; i++)
            {
                measures[i].ChangeHighlight(i < current ? 1 : i > current ? -1 : position - (current + 1));
            }
        }
    }
}
