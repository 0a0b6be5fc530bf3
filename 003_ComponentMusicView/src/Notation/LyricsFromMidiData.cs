using System.Collections.Generic;
using System.Linq;
using Component_MusicView.Songs;

namespace Component_MusicView.Notation
{
    /// <summary>
    /// MIDI lyric events per track and measure, placed at their tick's displacement in the measure.
    /// </summary>
    public class LyricsFromMidiData
    {
        readonly MidiSong song;
        readonly List<int> tracks;

        public LyricsFromMidiData(MidiSong song)
        {
            this.song = song;
            tracks = song.Measures.SelectMany(m => m.Lyrics).Select(e => e.Track).Distinct().OrderBy(t => t).ToList();
        }

        public int TrackCount => tracks.Count;

        /// <summary>
        /// A track without lyrics (or -1) gives the first lyrics track.
        /// </summary>
        public IList<MusicNotationLyrics> GetLyrics(int track, int measure)
        {
            if (tracks.Count == 0 || measure < 0 || measure >= song.Measures.Count)
            {
                return new List<MusicNotationLyrics>();
            }

            var lyricsTrack = tracks.Contains(track) ? track : tracks[0];
            var songMeasure = song.Measures[measure];
            return songMeasure.Lyrics.Where(e => e.Track == lyricsTrack && !string.IsNullOrEmpty(e.Text))
                              .Select(e => new MusicNotationLyrics
                              {
                                  Displacement = (e.Tick - songMeasure.StartTick) / (float)(songMeasure.EndTick - songMeasure.StartTick),
                                  Text = e.Text
                              }).ToList();
        }
    }
}
