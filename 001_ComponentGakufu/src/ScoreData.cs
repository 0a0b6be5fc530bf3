/*
 * Builds the layout-ready model of a score, limited to the chosen parts. The constructor's order
 * matters. It reads the header's part groups first, then builds measures from the filtered parts
 * and links each to its neighbours. Next it lays out staves from the first measure, because clefs,
 * keys, transposes, tunings and lyrics all map part-relative staff numbers to global indices
 * through Staves. The string constructor gets its Score from Score.FromText.
 */
#region Imported Namespaces

using System.Collections.Generic;
using Component_MusicXml;
using UnityEngine;

#endregion

namespace Component_Gakufu
{
	public class ScoreData
	{
		public readonly ClefsData Clefs = new ClefsData();
		public readonly ScoreHeaderData Header = new ScoreHeaderData();
		public readonly KeysData Keys = new KeysData();
		public readonly LyricsData Lyrics = new LyricsData();
		public readonly List<MeasureData> Measures = new List<MeasureData>();
		public readonly PartsData Staves = new PartsData();
		public readonly TransposeData Transposes = new TransposeData();
		public readonly TuningsData Tunings = new TuningsData();
		public readonly bool IsSwing;


		public ScoreData(Score score, int[] parts = null)
		{
			IsSwing = score.IsSwing;
			Header.Initialize(score.Header);
			CreateMeasures(score, parts);
			// Staves and tunings both read Measures[0], so the score needs at least one measure.
			Staves.Initialize(Measures[0], Header);
			Clefs.Initialize(Measures);
			Keys.Initialize(Measures);
			Transposes.Initialize(Measures);
			Tunings.Initialize(Measures[0].Elements, this);
			Lyrics.Initialize(Measures);
		}

		public ScoreData(string musicXmlText, int[] parts = null)
			: this(Score.FromText(musicXmlText), parts)
		{
		}

		public string GetMainKeySignatureName(int transpose)
		{
			return Measures.Count > 0 ? Measures[0].Header.GetMainKeySignatureName(transpose) : string.Empty;
		}

		/// <summary>
		/// Keeps in-range part indices and drops duplicates; if none survive (null, empty or all
		/// out of range) every part is used, so 5 parts with [1, 9, 1] give {1}.
		/// </summary>
		private static HashSet<int> GetPartsFilter(Score score, int[] parts)
		{
			var partsFilter = new HashSet<int>();
			var totalParts = score.Parts.Count;
			if (parts != null)
			{
				foreach (var part in parts)
				{
					if (part >= 0 && part < totalParts)
					{
						partsFilter.Add(part);
					}
				}
			}
			if (partsFilter.Count == 0)
			{
				for (var index = 0; index < totalParts; index++)
				{
					partsFilter.Add(index);
				}
			}

			return partsFilter;
		}

		private void CreateMeasures(Score score, int[] parts)
		{
			var partsFilter = GetPartsFilter(score, parts);
			// The measure count comes from the first part, and every included part is indexed with
			// it.
			var partCount = score.Parts[0].Measures.Count; // all parts should have the same number of measures
			var totalParts = score.Parts.Count;

			for (var measureIndex = 0; measureIndex < partCount; measureIndex++)
			{
				var measures = new List<Measure>();
				// Parts are walked by index, so each measure lists them in ascending order
				// whatever order they were requested in.
				for (var part = 0; part < totalParts; part++)
				{
					if (!partsFilter.Contains(part))
					{
						continue;
					}

					measures.Add(score.Parts[part].Measures[measureIndex]);
				}
				Measures.Add(new MeasureData(this, measures, measureIndex));
			}

			// Linking waits until every measure exists, so each measure can point to both
			// neighbours.
			for (int index2 = Measures.Count, index = 0; index < index2; index++)
			{
				if (index > 0)
				{
					Measures[index].PreviousMeasureData = Measures[index - 1];
				}
				if (index < index2 - 1)
				{
					Measures[index].NextMeasureData = Measures[index + 1];
				}
			}
			EnsureFinalBarline();
		}

		private void EnsureFinalBarline()
		{
			// Adds a light-heavy final bar only when the last measure has no right barline.
			var lastBarlines = Measures[Measures.Count - 1].Barlines;
			if (lastBarlines.Right == null)
			{
				lastBarlines.Right = new Barline(BarStyle.LightHeavy, RightLeftMiddle.Right);
			}
		}
	}
}
