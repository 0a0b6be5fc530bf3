/*
 * Copies each loaded CSV line into Lyrics as a list of cell texts, rebuilt whenever CsvData
 * finishes a load or a clear.
 */
using System.Collections.Generic;

namespace Ongaku.Data
{
    public class LyricsData: CsvData
    {
        #region Public Fields

        public readonly List<List<string>> Lyrics = new List<List<string>>();

        #endregion


        #region Protected Methods

        protected override void AfterLoad()
        {
            this.Lyrics.Clear();

            // Every line gets its own list, so indexes match CSV lines; a line's cells stop at its
            // first empty one.
            foreach(List<string> line in this.Lines)
            {
                List<string> loadedLine = new List<string>();
                this.Lyrics.Add(loadedLine);

                foreach(string lyric in line)
                {
                    if(string.IsNullOrEmpty(lyric))
                    {
                        break;
                    }

                    loadedLine.Add(lyric);
                }
            }
        }

        #endregion
    }
}
