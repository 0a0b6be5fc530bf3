using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Component_MusicView.Songs;
using UnityEngine;

namespace Component_MusicView.Notation
{
	/// <summary>
	/// Chords that get drawn with shared beams; built per measure by CreateBeamGroups, then laid
	/// out by Initialize.
	/// </summary>
	public class MusicNotationBeamGroup
	{
		// These keep a reference to the chords in a given index
		private readonly List<MusicNotationChord> chords = new List<MusicNotationChord>();

		public IList<MusicNotationChord> Chords => this.chords;

		/// <summary>
		/// True only if every chord is shorter than a quarter (base duration under 0.95) and none
		/// is a rest; an empty group is true.
		/// </summary>
		public bool ShouldHaveBeams => this.chords.All(c => c.Duration.BaseDuration < 0.95f && !c.Duration.IsRest);

		/// <summary>
		/// Buckets is the measure's time grid, one slot per ticksPerBucket, with null where nothing
		/// starts.
		/// </summary>
		public static List<MusicNotationBeamGroup> CreateBeamGroups(MusicNotationChord[] buckets, long ticksPerBeat, long ticksPerBucket, TimeSignature timeSignature)
		{
			List<MusicNotationBeamGroup> beamGroups = new List<MusicNotationBeamGroup>();

			float halfTicksPerBeat = ticksPerBeat / 2.0f;
			// Slots per half beat, rounded up. Example: 480 ticks per beat and 60 per bucket gives
			// 240 / 60 = 4 slots.
			int bucketsPerHalfNote = Mathf.CeilToInt(halfTicksPerBeat / ticksPerBucket);

			// zero should never be the case, but could happen with really weird time signatures (that are also very unlikely to ever be used)
			if (bucketsPerHalfNote == 0)
			{
				return beamGroups;
			}
			
			// some songs have weird triplet 8th measures sometimes, and there should be no beams
			bool songHasTwelveEight = timeSignature.Denominator == 8 && timeSignature.Numerator % 3 == 0;

			// loop through entire bucket array once, checking for regular time signature divisions to assign
			// these needs to be processed right away so that beam groups can be assigned to things like 8th notes
			// in the middle of a measure (e.g. eighth notes)
			for (int i = 0; i < buckets.Length; i += bucketsPerHalfNote)
			{
				// One group per half-beat span; the loop below fills it from that span's slots.
				MusicNotationBeamGroup beamGroup = new MusicNotationBeamGroup();

				for (int j = 0; j < bucketsPerHalfNote; j++)
				{
					int index = j + i;

					if (index >= buckets.Length)
					{
						break;
					}

					if (buckets[index] != null)
					{
						beamGroup.Add(buckets[index]);

						if (buckets[index].TieNext != null)
						{
							// add a beam group with the tied note and ones after it, then add two null beam groups
							// the nulls are so ties are always between two beam groups (null or not)
							beamGroups.Add(beamGroup);
							// The null keeps the pair merge below from joining this group with the
							// next one across the tie.
							beamGroups.Add(null);

							// extra null stops the 6/8 beam groups joining after a tied note
							if (songHasTwelveEight)
							{
								// Merging in 12/8 goes in threes, so two nulls are needed to keep
								// the triple from spanning the tie.
								beamGroups.Add(null);
							}

							beamGroup = new MusicNotationBeamGroup();
						}

						// we have to split the beam group when there is a rest, so it's always at the end of a beam group
						// (instead of in the middle)
						if (buckets[index].Duration.IsRest)
						{
							// add a beam group with the the notes before the rest, then add two null beam groups
							// the nulls are so a rest is always between two beam groups
							beamGroups.Add(beamGroup);
							beamGroups.Add(null);

							// extra null stops the 6/8 beam groups joining before or after a rest
							if (songHasTwelveEight)
							{
								beamGroups.Add(null);
							}

							beamGroup = new MusicNotationBeamGroup();
						}
					}
				}

				// Added even when empty; empties become nulls below so slot counting in the merge
				// stays aligned.
				beamGroups.Add(beamGroup);
			}

			// set empty beam groups to null to avoid weird ties
			for (int beamGroupIndex = 0; beamGroupIndex < beamGroups.Count; beamGroupIndex++)
			{
				MusicNotationBeamGroup beamGroup = beamGroups[beamGroupIndex];

				if (beamGroup != null && beamGroup.Chords.Count == 0)
				{
					// Null instead of removal, so the merge keeps its pair or triple positions.
					beamGroups[beamGroupIndex] = null;
				}
			}

			// loop though the list and merge compatible beam groups
			// this is second so that the regular subdivisions are prioritized
			// (e.g. a combination of 8th and 16th notes at the start of a measure won't end up as one beam group)
			bool isTwelveEight = timeSignature.Denominator == 8 && timeSignature.Numerator % 3 == 0;

			// In meters with an eighth-note denominator and a numerator divisible by three, three
			// half-beat groups form one beam; otherwise two do.
			if (isTwelveEight)
			{
				int beamGroupCount = beamGroups.Count;

				// Steps in fixed triples; a trailing triple with fewer than three entries is left
				// unmerged.
				for (int i = 0; i < beamGroupCount; i+=3)
				{
					if (i + 2 >= beamGroupCount)
					{
						break;
					}

					MusicNotationBeamGroup beamGroupA = beamGroups[i];
					MusicNotationBeamGroup beamGroupB = beamGroups[i+1];
					MusicNotationBeamGroup beamGroupC = beamGroups[i+2];

					if (beamGroupA == null || beamGroupB == null || beamGroupC == null)
					{
						continue;
					}

					if (!(beamGroupA.ShouldHaveBeams && beamGroupB.ShouldHaveBeams && beamGroupC.ShouldHaveBeams))
					{
						continue;
					}

					beamGroupA.Merge(beamGroupB);
					beamGroupA.Merge(beamGroupC);
					// Merged groups become null rather than being removed, so later indices stay
					// valid during the loop.
					beamGroups[i+1] = null;
					beamGroups[i+2] = null;
				}
			}
			else
			{
				int beamGroupCount = beamGroups.Count;

				for (int i = 0; i < beamGroupCount; i+=2)
				{
					if (i + 1 >= beamGroupCount)
					{
						break;
					}

					MusicNotationBeamGroup beamGroupA = beamGroups[i];
					MusicNotationBeamGroup beamGroupB = beamGroups[i+1];

					if (beamGroupA == null || beamGroupB == null)
					{
						continue;
					}

					if (!beamGroupA.ShouldHaveBeams || !beamGroupB.ShouldHaveBeams)
					{
						continue;
					}

					beamGroupA.Merge(beamGroupB);
					beamGroups[i+1] = null;
				}
			}

			// remove the null groups
			beamGroups.RemoveAll(c => c == null);

			// ShouldHaveBeams is handled elsewhere
			return beamGroups;
		}

