using System.Collections.Generic;
using System.Linq;

namespace Component_MusicView.Notation
{
    /// <summary>
    /// Lyrics CSV: one row a measure, the cells share the measure evenly (cell i of n at i/n), as the
    /// chord cells do; a blank cell only keeps its place.
    /// </summary>
    public class LyricsFromCsvData
    {
        readonly List<List<string>> rows;

        public LyricsFromCsvData(List<List<string>> rows)
        {
            this.rows = rows ?? new List<List<string>>();
        }

        public bool HasLyrics => rows.Any(row => row.Any(cell => !string.IsNullOrWhiteSpace(cell)));

        public IList<MusicNotationLyrics> GetLyrics(int measure)
        {
            if (measure < 0 || measure >= rows.Count)
            {
                return new List<MusicNotationLyrics>();
            }

            var row = rows[measure];
            return row.Select((cell, i) => new MusicNotationLyrics { Displacement = i / (float)row.Count, Text = cell?.Trim() })
                      .Where(lyric => !string.IsNullOrEmpty(lyric.Text)).ToList();
        }
    }
}
