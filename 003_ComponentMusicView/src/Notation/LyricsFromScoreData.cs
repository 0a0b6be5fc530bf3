/*
 * Stores one ScoreData per channel and turns a measure's score lyrics into displacement-and-text
 * lyrics. Adding a channel again replaces its score but keeps its original place in the order. Get
 * divides each lyric's tick by the measure's highest tick.
 */
using System.Collections.Generic;
using System.Linq;
using Component_Gakufu;

namespace Component_MusicView.Notation
{
    /// <summary>
    /// Lyrics of the MusicXML scores, by channel; only scores that hold lyrics are kept, and the first one
    /// added is the default.
    /// </summary>
    public class LyricsFromScoreData
    {
        /// <summary>
        /// Keeps channels in the order they were first added, so channels[0] is the default; scores
        /// holds the data for each channel.
        /// </summary>
        readonly List<int> channels = new List<int>();
        readonly Dictionary<int, ScoreData> scores = new Dictionary<int, ScoreData>();

        public int ChannelsCount => channels.Count;

        public bool HasLyrics => channels.Count > 0;

        public void Add(int channel, ScoreData scoreData)
        {
            // A null score, or one with empty lyrics, is ignored, so HasLyrics and ChannelsCount
            // count only channels that have lyrics.
            if (scoreData == null || scoreData.Lyrics.IsEmpty)
            {
                return;
            }

            if (!channels.Contains(channel))
            {
                channels.Add(channel);
            }

            scores[channel] = scoreData;
        }

        public bool Contains(int channel)
        {
            return scores.ContainsKey(channel);
        }

        public IList<MusicNotationLyrics> Get(int channel, int measure)
        {
            // An unknown channel, or a measure outside the score, gives an empty list.
            if (!scores.TryGetValue(channel, out var score) || measure < 0 || measure >= score.Measures.Count)
            {
                return new List<MusicNotationLyrics>();
            }

            var length = score.Measures[measure].HighestTick;
            return score.Lyrics.GetLyrics(measure).Select(lyric => new MusicNotationLyrics
            {
                Displacement = length > 0 ? lyric.Tick / length : 0,
                Text = lyric.Text
            }).ToList();
        }

        public IList<MusicNotationLyrics> GetDefault(int measure)
        {
            return channels.Count > 0 ? Get(channels[0], measure) : new List<MusicNotationLyrics>();
        }
    }
}