		public void Add(MusicNotationChord musicNotationChord)
		{
			this.chords.Add(musicNotationChord);
		}

		public IEnumerator GetEnumerator()
		{
			return this.chords.GetEnumerator();
		}

		/// <summary>
		/// Sets beam links, stem direction and beam slope for the group; call after every chord's
		/// lines are known.
		/// </summary>
		public void Initialize()
		{
			// sanity checks
			if (chords.Count == 0)
			{
				return;
			}
			
			// A group starting with a rest is skipped entirely, so its chords get no stems.
			if (chords.Count >= 1 && chords[0].Duration.IsRest)
			{
				return;
			}

			// Unbeamed chords each pick their own stem direction.
			if (!ShouldHaveBeams)
			{
				foreach (MusicNotationChord chord in this.chords)
				{
					// for now flipping the stems of these notes is not supported
					chord.InitializeStem(MusicNotationHelper.CalculateBeamDirection(chord.LineFurthestFromCenter));
					chord.DisplaceNotesInChordToAvoidOverlap();
				}

				return;
			}

			// set the previous and next beam links
			// don't forget ties!
			// if a note is tied it does not count as being a next/previous beam link, it is considered a new beam group
			// (which seems strange but it's how standard notation works)
			for(int i = 0; i < this.chords.Count; i++)
			{
				// A tie on either side breaks the beam link, so tied chords never share a beam
				// with each other.
				if (i != 0 && chords[i].TiePrevious == null)
				{
					chords[i].BeamPrevious = chords[i-1];
				}
				
				if (i != chords.Count - 1 && chords[i].TieNext == null)
				{
					chords[i].BeamNext = chords[i+1];
				}
			}
			
			// calculate the beam direction
			int direction = 1;

			if (chords.Count == 1)
			{
				MusicNotationChord chord = chords[0];

				direction = MusicNotationHelper.CalculateBeamDirection(chord.LineFurthestFromCenter);
			}
			else if (chords.Count == 2)
			{
				float lineFurthestFromCenter0 = chords[0].LineFurthestFromCenter;
				float lineFurthestFromCenter1 = chords[1].LineFurthestFromCenter;

				float furthestLine = MusicNotationHelper.IsFurtherFromCenterThan(lineFurthestFromCenter0, lineFurthestFromCenter1)
					? lineFurthestFromCenter0
					: lineFurthestFromCenter1;

				direction = MusicNotationHelper.CalculateBeamDirection(furthestLine);
			}
			else
			{
				// With three or more chords, the direction is a majority vote; a tie falls back to
				// the note furthest from the middle line (line 2).
				int directionUpCount = 0;
				int directionDownCount = 0;

				float lineFurthestFromCenter = 2;
				float maxDistance = 0.0f;
				
				// loop all chords to find the "average direction" of the beam
				// (notes will always be on the same side of the stem within one beam group; they can't take turns
				// stealing lines like they can with floating stems and ties)
				foreach (MusicNotationChord chord in chords)
				{
					float furthestLine = chord.LineFurthestFromCenter;

					float distance = Mathf.Abs(furthestLine - 2);

					int direction1 = MusicNotationHelper.CalculateBeamDirection(furthestLine);
					
					if (distance > maxDistance)
					{
						lineFurthestFromCenter = furthestLine;
						maxDistance = distance;
					}

					if (direction1 >= 0)
					{
						directionUpCount++;
					}
					else
					{
						directionDownCount++;
					}
				}
				
				if (directionUpCount > directionDownCount)
				{
					direction = 1;
				}
				else if (directionUpCount < directionDownCount)
				{
					direction = -1;
				}
				else
				{
					direction = MusicNotationHelper.CalculateBeamDirection(lineFurthestFromCenter);
				}
			}
			
			// Stems must be set before the notes are offset, since the offset side follows the
			// stem direction.
			foreach (MusicNotationChord chord in chords)
			{
				chord.InitializeStem(direction);
				chord.DisplaceNotesInChordToAvoidOverlap();
			}
			
			if (chords.Count >= 2)
			{
				// calculate the ends of the beams from the start of the beams (the first chord of the group)
				// get max/min positions of stems
				int stemDirection = chords[0].StemDirection;

				// Multiplying by the stem direction makes "further out" always larger, so one max
				// works for up and down stems.
				float stemEndMax = chords[0].StemEnd * stemDirection;
				float stemEndMin = chords[0].StemEnd * stemDirection;

				int maxFlagCount = chords[0].Duration.FlagCount;

				int[] directions = new int[chords.Count - 1];

				for(int chordIndex = 1; chordIndex < chords.Count; chordIndex++)
				{
					float stemEnd = chords[chordIndex].StemEnd * stemDirection;

					float noteLineChord = chords[chordIndex].LineFurthestFromCenter;
					float noteLineLast = chords[chordIndex - 1].LineFurthestFromCenter;

					int flagCountChord = chords[chordIndex].Duration.FlagCount;

					if (stemEnd > stemEndMax)
					{
						stemEndMax = stemEnd;
					}

					if (stemEnd < stemEndMin)
					{
						stemEndMin = stemEnd;
					}

					if (flagCountChord > maxFlagCount)
					{
						maxFlagCount = flagCountChord;
					}

					// Record whether each step goes up (1), down (-1) or stays the same (0)
					// relative to the previous chord.
					directions[chordIndex - 1] = (Mathf.Approximately(noteLineChord, noteLineLast)) ? 0 : noteLineChord > noteLineLast ? 1 : -1;
				}

				float beamLine = stemEndMax * stemDirection;

				// Three or more flags: inside the staff (lines -2 to 6) the beam snaps to a whole
				// line.
				if (maxFlagCount >= 3)
				{
					if (beamLine > -2 && beamLine < 6)
					{
						// 1.0 = 1 LINE HIGHER
						// round them up (down) to the higher (lower) line
						beamLine = stemDirection == 1 ? Mathf.FloorToInt(beamLine) : Mathf.CeilToInt(beamLine);

						// give it a bit of space from the top (bottom)
						beamLine -= 0.25f * stemDirection;
					}
					else
					{
						// make it more square
						bool isBeamStemEndTopEdge = Mathf.Approximately(beamLine - Mathf.FloorToInt(beamLine), 0);
						// Pushes the beam a quarter or half line outward, depending on whether it
						// sat on a whole line.
						beamLine -= (isBeamStemEndTopEdge ? 0.25f : 0.5f) * stemDirection;
						beamLine -= 0.25f * stemDirection;
					}
				}
				else
				{
					bool isBeamStemEndTopEdge = Mathf.Approximately(beamLine - Mathf.FloorToInt(beamLine), 0);
					beamLine -= (isBeamStemEndTopEdge ? 0.25f : 0.5f) * stemDirection;
				}

				// if all the stem directions are up or down
				if (Enumerable.Distinct(directions).Count() == 1 && directions[0] != 0)
				{
					// extend the end at a slope
					int direction0 = directions[0];
					
					float beamStart = beamLine;
					float beamEnd = beamLine;

					// get max difference between stems at each end
					float maxDifferenceFromBeam = Mathf.Abs(stemEndMax - stemEndMin);

					float beamEndIncrease = 1;

					// Bigger spread between stem ends gives a steeper slope: from 0.5 lines up to
					// 1.5 lines.
					if(maxDifferenceFromBeam <= 0.6f)
					{
						beamEndIncrease = 0.5f;
					}
					else if(maxDifferenceFromBeam <= 1.1f)
					{
						beamEndIncrease = 0.75f;
					}
					else if(maxDifferenceFromBeam <= 1.6f)
					{
						beamEndIncrease = 1;
					}
					else if(maxDifferenceFromBeam <= 3.1f)
					{
						beamEndIncrease = 1.25f;
					}
					else
					{
						beamEndIncrease = 1.5f;
					}

					// Only the end nearer the notes is moved inward, so the beam never cuts into a
					// stem.
					if (direction0 == 1)
					{
						if (direction == 1)
						{
							beamStart -= beamEndIncrease;
						}
						else
						{
							beamEnd += beamEndIncrease;
						}
					}
					else
					{
						if (direction == 1)
						{
							beamEnd -= beamEndIncrease;
						}
						else
						{
							beamStart += beamEndIncrease;
						}
					}

					float firstDisplacement = chords[0].Displacement;
					float lastDisplacement = chords[chords.Count-1].Displacement;
					
					for (int chordIndex = 0; chordIndex < chords.Count; chordIndex++)
					{
						// Position in the measure scaled 0 to 1 between the first and last chord,
						// for example 0.5 halfway.
						float displacement = (chords[chordIndex].Displacement - firstDisplacement) / (lastDisplacement - firstDisplacement);
						
						chords[chordIndex].BeamStart = beamStart;
						chords[chordIndex].BeamEnd = beamEnd;
						chords[chordIndex].StemEnd = Mathf.Lerp(beamStart, beamEnd, displacement);
					}
				}
				else
				{
					foreach (MusicNotationChord chord in chords)
					{
						chord.BeamStart = beamLine;
						chord.BeamEnd = beamLine;
						chord.StemEnd = beamLine;
					}
				}
			}
		}

		public void Merge(MusicNotationBeamGroup other)
		{
			this.chords.AddRange(other.chords);
		}
	}
}
