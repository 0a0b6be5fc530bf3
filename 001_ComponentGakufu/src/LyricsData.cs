/*
 * Collects, for each measure, the first lyric verse sung on the top staff as tick-and-text pairs.
 * Initialize walks each measure's elements in order and skips chord notes and notes whose global
 * staff index isn't 0. It keeps only lyrics whose resolved number is 0. GetLyrics returns one
 * measure's list, and IsEmpty reports whether any lyric was kept. Staves must be initialized
 * first, because GetIndex reads their part offsets.
 */
#region Imported Namespaces

using System.Collections.Generic;
using Component_MusicXml;
using UnityEngine;

#endregion

namespace Component_Gakufu
{
	public class LyricsData
	{
		private readonly List<MeasureLyrics> measures = new List<MeasureLyrics>();

		public bool IsEmpty
		{
			get
			{
				// Also true when there are no measures at all.
				return measures.TrueForAll(lyrics => lyrics.Count == 0);
			}
		}

		public IEnumerable<MeasureLyricData> GetLyrics(int measureIndex)
		{
			return measures[measureIndex];
		}


		public void Initialize(IEnumerable<MeasureData> measuresData)
		{
			var nameAndNumberDictionary = new Dictionary<string, int>();
			foreach (var measureData in measuresData)
			{
				var measureLyrics = new MeasureLyrics();
				measures.Add(measureLyrics);
				foreach (var element in measureData.Elements)
				{
					var note = element.Object as Note;
					if (note == null || note.Chord)
					{
						continue;
					}

					var lyrics = note.Lyrics;
					if (lyrics == null || lyrics.Length == 0)
					{
						continue;
					}

					var staff = measureData.ScoreData.Staves.GetIndex(element.Part, note.StaffOrDefault());
					if (staff != 0)
					{
						continue;
					}

					for (var index = 0; index < lyrics.Length; index++)
					{
						var lyric = lyrics[index];
						var numberToUse = index;
						var nameAndNumber = lyric.GetNameAndNumber();
						if (!string.IsNullOrEmpty(nameAndNumber))
						{
							// A name-and-number key stays pinned to the index where it was first
							// seen; a key first met at index 1 stays at 1 even when it later sits
							// at index 0, so it keeps being skipped.
							if (nameAndNumberDictionary.ContainsKey(nameAndNumber))
							{
								numberToUse = nameAndNumberDictionary[nameAndNumber];
							}
							else
							{
								nameAndNumberDictionary[nameAndNumber] = index;
							}
						}

						if (numberToUse != 0)
						{
							continue;
						}

						var text = lyric.GetText();
						if (string.IsNullOrEmpty(text))
						{
							continue;
						}

						var syllabic = lyric.GetSyllabic();
						// A trailing hyphen marks a syllable that continues the word into the next
						// one.
						if (syllabic == Syllabic.Begin || syllabic == Syllabic.Middle)
						{
							text += "-";
						}
						
						measureLyrics.Add(new MeasureLyricData{Tick = element.Tick, Text = text});
					}
				}
			}
		}

		public class MeasureLyricData
		{
			public string Text;
			public int Tick;
		}

		private class MeasureLyrics : List<MeasureLyricData>
		{
		}
	}
}
