using System.Collections.Generic;
using System.Linq;
using Component_MusicView.Songs;

namespace Component_MusicView.Notation
{
    /// <summary>
    /// For each channel, the track that holds most of its notes.
    /// </summary>
    public class ChannelToTrackMap
    {
        readonly Dictionary<int, int> tracks;

        public ChannelToTrackMap(MidiSong song)
        {
            tracks = song.Events.Where(e => e.Type == MidiSongEventType.NoteOn)
                         .GroupBy(e => e.Channel)
                         .ToDictionary(g => g.Key, g => g.GroupBy(e => e.Track).OrderByDescending(t => t.Count()).First().Key);
        }

        /// <summary>
        /// -1 for a channel without notes.
        /// </summary>
        public int GetTrack(int channel)
        {
            return tracks.TryGetValue(channel, out var track) ? track : -1;
        }
    }
}
