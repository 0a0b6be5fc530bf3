/*
 * Builds one measure across the selected parts by flattening each part's elements into Elements,
 * tagging each with its part index and tick. Ticks advance by note durations and move back on
 * backup and ahead on forward. Each part restarts at tick 0. HighestTick records the furthest tick
 * any part reaches, and left and right barlines are captured into Barlines. The header is built
 * last because MeasureHeaderData reads the finished Elements.
 */
using System.Collections.Generic;
using Component_MusicXml;
using UnityEngine;

namespace Component_Gakufu
{
	public class MeasureData
	{
		public readonly List<MeasureElementData> Elements = new List<MeasureElementData>();
		public readonly MeasureHeaderData Header;
		public readonly float HighestTick;
		public readonly int Index;
		public readonly List<Measure> MeasureParts;
		public readonly ScoreData ScoreData; //reference to the score that contains us
		public readonly BarlinesData Barlines = new BarlinesData();

		public MeasureData(ScoreData scoreData, List<Measure> measureParts, int index)
		{
			ScoreData = scoreData;
			MeasureParts = measureParts;
			Index = index;

			// Initialize elements
			var currentTick = 0;
			for (var partIndex = 0; partIndex < MeasureParts.Count; partIndex++)
			{
				var part = MeasureParts[partIndex];
				foreach (var element in part.Elements)
				{
					// Checked before each element and again after the part, so a part ending at 8
					// after notes of 4 and 4 sets HighestTick to 8.
					if (currentTick > HighestTick)
					{
						HighestTick = currentTick;
					}

					Elements.Add(new MeasureElementData
					{
						Object = element, Tick = currentTick, Part = partIndex
					});

					var note = element as Note;
					if (note != null && !note.Chord)
					{
						// A missing duration adds nothing; chord notes don't advance, so they
						// share the tick of the note they stack on.
						currentTick += note.Duration ?? 0;
					}
					else
					{
						var backup = element as Backup;
						if (backup != null)
						{
							currentTick -= backup.Duration;
						}
						else
						{
							var forward = element as Forward;
							if (forward != null)
							{
								currentTick += forward.Duration;
							}
							else
							{
								var barline = element as Barline;
								if (barline != null)
								{
									if (barline.Location == RightLeftMiddle.Right)
									{
										Barlines.Right = barline;
									}
									else if (barline.Location == RightLeftMiddle.Left)
									{
										Barlines.Left = barline;
									}

									continue;
								}
							}
						}
					}
				}

				if (currentTick > HighestTick)
				{
					HighestTick = currentTick;
				}

				// The next part is timed from the start of the measure again.
				currentTick = 0;
			}

			// Initialize header
			Header = new MeasureHeaderData(this);
		}


		/// <summary>
		/// Left null here; ScoreData links neighbours once all measures exist.
		/// </summary>
		public MeasureData NextMeasureData { get; set; }
		public MeasureData PreviousMeasureData { get; set; }
	}


	public class MeasureElementData
	{
		public object Object;
		public int Part;
		public int Tick;
	}
}
