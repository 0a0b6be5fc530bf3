/*
 * Holds everything built for one song. MIDI measures are turned into notation measures on demand
 * and cached per channel, transpose and clef. Score and tab data are stored per channel, and
 * lyrics are picked from CSV, then score data, then MIDI. Chord data and UseComplexSubdivisions
 * are read when a measure array is built, so they have to be set before the first GetNotation call
 * for that index.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Component_MusicView.Notation
{
    public class MusicNotationSong
    {
        /// <summary>
        /// Cache of built measure arrays per channel, transpose and clef combination; entries are
        /// never removed.
        /// </summary>
        readonly Dictionary<MusicNotationSongIndex, MusicNotationMeasure[]> data = new Dictionary<MusicNotationSongIndex, MusicNotationMeasure[]>();
        readonly ChannelToTrackMap channelToTrackMap;
        readonly int count;
        readonly LyricsFromMidiData midiLyrics;
        readonly Component_MusicView.Songs.MidiSong song;
        readonly Dictionary<int, Component_Gakufu.ScoreData> scores = new Dictionary<int, Component_Gakufu.ScoreData>();
        readonly Dictionary<int, Component_Gakufu.ScoreData> tabs = new Dictionary<int, Component_Gakufu.ScoreData>();
        readonly Dictionary<int, int> tabTranspose = new Dictionary<int, int>();
        List<List<string>> chordsData;
        LyricsFromCsvData csvLyrics;
        LyricsFromScoreData xmlLyrics;

        public MusicNotationSong(global::Component_MusicView.Songs.MidiSong song)
        {
            this.song = song;
            count = song.Measures.Count;
            midiLyrics = new LyricsFromMidiData(this.song);
            channelToTrackMap = new ChannelToTrackMap(this.song);
        }

        public MusicNotationSong(global::Component_SongPlayer.Song song) : this(global::Component_MusicView.Songs.MidiSong.FromSong(song))
        {
        }

        public List<List<string>> ChordsData => chordsData;
        public int Count => count;

        // Here, we search all files to see if any of them has multiple lyric tracks
        // At first, CSV lyrics have priority
        // Then, MusicXML lyrics, if any of them has multiple channels
        // Then, MIDI lyrics
        public bool HasMultiTrackLyrics
        {
            get
            {
                // CSV lyrics are treated as a single track.
                if (csvLyrics != null && csvLyrics.HasLyrics)
                {
                    return false;
                }

                if (xmlLyrics != null && xmlLyrics.HasLyrics)
                {
                    return xmlLyrics.ChannelsCount > 1;
                }

                return midiLyrics.TrackCount > 1;
            }
        }

        public global::Component_MusicView.Songs.MidiSong Song => song;

        /// <summary>
        /// Score data also feeds the score lyrics. ClearScores and ClearTabs leave lyrics that were
        /// already added in place.
        /// </summary>
        public void AddScores(int channel, Component_Gakufu.ScoreData scoreData)
        {
            scores[channel] = scoreData;
            if (xmlLyrics == null)
            {
                xmlLyrics = new LyricsFromScoreData();
            }

            xmlLyrics.Add(channel, scoreData);
        }

        public void AddTabs(int channel, Component_Gakufu.ScoreData scoreData)
        {
            tabs[channel] = scoreData;
            if (xmlLyrics == null)
            {
                xmlLyrics = new LyricsFromScoreData();
            }

            xmlLyrics.Add(channel, scoreData);
        }

        public void ClearScores()
        {
            scores.Clear();
        }

        public void ClearTabs()
        {
            tabs.Clear();
        }

        /// <summary>
        /// The order is CSV, then score lyrics for this channel (only when track is not -1), then
        /// the default score lyrics, then MIDI lyrics for the track.
        /// </summary>
        public IList<MusicNotationLyrics> GetLyrics(int track, int channel, int measure)
        {
            if (csvLyrics != null && csvLyrics.HasLyrics)
            {
                return csvLyrics.GetLyrics(measure);
            }

            if (xmlLyrics != null && xmlLyrics.HasLyrics)
            {
                if (track != -1 && xmlLyrics.Contains(channel))
                {
                    return xmlLyrics.Get(channel, measure);

                }

                return xmlLyrics.GetDefault(measure);
            }

            return GetMidiLyrics(track, measure);
        }

        public IList<MusicNotationLyrics> GetMidiLyrics(int track, int measure)
        {
            return midiLyrics.GetLyrics(track, measure);
        }

        /// <summary>
        /// measure is a zero-based index into the cached array, so an out-of-range value throws.
        /// The first call for an index builds every measure of the song.
        /// </summary>
        public MusicNotationMeasure GetNotation(int channel, int transpose, int measure,
                                                bool isBassClef)
        {
            var measures = GetMeasures(new MusicNotationSongIndex(channel, transpose, isBassClef));
            return measures[measure];
        }

        public Component_Gakufu.ScoreData GetScore(int channel)
        {
            if (scores.ContainsKey(channel))
            {
                return scores[channel];
            }

            return null;
        }

        public Component_Gakufu.ScoreData GetTab(int channel)
        {
            if (tabs.ContainsKey(channel))
            {
                return tabs[channel];
            }

            return null;
        }

        /// <summary>
        /// Returns 0 for channels that have no stored value.
        /// </summary>
        public int GetTabTranspose(int channel)
        {
            return tabTranspose.TryGetValue(channel, out var result) ? result : 0;
        }

        public int GetTrackWithMostEventsFromChannel(int channel)
        {
            return channelToTrackMap.GetTrack(channel);
        }

        /// <summary>
        /// Measures already cached keep the harmonies they were built with. The measures can also
        /// change these lists in place when they insert a carried chord.
        /// </summary>
        public void SetChords(List<List<string>> chordsData)
        {
            this.chordsData = chordsData;
        }

        public void SetCsvLyrics(List<List<string>> lyricsData)
        {
            csvLyrics = new LyricsFromCsvData(lyricsData);
        }

        public void SetTabTranspose(int channel, int value)
        {
            tabTranspose[channel] = value;
        }

        /// <summary>
        /// Read by each measure as it builds its durations; measures already cached do not change
        /// when this does.
        /// </summary>
        public bool UseComplexSubdivisions = true;

        MusicNotationMeasure[] CreateMeasures(MusicNotationSongIndex index)
        {
            var notationMeasures = new MusicNotationMeasure[song.Measures.Count];
            // The flat preference comes from the transposed key at tick 0: sharps give false,
            // flats give true, and no accidentals give null.
            var keySignature = global::Component_MusicView.Songs.KeySignature.Transpose(song.GetKeySignatureAt(0), index.Transpose);
            bool? preferFlats;
            if (keySignature.SharpsFlats > 0)
            {
                preferFlats = false;
            }
            else if (keySignature.SharpsFlats < 0)
            {
                preferFlats = true;
            }
            else
            {
                preferFlats = null;
            }

            // Measures are built in order so that each one gets its predecessor's overhanging
            // chord and the shared harmony carry-over.
            for (var i = 0; i < notationMeasures.Length; i++)
            {
                notationMeasures[i] =
                    new MusicNotationMeasure(this, song.Measures[i], i == 0 ? null : notationMeasures[i - 1], index.Channel,
                                             index.Transpose, preferFlats, index.Bass);
            }

            return notationMeasures;
        }

        MusicNotationMeasure[] GetMeasures(MusicNotationSongIndex index)
        {
            if (data.TryGetValue(index, out var result))
            {
                return result;
            }

            result = CreateMeasures(index);
            data[index] = result;
            return result;
        }
    }
}
